/*
 * Picks a decal gloss style, Shine or Dull, numbered 0 and 1.
 */
namespace PelbeRa.Decals
{
	public enum GlossType
	{
		Shine,
		Dull
	}
}
