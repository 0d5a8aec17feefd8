/// <summary>
/// Which surfaces a block is placed on; stored in block saves by number.
/// </summary>
public enum DPS
{
	None,
	Default,
	Floor,
	Ceiling,
	FloorAndCeiling
}
