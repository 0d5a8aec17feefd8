/*
 * Contract for a 2D point that exposes its position and can be destroyed.
 */
using UnityEngine;

namespace UltimateWater.Internal
{
	public interface IPoint2D
	{
		Vector2 Position { get; }
		void Destroy();
	}
}
