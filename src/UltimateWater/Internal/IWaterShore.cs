/*
 * Contract returning the shore depth at a given x, z position.
 */
namespace UltimateWater.Internal
{
	public interface IWaterShore
	{
		float GetDepthAt(float x, float z);
	}
}
