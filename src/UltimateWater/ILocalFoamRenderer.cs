/*
 * Water effect that renders local foam into a supplied command buffer.
 */
using UnityEngine.Rendering;

namespace UltimateWater
{
	public interface ILocalFoamRenderer : IDynamicWaterEffects
	{
		void RenderLocalFoam(CommandBuffer commandBuffer, Internal.DynamicWaterCameraData overlays);
	}
}
