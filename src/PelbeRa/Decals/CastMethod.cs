/*
 * Chooses whether a decal is cast from a point or over an area.
 */
namespace PelbeRa.Decals
{
	public enum CastMethod
	{
		Point,
		Area
	}
}
