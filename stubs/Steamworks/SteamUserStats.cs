// Stand-in for Steamworks.NET SteamUserStats: stats and achievements a user, kept in
// SteamSettings.SharedFolder/stats/<id>.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Steamworks
{
	public static class SteamUserStats
	{
		class StatsRecord
		{
			public Dictionary<string, double> Stats { get; set; } = new Dictionary<string, double>();
			public HashSet<string> Achievements { get; set; } = new HashSet<string>();
		}

		static StatsRecord current;

		static string FilePath => Path.Combine(SteamSettings.SharedFolder, "stats", SteamSettings.SteamID + ".json");

		public static bool RequestCurrentStats()
		{
			Load();
			CallbackDispatcher.Post(new UserStatsReceived_t { m_eResult = EResult.k_EResultOK });
			return true;
		}

		public static bool GetStat(string pchName, out int pData)
		{
			bool ok = GetStat(pchName, out double v);
			pData = (int)v;
			return ok;
		}

		public static bool GetStat(string pchName, out float pData)
		{
			bool ok = GetStat(pchName, out double v);
			pData = (float)v;
			return ok;
		}

		static bool GetStat(string name, out double v)
		{
			v = 0;
			if (current == null) return false;
			// Any name counts as present and reads 0 when unset; Steam returns false for a stat
			// not defined for the app.
			current.Stats.TryGetValue(name, out v);
			return true;
		}

		public static bool SetStat(string pchName, int nData) => SetStat(pchName, (double)nData);

		public static bool SetStat(string pchName, float fData) => SetStat(pchName, (double)fData);

		static bool SetStat(string name, double v)
		{
			if (current == null) return false;
			current.Stats[name] = v;
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = current != null && current.Achievements.Contains(pchName);
			return current != null;
		}

		public static bool SetAchievement(string pchName)
		{
			if (current == null) return false;
			current.Achievements.Add(pchName);
			return true;
		}

		public static bool StoreStats()
		{
			// No UserStatsStored_t callback is posted, unlike Steam after a store.
			if (current == null) return false;
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
				File.WriteAllText(FilePath, JsonSerializer.Serialize(current));
				return true;
			}
			catch (IOException e)
			{
				Console.Error.WriteLine("Steam stand-in: " + e.Message);
				return false;
			}
		}

		public static bool ResetAllStats(bool bAchievementsToo)
		{
			if (current == null) Load();
			current.Stats.Clear();
			if (bAchievementsToo) current.Achievements.Clear();
			return StoreStats();
		}

		static void Load()
		{
			try { current = JsonSerializer.Deserialize<StatsRecord>(File.ReadAllText(FilePath)); }
			catch (Exception e) when (e is IOException || e is JsonException) { current = null; }
			current ??= new StatsRecord();
		}
	}
}
