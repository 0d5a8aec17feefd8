/*
 * Tracks gameplay counters and unlocks Steam achievements from them. Initialize loads each counter
 * from Steam, builds one Achievement per enum value 0 to 29 and hooks block placement, while
 * OnJoinGame hooks day changes. Event handlers raise counters or session flags, and each Update
 * call re-checks every unachieved entry against those values outside Creative mode, then sends
 * pending changes with StoreStats. ResetAchievements wipes the Steam stats and clears initialized
 * so Initialize can run again.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public static class AchievementHandler
{
	/// <summary>
	/// Keyed by AchievementType; null until Initialize runs, so Update skips evaluation and
	/// HasUnlocked would throw before then.
	/// </summary>
	static Dictionary<AchievementType, Achievement> Achievements;

	/// <summary>
	/// Local copies of Steam stats, loaded in InitializeStatsAndAchievements and compared against
	/// thresholds in EvaluateAchievement; in this class only Stat_build_foundationCount is
	/// incremented.
	/// </summary>
	public static int Stat_build_foundationCount;
	public static int Stat_build_paintCount;
	public static int Stat_build_removeCount;
	public static int Stat_player_sharkKills;
	public static int Stat_player_birdKills;
	public static int Stat_player_hookCount;
	public static int Stat_player_deaths;
	public static int Stat_shark_bitePlayer;

	/// <summary>
	/// Per-session flags set when the local player places a sail or big anchor; OnLeaveGame clears
	/// them, so ach_sailor needs both in the same session.
	/// </summary>
	public static bool TempStat_builtSail;
	public static bool TempStat_builtBigAnchor;
	static bool initialized;
	/// <summary>
	/// True while there are unsent changes; Update keeps calling StoreStats until one call
	/// succeeds.
	/// </summary>
	static bool storeStats;
	public static bool UserStatsRecieved;

	public static void Initialize()
	{
		// Guards against subscribing to PlaceBlockCallStack twice and rebuilding the dictionary;
		// ResetAchievements clears it to allow a rerun.
		if (initialized)
			return;

		initialized = true;

		BlockCreator.PlaceBlockCallStack += OnCreateBlock;

		InitializeStatsAndAchievements();
	}

	static void InitializeStatsAndAchievements()
	{
		SteamUserStats.GetStat(StatType.stat_build_foundationCount.ToString(), out Stat_build_foundationCount);
		SteamUserStats.GetStat(StatType.stat_build_paintCount.ToString(), out Stat_build_paintCount);
		SteamUserStats.GetStat(StatType.stat_build_removeCount.ToString(), out Stat_build_removeCount);
		SteamUserStats.GetStat(StatType.stat_player_birdKills.ToString(), out Stat_player_birdKills);
		SteamUserStats.GetStat(StatType.stat_player_sharkKills.ToString(), out Stat_player_sharkKills);
		SteamUserStats.GetStat(StatType.stat_player_deaths.ToString(), out Stat_player_deaths);
		SteamUserStats.GetStat(StatType.stat_player_hookCount.ToString(), out Stat_player_hookCount);
		SteamUserStats.GetStat(StatType.stat_shark_bitePlayer.ToString(), out Stat_shark_bitePlayer);

		Achievements = new Dictionary<AchievementType, Achievement>();
		// Casts each integer 0 to 29 to AchievementType, so each of those values gets an entry;
		// types outside that range have none and HasUnlocked reports them as already unlocked.
		for (int i = 0; i < 30; i++)
			AddAchievement((AchievementType) i);
	}

	public static void OnJoinGame()
	{
		WorldManager.DayCounterChange += OnDayCountChange;
	}

	public static void OnLeaveGame()
	{
		TempStat_builtSail = false;
		TempStat_builtBigAnchor = false;
	}

	public static void Update()
	{
		if (!initialized)
			return;

		// Creative sessions never evaluate, so progress there cannot unlock anything.
		if ((GameManager.GameMode != GameMode.Creative) && Achievements != null)
		{
			foreach (Achievement a in Achievements.Values)
				EvaluateAchievement(a);
		}

		if (storeStats) // is there something new to transmit?
		{
			bool result = SteamUserStats.StoreStats();
			// If StoreStats returns false the flag stays set and the next Update tries again; a
			// failed send followed by a successful one leaves storeStats false.
			storeStats = !result;  // save state and let us try again
		}
	}

	#region Stats/Achievements

	public static void SetStat(StatType type, int value)
	{
		// Both overloads do nothing until stats have been received and never in Creative; they
		// update only the Steam value, not the matching Stat_ field.
		if (!UserStatsRecieved)
			return;

		if (GameManager.GameMode == GameMode.Creative)
			return;

		SteamUserStats.SetStat(type.ToString(), value);
		storeStats = true;
	}

	public static void SetStat(StatType type, float value)
	{
		if (!UserStatsRecieved)
			return;

		if (GameManager.GameMode == GameMode.Creative)
			return;

		SteamUserStats.SetStat(type.ToString(), value);
		storeStats = true;
	}

	public static bool UnlockAchievement(AchievementType type)
	{
		if (!UserStatsRecieved)
			return false;

		if (GameManager.GameMode == GameMode.Creative) //Don't unlock stuff if playing creative
			return false;

		// HasUnlocked returns true for types missing from the dictionary, so this branch only runs
		// for a known key and the indexer below cannot throw; the method returns true only when
		// this call made the unlock.
		if (!HasUnlocked(type))
		{
			Achievements[type].achieved = true;
			SteamUserStats.SetAchievement(type.ToString());
			storeStats = true;

			return true;
		}

		return false;
	}

	public static bool HasUnlocked(AchievementType type)
	{
		if (Achievements.ContainsKey(type))
			return Achievements[type].achieved;

		// Unknown types count as unlocked, which makes UnlockAchievement skip them.
		return true;
	}

	public static void ResetAchievements()
	{
		// Clearing initialized and unsubscribing lets a later Initialize call reload counters from
		// Steam and hook block placement once again.
		initialized = false;
		BlockCreator.PlaceBlockCallStack -= OnCreateBlock;

		OnLeaveGame();
		// Passing true resets achievements along with stats; RequestCurrentStats then asks Steam
		// to send the now-cleared values.
		SteamUserStats.ResetAllStats(true);
		SteamUserStats.RequestCurrentStats();
	}
	#endregion

	static void AddAchievement(AchievementType type)
	{
		Achievements.Add(type, new Achievement(type));
	}

	static void EvaluateAchievement(Achievement ach)
	{
		if (GameManager.GameMode == GameMode.Creative)
			return;

		if (ach == null) return;
		// Achieved entries are skipped, so an unlocked entry is not sent to Steam again.
		if (ach.achieved) return;

		// Each case unlocks once its counter or condition reaches the threshold;
		// Stat_player_sharkKills at 10 satisfies ach_sharkKiller_1 and ach_sharkKiller_10 in the
		// same pass but not ach_sharkKiller_50.
		switch (ach.type)
		{
			case AchievementType.ach_sailor:
                if (TempStat_builtBigAnchor && TempStat_builtSail)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_farmer:
				// Counts come from the live crop plot and storage lists, so these need 20 existing
				// at once, not 20 ever built.
				if (PlantManager.allCropplots != null && PlantManager.allCropplots.Count >= 20)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_hoarder:
				if (StorageManager.allStorages != null && StorageManager.allStorages.Count >= 20)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_cemetary:
                if (Stat_player_deaths >= 25)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_build_reorganizer:
				if (Stat_build_removeCount >= 100)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_build_foundation_10:
				if (Stat_build_foundationCount >= 10)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_build_foundation_100:
				if (Stat_build_foundationCount >= 100)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_build_foundation_1000:
				if (Stat_build_foundationCount >= 1000)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_sharkKiller_1:
				if (Stat_player_sharkKills >= 1)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_sharkKiller_10:
				if (Stat_player_sharkKills >= 10)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_sharkKiller_50:
				if (Stat_player_sharkKills >= 50)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_gatherer_100:
				if (Stat_player_hookCount >= 100)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_gatherer_500:
				if (Stat_player_hookCount >= 500)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_gatherer_5000:
				if (Stat_player_hookCount >= 5000)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_birdKiller_1:
				if (Stat_player_birdKills >= 1)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_birdKiller_10:
				if (Stat_player_birdKills >= 10)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_birdKiller_50:
				if (Stat_player_birdKills >= 50)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_build_painter_50:
				if (Stat_build_paintCount >= 50)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_build_painter_200:
				if (Stat_build_paintCount >= 200)
					UnlockAchievement(ach);
				break;
			case AchievementType.ach_build_painter_1000:
				if (Stat_build_paintCount >= 1000)
					UnlockAchievement(ach);
				break;
		}
	}

	/// <summary>
	/// Unlike the public overload it skips the UserStatsRecieved and Creative checks;
	/// EvaluateAchievement has already done the Creative and achieved checks.
	/// </summary>
	static void UnlockAchievement(Achievement ach)
	{
		if (ach == null)
			return;

		ach.achieved = true;
		SteamUserStats.SetAchievement(ach.type.ToString());
		storeStats = true;
	}

	static void OnCreateBlock(Block block, Network_Player player, bool replicating)
	{
		// replicating skips blocks placed by network replication and IsLocalPlayer skips other
		// players, so only the local player's own placements count.
		if (block == null || player == null || replicating)
			return;

		if (!player.IsLocalPlayer)
			return;

		if (GameManager.GameMode == GameMode.Creative) //Don't add blocks to achievement if player is in creative
			return;

		switch (block.buildableItem.UniqueIndex)
		{
			case 2:
				// The prefix increment updates the local counter first, so Steam receives the new
				// total; 9 becomes 10 and the next Update unlocks ach_build_foundation_10.
				SetStat(StatType.stat_build_foundationCount, ++Stat_build_foundationCount);
				break;
			case 43: //Cookingstand
				UnlockAchievement(AchievementType.ach_build_cookingstandOne);
				break;
			case 91: //Purifier
				UnlockAchievement(AchievementType.ach_build_purifierOne);
				break;
			case 126: //Sail
				TempStat_builtSail = true;
				break;
			case 6: //BigAnchor
				TempStat_builtBigAnchor = true;
				break;
		}
	}

	static void OnDayCountChange(int dayCount)
	{
		if (GameManager.GameMode == GameMode.Creative)
			return;

		// Thresholds are checked independently, so a jump to day 30 unlocks the day, week and
		// month achievements together; repeats return false through HasUnlocked.
		if (dayCount >= 1)
			UnlockAchievement(AchievementType.ach_survivor_day);

		if (dayCount >= 7)
			UnlockAchievement(AchievementType.ach_survivor_week);

		if (dayCount >= 30)
			UnlockAchievement(AchievementType.ach_survivor_month);

		if (dayCount >= 365)
			UnlockAchievement(AchievementType.ach_survivor_year);
	}
}
