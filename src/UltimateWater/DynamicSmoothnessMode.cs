/*
 * Chooses how dynamic smoothness is computed: a cheap approximation or physically.
 */
namespace UltimateWater
{
	public enum DynamicSmoothnessMode : int
	{
		CheapApproximation,
		Physical
	}
}
