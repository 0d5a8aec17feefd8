/*
 * Chooses transparency handling, Cutout or Blend, numbered 0 and 1.
 */
namespace PelbeRa.Decals
{
	public enum TransparencyType
	{
		Cutout,
		Blend
	}
}
