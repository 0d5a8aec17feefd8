/*
 * Chooses water geometry: automatic, radial, projection or uniform grid, or a quad.
 */
namespace UltimateWater
{
	public enum WaterGeometryType : int
	{
		Auto,
		RadialGrid,
		ProjectionGrid,
		UniformGrid,
		QuadGeometry
	}
}
