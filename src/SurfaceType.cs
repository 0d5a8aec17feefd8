/// <summary>
/// Names cube faces; values start at 1, so zero matches no member.
/// </summary>
public enum SurfaceType
{
	None = 1,
	All,
	Front,
	Back,
	Left,
	Right,
	Top,
	Bottom
}
