/*
 * Names goo surface behaviours, Slide, Bounce and Stick, numbered from zero.
 */
using UnityEngine;

namespace PelbeRa.Misc
{
	public enum GooType
	{
		Slide,
		Bounce,
		Stick
	}
}
