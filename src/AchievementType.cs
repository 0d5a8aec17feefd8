/// <summary>
/// The member names are the external achievement keys; AchievementHandler registers values 0 to 29.
/// </summary>
public enum AchievementType
{
	ach_sailor,
	ach_farmer,
	ach_hoarder,
	ach_cemetary,
	ach_build_reorganizer,
	ach_build_foundation_10,
	ach_build_foundation_100,
	ach_build_foundation_1000,
	ach_sharkKiller_1,
	ach_sharkKiller_10,
	ach_sharkKiller_50,
	ach_gatherer_100,
	ach_gatherer_500,
	ach_gatherer_5000,
	ach_birdKiller_1,
	ach_birdKiller_10,
	ach_birdKiller_50,
	ach_build_painter_50,
	ach_build_painter_200,
	ach_build_painter_1000,
	ach_build_cookingstandOne,
	ach_build_purifierOne,
	ach_survivor_day,
	ach_survivor_week,
	ach_survivor_month,
	ach_survivor_year,
	ach_radiotower,
	ach_researcher,
	ach_playwithfriend,
	ach_diveDeep
}
