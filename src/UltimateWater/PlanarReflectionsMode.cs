/*
 * Selects planar reflections: disabled, normal, or high quality, numbered from zero.
 */
namespace UltimateWater
{
	public enum PlanarReflectionsMode : int
	{
		Disabled,
		Normal,
		HighQuality
	}
}
