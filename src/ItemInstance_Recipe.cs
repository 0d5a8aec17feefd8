/*
 * Crafting data for an item: category, sub-category and its order, cost list, output amount,
 * blueprint link and learned state. CanCraft is true when the recipe is learned or known from the
 * start, and HasEnoughResourcesToCraft checks the cost list against a player inventory.
 */
using UnityEngine;

[System.Serializable]
public class ItemInstance_Recipe
{
    [SerializeField] private string subCategory;
    [SerializeField] private int subCatergoryOrder;
    [SerializeField] private CostMultiple[] newCostToCraft;
    [SerializeField] private bool learned;
    [SerializeField] private bool learnedFromBeginning;

    [SerializeField] private Item_Base blueprintItem;
    [SerializeField] private CraftingCategory craftingCategory = CraftingCategory.Nothing;
    [SerializeField] private int amountToCraft = 1;

    public ItemInstance_Recipe(CraftingCategory craftingCategory, bool learned, bool learnedFromBeginning, string subCategory, int subCategoryOrder)
    {
        this.craftingCategory = craftingCategory;
        this.learnedFromBeginning = learnedFromBeginning;
        this.subCategory = subCategory;
        this.subCatergoryOrder = subCategoryOrder;
        // An item with CraftingCategory.Nothing is never marked learned and crafts one unit,
        // whatever was passed in.
        if (this.craftingCategory != CraftingCategory.Nothing)
            this.learned = learned;
        else
        {
            this.amountToCraft = 1;
            this.learned = false;
        }
    }
    public CraftingCategory CraftingCategory { get { return craftingCategory; } }
    public bool HasSubCategory { get { return !string.IsNullOrEmpty(SubCategory); } }
    /// <summary>
    /// A sub-category counts as hidden when it is set but its "CraftingSub/" lookup returns an
    /// empty term.
    /// </summary>
    public bool HasHiddenSubCategory { get { return HasSubCategory && string.IsNullOrEmpty(LocalizedSubCategory); } }
    public string LocalizedSubCategory { get { return Helper.GetTerm("CraftingSub/" + SubCategory, false); } }
    public string SubCategory { get { return subCategory; } }
    public int SubCategoryOrder { get { return subCatergoryOrder; } }
    public CostMultiple[] NewCost { get { return newCostToCraft; } set { newCostToCraft = value; } }
    public int AmountToCraft { get { return amountToCraft; } }
    public bool CanCraft { get { return Learned || LearnedFromBeginning; } }
    public bool Learned { get { return learned; } set { learned = value; } }
    public bool LearnedFromBeginning { get { return learnedFromBeginning; } }
    public bool IsBlueprint { get { return BlueprintItem != null; } }
    public Item_Base BlueprintItem { get { return blueprintItem; } }

    public ItemInstance_Recipe Clone()
    {
        // This is a shallow copy, so clones share the same newCostToCraft array until NewCost is
        // reassigned.
        return (ItemInstance_Recipe)this.MemberwiseClone();
    }

    public bool HasEnoughResourcesToCraft(PlayerInventory playerInventory)
    {
        // Every cost entry must be met. The first shortfall returns false, and an empty cost list
        // returns true.
        foreach (CostMultiple res in NewCost)
        {
            if (!res.HasEnoughInInventory(playerInventory))
                return false;
        }

        return true;
    }
}
