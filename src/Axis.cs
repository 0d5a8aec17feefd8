/// <summary>
/// A local axis of a block; the N members are the negative directions.
/// </summary>
public enum Axis
{
	X,
	Y,
	Z,
	NX,
	NY,
	NZ
}
