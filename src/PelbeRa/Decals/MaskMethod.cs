/*
 * Selects whether a mask excludes its targets or limits drawing to them.
 */
namespace PelbeRa.Decals
{
	public enum MaskMethod
	{
		DrawOnEverythingExcept,
		OnlyDrawOn
	}
}
