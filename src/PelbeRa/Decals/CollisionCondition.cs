/*
 * Names collision timing conditions, Enter, Delay, Constant and Exit, numbered from zero.
 */
namespace PelbeRa.Decals
{
	public enum CollisionCondition
	{
		Enter,
		Delay,
		Constant,
		Exit
	}
}
