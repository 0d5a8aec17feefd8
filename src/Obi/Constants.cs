/*
 * Shares one compile-time cap on vertices per mesh, set to 65000.
 */
using UnityEngine;

namespace Obi
{
	public static class Constants
	{
		public const int maxVertsPerMesh = 65000;
	}
}
