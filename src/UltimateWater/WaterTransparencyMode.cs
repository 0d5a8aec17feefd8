/*
 * Chooses water transparency, Solid or Refractive, numbered 0 and 1.
 */
namespace UltimateWater
{
	public enum WaterTransparencyMode : int
	{
		Solid,
		Refractive
	}
}
