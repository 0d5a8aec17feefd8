/*
 * Names shader replacement modes: single, double or triple pass, or Classic.
 */
namespace PelbeRa.Decals
{
	public enum ShaderReplacement
	{
		SinglePass,
		DoublePass,
		TriplePass,
		Classic
	}
}
