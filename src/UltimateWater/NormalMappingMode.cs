/*
 * Chooses when normal mapping is used: never, automatically, or always.
 */
namespace UltimateWater
{
	public enum NormalMappingMode : int
	{
		Never,
		Auto,
		Always
	}
}
