/// <summary>
/// Game events reported through AnalyticsHelper; the member name is the reported name.
/// </summary>
public enum AnalyticsEvent
{
	PLAYER_DEATH,
	SHARK_DEATH,
	SHARK_KILLPLAYER
}
