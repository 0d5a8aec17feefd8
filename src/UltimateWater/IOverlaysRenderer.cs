/*
 * Contract for rendering overlays and foam from per-camera dynamic water data.
 */
using UnityEngine;

namespace UltimateWater
{
	public interface IOverlaysRenderer
	{
		void RenderOverlays(Internal.DynamicWaterCameraData overlays);
		void RenderFoam(Internal.DynamicWaterCameraData overlays);
	}
}
