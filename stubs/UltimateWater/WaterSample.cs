// Stand-in for UltimateWater's WaterSample: surface queries answered from the flat sea (Water).
using UnityEngine;

namespace UltimateWater
{
	public sealed class WaterSample
	{
		public enum DisplacementMode { Height, Displacement }

		public enum ComputationsMode { ForceCompletion }

		readonly Water water;
		Vector3 origin;

		public WaterSample(Water water, DisplacementMode displacementMode = DisplacementMode.Height, float precision = 1f)
		{
			this.water = water;
		}

		public void Start(Vector3 origin)
		{
			this.origin = origin;
		}

		/// <summary>A flat sea needs no running computation to stop.</summary>
		public void Stop() { }

		/// <summary>The surface point over (x, z); a flat sea neither displaces sideways nor moves.
		/// Without a sea, the height sampling started at.</summary>
		public Vector3 GetAndReset(float x, float z, ComputationsMode mode)
		{
			return new Vector3(x, water == null ? origin.y : water.GetHeightAt(x, z, water.Time), z);
		}
	}
}
