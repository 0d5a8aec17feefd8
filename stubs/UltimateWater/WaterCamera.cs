// Stand-in for UltimateWater's WaterCamera: the camera's submersion in the flat sea, from its height.
using UnityEngine;

namespace UltimateWater
{
	public class WaterCamera : MonoBehaviour
	{
		/// <summary>Within this distance of the surface the view is partly under water.</summary>
		const float SurfaceBand = 0.1f;

		Water water;

		public SubmersionState SubmersionState
		{
			get
			{
				if (water == null) water = FindObjectOfType<Water>();
				if (water == null) return SubmersionState.None;
				float d = transform.position.y - water.GetHeightAt(transform.position.x, transform.position.z, water.Time);
				return d > SurfaceBand ? SubmersionState.None : d < -SurfaceBand ? SubmersionState.Full : SubmersionState.Partial;
			}
		}
	}
}
