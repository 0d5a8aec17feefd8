/*
 * Inventory presentation data for an item: icon, localization term, display text and stack size,
 * copied shallowly for each instance by Clone.
 */
using UnityEngine;

[System.Serializable]
public class ItemInstance_Inventory
{
    [SerializeField] private Sprite sprite;
    [SerializeField] private string localizationTerm = "Item/...";
    [SerializeField] private string displayName = "An item";
    [SerializeField] private string description = "A description of an item";
    [SerializeField] private int stackSize = 1;

    public ItemInstance_Inventory(Sprite sprite, string localizationTerm, int stackSize)
    {
        this.sprite = sprite;
        this.localizationTerm = localizationTerm;
        // Display name and description are not parameters, so they keep their field defaults
        // unless the setters change them later.
        this.stackSize = stackSize;
    }

    public string LocalizationTerm { get { return localizationTerm; } set { localizationTerm = value; } }
    public string DisplayName { get { return displayName; } set { displayName = value; } }
    public string Description { get { return description; } set { description = value; } }
    public Sprite Sprite { get { return sprite; } set { sprite = value; } }
    public int StackSize { get { return stackSize; } }
    /// <summary>
    /// A stack size of 1 or less means the item is not stackable.
    /// </summary>
    public bool Stackable { get { return StackSize > 1; } }

    public ItemInstance_Inventory Clone()
    {
        return (ItemInstance_Inventory)this.MemberwiseClone();
    }
}
