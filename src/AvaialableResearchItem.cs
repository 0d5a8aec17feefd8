/*
 * One icon in a list of research items: SetItem binds the item and shows its inventory sprite,
 * SetResearchedState dims it, and pointer events show or clear that item's description in the
 * player inventory.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvaialableResearchItem : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private CanvasGroup canvasGroup;

    private Item_Base item;
    private bool researched;
    private PlayerInventory playerInventory;

    public bool Researched => researched;
    public Item_Base Item => item;

    public void SetItem(Item_Base item)
    {
        this.item = item;
        // The inventory is fetched here, so pointer events that arrive before SetItem do nothing.
        playerInventory = ComponentManager<PlayerInventory>.Value;
        image.sprite = item.settings_Inventory.Sprite;
    }

    public void SetResearchedState(bool researched)
    {
        this.researched = researched;
        if (researched)
        {
            // Researched items are drawn at one third opacity.
            canvasGroup.alpha = 0.33f;
        }
        else
        {
            canvasGroup.alpha = 1f;
        }
    }

    public void PointerEnter()
    {
        if(playerInventory != null && item != null)
        {
            playerInventory.SetItemDescription(item);
        }
    }

    public void PointerExit()
    {
        if (playerInventory != null)
        {
            playerInventory.SetItemDescription(null);
        }
    }
}
