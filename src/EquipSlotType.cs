/// <summary>
/// Equip slots; None is the zero default, followed by Head, Back and Feet.
/// </summary>
public enum EquipSlotType
{
	None,
	Head,
	Back,
	Feet
}
