/*
 * Interactive waves effect that renders into a supplied command buffer.
 */
using UnityEngine.Rendering;

namespace UltimateWater
{
	public interface IWavesInteractive : IDynamicWaterEffects
	{
		void Render(CommandBuffer commandBuffer);
	}
}
