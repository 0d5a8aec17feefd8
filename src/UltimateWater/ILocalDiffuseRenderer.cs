/*
 * Water effect that renders local diffuse into a supplied command buffer.
 */
using UnityEngine.Rendering;

namespace UltimateWater
{
	public interface ILocalDiffuseRenderer : IDynamicWaterEffects
	{
		void RenderLocalDiffuse(CommandBuffer commandBuffer, Internal.DynamicWaterCameraData overlays);
	}
}
