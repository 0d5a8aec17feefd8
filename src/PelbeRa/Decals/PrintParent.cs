/*
 * Chooses a printed decal's parent, either the default or the surface.
 */
namespace PelbeRa.Decals
{
	public enum PrintParent
	{
		Default,
		Surface
	}
}
