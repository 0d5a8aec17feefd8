/*
 * Each frame, reads the number keys and the scroll wheel and stores the chosen index. It then
 * moves the marker onto that slot and passes the slot's item to PlayerItemManager.SelectUsable.
 * Initialize must supply both references; until playerNetwork is set, Update returns at once.
 * ReselectCurrentSlot re-applies the stored index, so the hand is refreshed without the index
 * changing.
 */
using UnityEngine;

/// <summary>
/// The hot slots are the first hotslotCount slots of the player inventory. The number keys and
/// the scroll wheel pick one, and its item is put in the player's hand.
/// </summary>
public class Hotbar : MonoBehaviour
{
    public RectTransform hotslotBackground;
    public Transform hotslotParent;
    [SerializeField] private RectTransform selectedSlotMarker;

    [HideInInspector] public Network_Player playerNetwork;

    private PlayerItemManager playerItemManager;
    /// <summary>
    /// Starts at 0, but the marker and the hand change only when SelectSlot runs.
    /// </summary>
    private int selectedIndex;

    public void Initialize(PlayerItemManager playerItemManager, Network_Player playerNetwork)
    {
        this.playerItemManager = playerItemManager;
        this.playerNetwork = playerNetwork;
    }

    private void Update()
    {
        if (playerNetwork == null || CanvasHelper.ActiveMenu != MenuType.None || PlayerItemManager.IsBusy || playerItemManager.ItemLocked)
        {
            return;
        }

        int count = playerNetwork.Inventory.hotslotCount;
        // Only keys 1 to 9 are checked, so hot slots past the ninth can be reached only by
        // scrolling. KeyCode.Alpha1 + i works because the Alpha keycodes are consecutive.
        for (int i = 0; i < count && i < 9; i++)
        {
            if (Input.GetKeyDown(KeyCode.Alpha1 + i))
            {
                SelectSlot(i);
                return;
            }
        }

        // Scrolling down moves right, wrapping at both ends.
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll < 0f)
        {
            // Example with 5 slots: index 4 plus 1 gives (4+1)%5 = 0, the first slot.
            SelectSlot((selectedIndex + 1) % count);
        }
        else if (scroll > 0f)
        {
            // Adding count keeps the operand non-negative: index 0 with 5 slots gives (0+5-1)%5 =
            // 4, the last slot.
            SelectSlot((selectedIndex + count - 1) % count);
        }
    }

    public void ReselectCurrentSlot()
    {
        SelectSlot(selectedIndex);
    }

    public bool ContainsSlot(Slot slot)
    {
        int index = playerNetwork.Inventory.allSlots.IndexOf(slot);
        // A slot missing from the inventory gives IndexOf -1 and so false; a slot past
        // hotslotCount is also false.
        return index >= 0 && index < playerNetwork.Inventory.hotslotCount;
    }

    public bool IsSelectedHotSlot(Slot slot)
    {
        // A null slot never counts as selected.
        return slot != null && slot == playerNetwork.Inventory.GetSlot(selectedIndex);
    }

    public int GetSelectedSlotIndex()
    {
        return selectedIndex;
    }

    private void SelectSlot(int index)
    {
        selectedIndex = index;
        Slot slot = playerNetwork.Inventory.GetSlot(index);

        selectedSlotMarker.position = slot.transform.position;
        playerItemManager.SelectUsable(slot.GetItemBase());
    }
}
