using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A grid of slots built from slotPrefab. Items are dragged between slots with a press and a
/// release (right button takes half the stack), and shift-moved to the paired secondInventory.
/// </summary>
public class Inventory : MonoBehaviour
{
    public static Transform Parent;

    [Header("Slot settings")]
    public GameObject slotPrefab;
    public Transform slotParent;
    [SerializeField] private int amountOfSlots;
    [SerializeField] private int slotsPerRow = 5;
    public float slotSize = 60f;
    public float paddingLeft = 10f;
    public float paddingTop = 10f;

    [Header("Visuals")]
    public RectTransform hoverTransform;
    public RectTransform darkenedTransform;
    public Image draggingImage;

    [HideInInspector] public List<Slot> allSlots = new List<Slot>();
    [HideInInspector] public Inventory secondInventory;

    protected RectTransform invRectTransform;
    protected Slot hoverSlot;

    // One drag at a time over all inventories, so a drop can land in the paired inventory.
    private static Slot moveSlot;
    private static int moveAmount;
    private static Inventory moveInventory;

    protected virtual void Awake()
    {
        invRectTransform = GetComponent<RectTransform>();
        hoverTransform.sizeDelta = new Vector2(slotSize, slotSize);
        darkenedTransform.sizeDelta = new Vector2(slotSize, slotSize);
        draggingImage.rectTransform.sizeDelta = new Vector2(slotSize * 0.75f, slotSize * 0.75f);

        CreateSlots();
    }

    /// <summary>
    /// Inventories other than the player's are shown only through Show, so one that nobody has
    /// opened starts hidden.
    /// </summary>
    protected virtual void Start()
    {
        if (secondInventory == null && !(this is PlayerInventory))
        {
            Hide();
        }
    }

    protected virtual void Update()
    {
        if (moveInventory == this)
        {
            draggingImage.transform.position = Input.mousePosition;
        }
    }

    protected virtual void CreateSlots()
    {
        for (int i = 0; i < amountOfSlots; i++)
        {
            GameObject newSlot = Instantiate(slotPrefab, slotParent);
            newSlot.name = "Slot: " + i;
            newSlot.transform.localScale = slotPrefab.transform.localScale;

            RectTransform slotRect = newSlot.GetComponent<RectTransform>();
            slotRect.sizeDelta = new Vector2(slotSize, slotSize);
            slotRect.localPosition = new Vector3(paddingLeft + (i % slotsPerRow) * (slotSize + paddingLeft), -(paddingTop + (i / slotsPerRow) * (slotSize + paddingTop)));

            Slot slot = newSlot.GetComponent<Slot>();
            slot.InitializeEventListeners(this);
            allSlots.Add(slot);
        }
    }

    #region Adding and removing
    public virtual void AddItem(string uniqueItemName, int amount = 1)
    {
        Item_Base item = ItemManager.GetItemByName(uniqueItemName);
        if (item != null && amount > 0)
        {
            AddNew(item, amount);
        }
    }

    /// <summary>
    /// Puts the items in the given slot when it is empty or holds a stack of the same item with
    /// room left; otherwise they go wherever they fit.
    /// </summary>
    public virtual void AddItem(string uniqueItemName, Slot slot, int amount)
    {
        Item_Base item = ItemManager.GetItemByName(uniqueItemName);
        if (item == null || amount <= 0)
        {
            return;
        }

        if (slot.IsEmpty)
        {
            slot.SetItem(item, amount);
        }
        else if (slot.itemInstance.UniqueIndex == item.UniqueIndex && !slot.StackIsFull())
        {
            slot.AddItem(item, amount);
        }
        else
        {
            AddNew(item, amount);
        }
    }

    /// <summary>
    /// Keeps the instance's uses. What does not fit is dropped by the player when dropIfFull is
    /// set, and lost otherwise. The given instance itself is not changed.
    /// </summary>
    public virtual void AddItem(ItemInstance itemInstance, bool dropIfFull = true)
    {
        if (itemInstance == null || !itemInstance.Valid || itemInstance.Amount <= 0)
        {
            return;
        }

        int left = Place(itemInstance);
        if (left > 0 && dropIfFull)
        {
            ItemInstance rest = itemInstance.Clone();
            rest.Amount = left;
            Drop(rest);
        }
    }

    /// <summary>
    /// Takes from the item in hand (a player's selected hot slot) first, then from the last slots.
    /// Stops quietly when fewer are held.
    /// </summary>
    public void RemoveItem(string uniqueName, int amount)
    {
        Slot held = this is PlayerInventory player ? player.GetSlot(player.hotbar.GetSelectedSlotIndex()) : null;
        foreach (Slot slot in Enumerable.Reverse(allSlots).OrderBy(s => s != held).TakeWhile(s => amount > 0))
        {
            if (slot.IsEmpty || slot.itemInstance.UniqueName != uniqueName)
            {
                continue;
            }

            int taken = Mathf.Min(amount, slot.itemInstance.Amount);
            slot.RemoveItem(taken);
            amount -= taken;
        }
    }

    public virtual void Clear()
    {
        foreach (Slot slot in allSlots)
        {
            slot.Reset();
        }
    }

    public int GetItemCount(string uniqueName)
    {
        int count = 0;
        foreach (Slot slot in allSlots)
        {
            if (!slot.IsEmpty && slot.itemInstance.UniqueName == uniqueName)
            {
                count += slot.itemInstance.Amount;
            }
        }

        return count;
    }

    public int GetItemCount(Item_Base item)
    {
        return GetItemCount(item.UniqueName);
    }

    private void AddNew(Item_Base item, int amount)
    {
        int left = Place(new ItemInstance(item, amount, item.MaxUses));
        if (left > 0)
        {
            Drop(new ItemInstance(item, left, item.MaxUses));
        }
    }

    /// <summary>
    /// Fills stacks of the same item first (only with unused items, so a worn top item stays
    /// apart), then empty slots. Returns the amount that did not fit.
    /// </summary>
    private int Place(ItemInstance instance)
    {
        int left = instance.Amount;
        int limit = StackLimit(instance.baseItem);

        if (instance.HasMaxUses && limit > 1)
        {
            foreach (Slot slot in allSlots)
            {
                if (left <= 0)
                {
                    break;
                }

                if (slot.IsEmpty || !slot.gameObject.activeSelf || slot.itemInstance.UniqueIndex != instance.UniqueIndex)
                {
                    continue;
                }

                int added = Mathf.Min(left, limit - slot.itemInstance.Amount);
                if (added > 0)
                {
                    slot.AddItem(instance.baseItem, added);
                    left -= added;
                }
            }
        }

        bool first = true;
        Slot emptySlot;
        while (left > 0 && (emptySlot = FindFirstEmptySlot()) != null)
        {
            ItemInstance part = instance.Clone();
            part.Amount = Mathf.Min(left, limit);
            // Only the first stack carries the worn top item.
            if (!first)
            {
                part.SetUsesToMax();
            }

            emptySlot.SetItem(part);
            left -= part.Amount;
            first = false;
        }

        return left;
    }

    private void Drop(ItemInstance instance)
    {
        PlayerInventory playerInventory = this as PlayerInventory;
        if (playerInventory != null)
        {
            playerInventory.DropItem(instance);
        }
    }

    /// <summary>
    /// Unstackable items hold one a slot. Creative ignores the stack size up to 1000.
    /// </summary>
    private static int StackLimit(Item_Base item)
    {
        if (!item.settings_Inventory.Stackable)
        {
            return 1;
        }

        return GameManager.GameMode == GameMode.Creative ? 1000 : item.settings_Inventory.StackSize;
    }
    #endregion

    #region Slots
    public Slot GetSlot(int index)
    {
        if (index < 0 || index >= allSlots.Count)
        {
            return null;
        }

        return allSlots[index];
    }

    public int GetSlotCount()
    {
        return allSlots.Count;
    }

    /// <summary>
    /// Hidden slots (research slots of closed tables) are skipped.
    /// </summary>
    protected virtual Slot FindFirstEmptySlot()
    {
        foreach (Slot slot in allSlots)
        {
            if (slot.IsEmpty && slot.gameObject.activeSelf)
            {
                return slot;
            }
        }

        return null;
    }

    protected virtual bool ContainsSlot(Slot slot)
    {
        return allSlots.Contains(slot);
    }

    private Slot FindSlotFor(Item_Base item)
    {
        if (item.settings_Inventory.Stackable)
        {
            foreach (Slot slot in allSlots)
            {
                if (!slot.IsEmpty && slot.gameObject.activeSelf && slot.itemInstance.UniqueIndex == item.UniqueIndex && slot.itemInstance.Amount < StackLimit(item))
                {
                    return slot;
                }
            }
        }

        return FindFirstEmptySlot();
    }
    #endregion

    #region Moving
    protected virtual void MoveSlotToEmpty(Slot fromSlot, Slot toSlot, int amount)
    {
        amount = Mathf.Min(amount, fromSlot.itemInstance.Amount);
        ItemInstance moved = fromSlot.itemInstance.Clone();
        moved.Amount = amount;

        // A split leaves the worn top item behind.
        if (amount < fromSlot.itemInstance.Amount)
        {
            moved.SetUsesToMax();
            fromSlot.RemoveItem(amount);
        }
        else
        {
            fromSlot.SetItem(null);
        }

        toSlot.SetItem(moved);
    }

    protected virtual void StackSlots(Slot fromSlot, Slot toSlot, int dragAmount)
    {
        int moved = Mathf.Min(dragAmount, StackLimit(toSlot.GetItemBase()) - toSlot.itemInstance.Amount);
        if (moved <= 0)
        {
            return;
        }

        toSlot.AddItem(fromSlot.GetItemBase(), moved);
        fromSlot.RemoveItem(moved);
    }

    protected virtual void SwitchSlots(Slot fromSlot, Slot toSlot)
    {
        ItemInstance fromInstance = fromSlot.itemInstance;
        ItemInstance toInstance = toSlot.itemInstance;

        fromSlot.SetItem(toInstance);
        toSlot.SetItem(fromInstance);
    }

    /// <summary>
    /// First call starts a drag from the slot, the second drops it on the slot under the pointer.
    /// </summary>
    public void MoveItem(Slot slot, PointerEventData eventData)
    {
        if (moveSlot == null)
        {
            if (slot.IsEmpty)
            {
                return;
            }

            int amount = slot.itemInstance.Amount;
            moveSlot = slot;
            moveInventory = this;
            moveAmount = eventData.button == PointerEventData.InputButton.Right ? Mathf.CeilToInt(amount / 2f) : amount;

            draggingImage.sprite = slot.itemInstance.settings_Inventory.Sprite;
            draggingImage.gameObject.SetActive(true);
            darkenedTransform.position = slot.transform.position;
            darkenedTransform.gameObject.SetActive(true);
            return;
        }

        // Release arrives on the pressed slot; the target is then the hovered one.
        Slot target = slot;
        if (target == moveSlot)
        {
            target = hoverSlot != null ? hoverSlot : secondInventory != null ? secondInventory.hoverSlot : null;
        }

        if (target == null || target == moveSlot || moveSlot.IsEmpty)
        {
            return;
        }

        if (ContainsSlot(target) || (secondInventory != null && secondInventory.ContainsSlot(target)))
        {
            Handler().PlaceInSlot(moveSlot, target, moveAmount);
        }
    }

    /// <summary>
    /// Moves the slot's items into the second inventory, stacking first, as far as they fit.
    /// </summary>
    public virtual void ShiftMoveItem(Slot slot, PointerEventData eventData)
    {
        if (secondInventory == null || slot.IsEmpty)
        {
            return;
        }

        Inventory handler = Handler();
        Slot target;
        while (!slot.IsEmpty && (target = secondInventory.FindSlotFor(slot.GetItemBase())) != null)
        {
            int before = slot.itemInstance.Amount;
            handler.PlaceInSlot(slot, target, before);

            if (!slot.IsEmpty && slot.itemInstance.Amount == before)
            {
                break;
            }
        }
    }

    public void ResetMoveSlots()
    {
        if (moveInventory != null)
        {
            moveInventory.draggingImage.gameObject.SetActive(false);
            moveInventory.darkenedTransform.gameObject.SetActive(false);
        }

        moveSlot = null;
        moveInventory = null;
    }

    /// <summary>
    /// Moves go through the player's inventory when it takes part, so its hotbar can follow.
    /// </summary>
    private Inventory Handler()
    {
        return secondInventory is PlayerInventory ? secondInventory : this;
    }

    private void PlaceInSlot(Slot fromSlot, Slot toSlot, int amount)
    {
        Item_Base item = fromSlot.GetItemBase();
        if (!Fits(toSlot, item, fromSlot) || (!toSlot.IsEmpty && !Fits(fromSlot, toSlot.GetItemBase(), toSlot)))
        {
            return;
        }

        if (toSlot is Slot_Equip)
        {
            amount = 1;
        }

        if (toSlot.IsEmpty)
        {
            MoveSlotToEmpty(fromSlot, toSlot, amount);
        }
        else if (toSlot.itemInstance.UniqueIndex == item.UniqueIndex && item.settings_Inventory.Stackable)
        {
            StackSlots(fromSlot, toSlot, amount);
        }
        else if (amount == fromSlot.itemInstance.Amount)
        {
            SwitchSlots(fromSlot, toSlot);
        }
    }

    /// <summary>
    /// An equip slot takes only equipment, and only when no other equip slot wears that kind.
    /// </summary>
    private static bool Fits(Slot slot, Item_Base item, Slot leavingSlot)
    {
        if (!(slot is Slot_Equip))
        {
            return true;
        }

        if (item.GetType() != ItemType.Equipable)
        {
            return false;
        }

        Slot_Equip wearing = Slot_Equip.GetEquipSlotWithTag(item.settings_equipment.GetEquipSlotType());
        return wearing == null || wearing == slot || wearing == leavingSlot;
    }
    #endregion

    #region Showing and hovering
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        if (moveInventory == this)
        {
            ResetMoveSlots();
        }

        hoverSlot = null;
        gameObject.SetActive(false);
    }

    public void HoverEnter(Slot slot, PointerEventData eventData)
    {
        hoverSlot = slot;
        hoverTransform.position = slot.transform.position;
        hoverTransform.gameObject.SetActive(true);
    }

    public void HoverExit(Slot slot, PointerEventData eventData)
    {
        if (hoverSlot == slot)
        {
            hoverSlot = null;
            hoverTransform.gameObject.SetActive(false);
        }
    }
    #endregion

    #region Saving
    public RGD_Slot[] GetRGDSlots()
    {
        List<RGD_Slot> slots = new List<RGD_Slot>();
        for (int i = 0; i < allSlots.Count; i++)
        {
            if (!allSlots[i].IsEmpty)
            {
                slots.Add(new RGD_Slot(allSlots[i], i));
            }
        }

        return slots.ToArray();
    }

    /// <summary>
    /// Slots with no saved entry for their index are emptied; a null array changes nothing.
    /// </summary>
    public void SetSlotsFromRGD(RGD_Slot[] slots)
    {
        if (slots == null)
        {
            return;
        }

        for (int i = 0; i < allSlots.Count; i++)
        {
            RGD_Slot saved = System.Array.Find(slots, s => s != null && s.slotIndex == i);
            if (saved != null)
            {
                saved.RestoreSlot(allSlots[i]);
            }
            else
            {
                allSlots[i].SetItem(null);
            }
        }
    }
    #endregion
}
