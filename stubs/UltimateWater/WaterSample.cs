// Stand-in for UltimateWater's WaterSample: surface queries answered from the flat sea (Water).
using UnityEngine;

namespace UltimateWater
{
	public sealed class WaterSample
	{
		public enum DisplacementMode { Height, Displacement }

		public enum ComputationsMode { ForceCompletion }

		readonly Water water;
		bool running;
		Vector3 origin;

		public WaterSample(Water water, DisplacementMode displacementMode = DisplacementMode.Height, float precision = 1f)
		{
			this.water = water;
		}

		public void Start(Vector3 origin)
		{
			this.origin = origin;
			running = true;
		}

		public void Stop()
		{
			running = false;
		}

		/// <summary>The surface point over (x, z); a flat sea neither displaces sideways nor moves.</summary>
		public Vector3 GetAndReset(float x, float z, ComputationsMode mode)
		{
			if (!running) Start(new Vector3(x, origin.y, z));
			return new Vector3(x, water == null ? origin.y : water.GetHeightAt(x, z, water.Time), z);
		}
	}
}
