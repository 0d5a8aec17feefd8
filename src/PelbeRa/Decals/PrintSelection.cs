/*
 * Chooses how print targets are selected: all, random, by layer or tag.
 */
using System;

namespace PelbeRa.Decals
{
	public enum PrintSelection
	{
		All,
		Random,
		Layer,
		Tag
	}
}
