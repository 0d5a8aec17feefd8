/*
 * Serializable pair of a pool id and an intersection strength for overlaps.
 */
using System;
using UnityEngine;

namespace PelbeRa.Decals
{
	[Serializable]
	public struct PrinterOverlap
	{
		public int poolId;

		public float intersectionStrength;
	}
}
