/*
 * Callbacks a water image effect receives on camera enable and pre-cull.
 */
namespace UltimateWater
{
	public interface IWaterImageEffect
	{
		void OnWaterCameraEnabled();
		void OnWaterCameraPreCull();
	}
}
