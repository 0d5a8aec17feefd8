/// <summary>
/// Inventory is a plain item (material, food) with no special handling.
/// </summary>
public enum ItemType
{
	Inventory,
	Buildable,
	Drinkable,
	Equipable,
	Tool
}
