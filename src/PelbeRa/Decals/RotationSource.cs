/*
 * Chooses where a rotation comes from: the velocity or a random value.
 */
using System;

namespace PelbeRa.Decals
{
	public enum RotationSource
	{
		Velocity,
		Random
	}
}
