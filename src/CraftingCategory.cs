/// <summary>
/// Nothing marks an item that has no recipe.
/// </summary>
public enum CraftingCategory
{
	Nothing,
	Tools,
	Weapons,
	Equipment,
	Food,
	Navigation,
	Other
}
