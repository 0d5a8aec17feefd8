/*
 * Volumetric lighting quality levels; a higher value means a higher quality.
 */
namespace UltimateWater
{
	public enum WaterVolumetricLightingQuality : int
	{
		Cheap = 0,
		Normal = 1,
		Best = 2
	}
}
