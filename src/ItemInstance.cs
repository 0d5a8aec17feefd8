/*
 * Holds one stack of an item: its amount, its remaining uses and a copy of every settings block
 * taken from the Item_Base template, so changing one instance's settings leaves the template and
 * other instances untouched. The constructor copies identity and settings from the template, and
 * Clone copies them again from an existing instance. Amount and Uses clamp on assignment, with
 * Uses bounded by the template's MaxUses.
 */
using UnityEngine;

[System.Serializable]
public class ItemInstance
{
    private int amount;
    public Item_Base baseItem;
    [SerializeField] private int uses = 1;
    private ItemType type;
    private string uniqueName;
    private int uniqueIndex;

    public ItemInstance_Cookable settings_cookable;
    public ItemInstance_Consumeable settings_consumeable;
    public ItemInstance_Usable settings_usable;
    public ItemInstance_Inventory settings_Inventory;
    public ItemInstance_Buildable settings_buildable;
    public ItemInstance_Equipment settings_equipment;
    public ItemInstance_Recipe settings_recipe;

    public ItemInstance() { }

    public ItemInstance(Item_Base itemBase, int amount, int uses)
    {
        baseItem = itemBase;
        this.amount = amount;
        // This is assigned straight to the field, so it skips the 0..MaxUses clamp that the Uses
        // setter applies.
        this.uses = uses;
        this.type = itemBase.GetType();
        this.uniqueIndex = itemBase.UniqueIndex;
        this.uniqueName = itemBase.UniqueName;

        settings_cookable = itemBase.settings_cookable.Clone();
        settings_consumeable = itemBase.settings_consumeable.Clone();
        settings_usable = itemBase.settings_usable.Clone();
        settings_Inventory = itemBase.settings_Inventory.Clone();
        settings_buildable = itemBase.settings_buildable.Clone();
        settings_equipment = itemBase.settings_equipment.Clone();
        settings_recipe = itemBase.settings_recipe.Clone();
    }

    public int Amount { get { return amount; } set { amount = Mathf.Clamp(value, 0, int.MaxValue); } }
    /// <summary>
    /// Fraction of uses left: for example, 3 uses with MaxUses 10 gives 0.3. The int is cast to
    /// float first, so this is not integer division.
    /// </summary>
    public float NormalizedUses { get { return (float)this.Uses / this.baseItem.MaxUses; } }
    public int Uses { get { return uses; } set { uses = Mathf.Clamp(value, 0, baseItem.MaxUses); } }
    public bool HasMaxUses { get { return uses == baseItem.MaxUses; } }
    /// <summary>
    /// A default-constructed instance has no baseItem or name, so it reads as invalid.
    /// </summary>
    public bool Valid { get { return baseItem != null && !string.IsNullOrEmpty(uniqueName); } }
    public ItemType Type { get { return type; } }
    public string UniqueName { get { return uniqueName; } private set { uniqueName = value; } }
    public int UniqueIndex { get { return uniqueIndex; } private set { uniqueIndex = value; } }

    public ItemInstance Clone()
    {
        // baseItem must be set before Uses in this initializer, because the Uses setter reads
        // baseItem.MaxUses to clamp.
        ItemInstance instance = new ItemInstance
        { 
            baseItem = this.baseItem,
            Amount = this.Amount,
            Uses = this.Uses,
            type = this.type,
            uniqueIndex = uniqueIndex,
            uniqueName = uniqueName,

            settings_cookable = settings_cookable.Clone(),
            settings_consumeable = settings_consumeable.Clone(),
            settings_usable = settings_usable.Clone(),
            settings_Inventory = settings_Inventory.Clone(),
            settings_buildable = settings_buildable.Clone(),
            settings_equipment = settings_equipment.Clone(),
            settings_recipe = settings_recipe.Clone()
        };

        return instance;
    }

    public void SetUsesToMax()
    {
        this.Uses = this.baseItem.MaxUses;
    }
}
