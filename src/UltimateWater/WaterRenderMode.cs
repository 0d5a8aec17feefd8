/*
 * Chooses water rendering: the default queue, or an image effect, forward or deferred.
 */
namespace UltimateWater
{
	public enum WaterRenderMode
	{
		DefaultQueue,
		ImageEffectForward,
		ImageEffectDeferred
	}
}
