/// <summary>
/// Names how a seagull is parented: none, following the raft, or a locked pivot.
/// </summary>
public enum SeagullParentEnum
{
	None,
	RaftFollow,
	LockedPivot
}
