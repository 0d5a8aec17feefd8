/// <summary>
/// Names tracked build, player and shark statistics, numbered zero to seven.
/// </summary>
public enum StatType
{
	stat_build_foundationCount,
	stat_build_paintCount,
	stat_build_removeCount,
	stat_player_sharkKills,
	stat_player_birdKills,
	stat_player_hookCount,
	stat_player_deaths,
	stat_shark_bitePlayer
}
