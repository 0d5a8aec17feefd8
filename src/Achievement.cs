/*
 * Pairs an achievement type with its achieved flag, loaded from Steam.
 */
using Steamworks;

public class Achievement
{
	// General
	public AchievementType type;
	public bool achieved;

	public Achievement(AchievementType type)
	{
		this.type = type;

		SteamUserStats.GetAchievement(type.ToString(), out achieved);
	}
}
