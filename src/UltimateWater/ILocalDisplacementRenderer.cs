/*
 * Water effect that records local displacement rendering into a supplied command buffer.
 */
using UnityEngine.Rendering;

namespace UltimateWater
{
	public interface ILocalDisplacementRenderer : IDynamicWaterEffects
	{
		void RenderLocalDisplacement(CommandBuffer commandBuffer, Internal.DynamicWaterCameraData overlays);
	}
}
