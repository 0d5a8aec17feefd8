/*
 * Names trap states Idle, Triggering and Rearming, numbered from zero.
 */
namespace PelbeRa.Misc
{
	public enum TrapState
	{
		Idle,
		Triggering,
		Rearming
	}
}
