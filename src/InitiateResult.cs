/// <summary>
/// The host's answer to a join request; only Success lets the player in.
/// </summary>
public enum InitiateResult
{
	Success,
	Fail_NotHost,
	Fail_MissmatchAppBuildID,
	Fail_AllowFriends,
	Fail_AlreadyOnServer,
	Fail_AlreadyConnecting
}
