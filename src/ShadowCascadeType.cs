/// <summary>
/// Each option's value equals its shadow cascade count: 0, 2 or 4.
/// </summary>
public enum ShadowCascadeType
{
	None = 0,
	Two = 2,
	Four = 4
}
