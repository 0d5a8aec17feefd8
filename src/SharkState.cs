/// <summary>
/// Names shark behaviour states; None sits at 7, between Dive and DeadSink.
/// </summary>
public enum SharkState
{
	PassiveSurface,
	PassiveWater,
	AttackPlayer,
	Bait,
	AttackRaft,
	Dead,
	Dive,
	None,
	DeadSink,
	NoTarget
}
