/*
 * Water effect that renders a local displacement mask into a command buffer.
 */
using UnityEngine.Rendering;

namespace UltimateWater
{
	public interface ILocalDisplacementMaskRenderer : IDynamicWaterEffects
	{
		void RenderLocalMask(CommandBuffer commandBuffer, Internal.DynamicWaterCameraData overlays);
	}
}
