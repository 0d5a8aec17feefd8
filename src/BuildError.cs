/// <summary>
/// Build error values numbered 0 to 5 in order, None being the default.
/// </summary>
public enum BuildError
{
	None,
	PositionOccupied,
	PositionOccupied_Same,
	InMenu,
	NoResources,
	NotStable
}
