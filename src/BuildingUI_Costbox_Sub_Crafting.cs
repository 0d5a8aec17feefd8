/*
 * A crafting cost icon that shows a quick-craft button while hovered. Its Start does not call the
 * base, so hover comes from its own pointer handlers rather than an EventTrigger. It reaches the
 * shared player inventory through the parent crafting cost box.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class BuildingUI_Costbox_Sub_Crafting : BuildingUI_CostBox_Sub, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Button quickCraftButton;

    private BuildingUI_CostBox_CraftingCost costBox;

    protected override void Start()
    {
        costBox = GetComponentInParent<BuildingUI_CostBox_CraftingCost>();
    }

    private void Update()
    {
        if(quickCraftButton != null && quickCraftButton.gameObject.activeInHierarchy)
        {
            // Checked every frame while the button is visible, so it greys out as soon as
            // resources fall short.
            quickCraftButton.interactable = item.settings_recipe.HasEnoughResourcesToCraft(costBox.PlayerInventory);
        }
    }

    private void OnDisable()
    {
        if (quickCraftButton != null)
        {
            quickCraftButton.gameObject.SetActive(false);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        costBox.PointerEnterSub(this);

        // The button appears only for craftable items whose recipe has at least one cost entry.
        if(quickCraftButton != null && item.settings_recipe.CanCraft && item.settings_recipe.NewCost.Length > 0)
        {
            quickCraftButton.gameObject.SetActive(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        costBox.PointerExitSub(this);

        if (quickCraftButton != null)
        {
            quickCraftButton.gameObject.SetActive(false);
        }
    }

    public void OnQuickCraft()
    {
        if(item != null)
        {
            // Removes NewCost from the inventory and then adds AmountToCraft of this item. This
            // method does not check resources itself; Update sets the button's interactable state
            // from that check.
            costBox.PlayerInventory.RemoveCostMultiple(item.settings_recipe.NewCost);
            costBox.PlayerInventory.AddItem(item.UniqueName, item.settings_recipe.AmountToCraft);
        }
    }
}
