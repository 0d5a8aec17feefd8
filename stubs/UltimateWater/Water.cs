// Stand-in for UltimateWater's Water component: a flat sea at the water object's height.
using UnityEngine;

namespace UltimateWater
{
	public class Water : MonoBehaviour
	{
		/// <summary>The water's own clock, advancing with game time.</summary>
		public float Time { get; set; }

		public float GetHeightAt(float x, float z, float time) => transform.position.y;

		void Update()
		{
			Time += UnityEngine.Time.deltaTime;
		}
	}

	public struct WaterQualityLevel { }
}

namespace UltimateWater.Internal
{
	public class DynamicWaterCameraData { }

	public class ShaderVariant { }
}
