/*
 * Chooses the projection kind, Decal or OmniDecal, numbered 0 and 1.
 */
namespace PelbeRa.Decals
{
	public enum ProjectionType
	{
		Decal,
		OmniDecal
	}
}
