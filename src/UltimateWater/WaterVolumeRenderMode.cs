/*
 * Chooses water volume rendering, None or Basic, numbered 0 and 1.
 */
namespace UltimateWater
{
	public enum WaterVolumeRenderMode : int
	{
		None,
		Basic
	}
}
