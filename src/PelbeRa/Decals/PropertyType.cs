/*
 * Names the kind of a shader property: Color, Float or Combo.
 */
namespace PelbeRa.Decals
{
	public enum PropertyType
	{
		Color,
		Float,
		Combo
	}
}
