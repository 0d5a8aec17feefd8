/*
 * Gives submersion levels: none 0, partial 1, full 2.
 */
namespace UltimateWater
{
	public enum SubmersionState : int
	{
		None = 0,
		Partial = 1,
		Full = 2,
	}
}
