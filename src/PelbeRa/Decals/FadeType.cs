/*
 * Selects what a fade changes: alpha, scale, or both together.
 */
namespace PelbeRa.Decals
{
	public enum FadeType
	{
		Alpha,
		Scale,
		Both
	}
}
