/*
 * Indexes compute shaders: Simulation 0, Setup 1, Gauss 2, Transfer 3.
 */
using UnityEngine;

namespace UltimateWater.Internal
{
	public enum ComputeShaderList : int
	{
		Simulation = 0, Setup = 1, Gauss = 2, Transfer = 3
	}
}
