// Stand-in for Steamworks.NET SteamFriends: the other users that ran on this machine are the friends (online
// while their instance runs); names and rich presence are shared through one small file a user under
// SteamSettings.SharedFolder/users.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Steamworks
{
	public static class SteamFriends
	{
		internal class UserRecord
		{
			public string Name { get; set; }
			public int Pid { get; set; }
			public Dictionary<string, string> Presence { get; set; } = new Dictionary<string, string>();
		}

		static readonly UserRecord own = new UserRecord();
		static List<ulong> friends = new List<ulong>();
		static Dictionary<ulong, string> seenPresence = new Dictionary<ulong, string>();
		static long nextPoll;

		static string UsersFolder => Path.Combine(SteamSettings.SharedFolder, "users");
		static ulong Self => SteamSettings.SteamID;

		public static string GetPersonaName() => SteamSettings.PersonaName;

		public static string GetFriendPersonaName(CSteamID steamIDFriend)
			=> steamIDFriend.m_SteamID == Self ? SteamSettings.PersonaName : Read(steamIDFriend.m_SteamID)?.Name ?? "[unknown]";

		/// <summary>
		/// iFriendFlags is ignored here: every other user with a readable record in the shared
		/// users folder counts. Steam, by contrast, counts only the friends that match the flags.
		/// The sorted list built here is what GetFriendByIndex reads.
		/// </summary>
		public static int GetFriendCount(EFriendFlags iFriendFlags)
		{
			friends = Friends().Keys.OrderBy(id => id).ToList();
			return friends.Count;
		}

		public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
			=> new CSteamID(iFriend >= 0 && iFriend < friends.Count ? friends[iFriend] : 0);

		public static string GetFriendRichPresence(CSteamID steamIDFriend, string pchKey)
		{
			UserRecord r = steamIDFriend.m_SteamID == Self ? own : Read(steamIDFriend.m_SteamID);
			return r != null && r.Presence.TryGetValue(pchKey, out string v) ? v : "";
		}

		/// <summary>
		/// This stub always returns true and checks no limits on key length, value length or key
		/// count. Steam returns false for an empty or too long key, a too long value, or when the
		/// maximum number of keys is reached.
		/// </summary>
		public static bool SetRichPresence(string pchKey, string pchValue)
		{
			if (string.IsNullOrEmpty(pchValue)) own.Presence.Remove(pchKey);
			else own.Presence[pchKey] = pchValue;
			WriteOwnRecord();
			return true;
		}

		public static void ClearRichPresence()
		{
			own.Presence.Clear();
			WriteOwnRecord();
		}

		/// <summary>Every known user has the same blank avatar (handle 1, see SteamUtils); 0 = none.</summary>
		public static int GetMediumFriendAvatar(CSteamID steamIDFriend)
			=> steamIDFriend.m_SteamID == Self || Read(steamIDFriend.m_SteamID) != null ? 1 : 0;

		internal static void WriteOwnRecord()
		{
			if (!SteamAPI.IsRunning) return;
			own.Name = SteamSettings.PersonaName;
			own.Pid = Environment.ProcessId;
			try
			{
				Directory.CreateDirectory(UsersFolder);
				string path = Path.Combine(UsersFolder, Self + ".json"), tmp = path + "." + own.Pid + ".tmp";
				File.WriteAllText(tmp, JsonSerializer.Serialize(own));
				File.Move(tmp, path, true);
			}
			catch (IOException e) { Console.Error.WriteLine("Steam stand-in: " + e.Message); }
		}

		/// <summary>Raises FriendRichPresenceUpdate_t for each friend whose presence changed (or who came or went).</summary>
		internal static void PollPresence()
		{
			if (Environment.TickCount64 < nextPoll) return;
			nextPoll = Environment.TickCount64 + 500;
			var now = Friends().ToDictionary(p => p.Key, p => JsonSerializer.Serialize(p.Value.Presence));
			foreach (ulong id in now.Keys.Union(seenPresence.Keys))
			{
				now.TryGetValue(id, out string a);
				seenPresence.TryGetValue(id, out string b);
				if (a != b) CallbackDispatcher.Post(new FriendRichPresenceUpdate_t { m_steamIDFriend = new CSteamID(id) });
			}
			seenPresence = now;
		}

		static Dictionary<ulong, UserRecord> Friends()
		{
			var result = new Dictionary<ulong, UserRecord>();
			if (!Directory.Exists(UsersFolder)) return result;
			foreach (string f in Directory.GetFiles(UsersFolder, "*.json"))
				if (ulong.TryParse(Path.GetFileNameWithoutExtension(f), out ulong id) && id != Self && Read(id) is UserRecord r)
					result[id] = r;
			return result;
		}

		/// <summary>The user's record, or null if there is none. A user whose instance has ended stays a friend, offline: with no presence.</summary>
		static UserRecord Read(ulong id)
		{
			UserRecord r;
			try { r = JsonSerializer.Deserialize<UserRecord>(File.ReadAllText(Path.Combine(UsersFolder, id + ".json"))); }
			catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException) { return null; }
			try { using (Process p = Process.GetProcessById(r.Pid)) if (p.HasExited) r.Presence.Clear(); }
			catch (Exception e) when (e is ArgumentException || e is InvalidOperationException) { r.Presence.Clear(); }
			return r;
		}
	}
}
