// Stand-in for Steamworks.NET: the settings the start gives the Steam stand-in (not a Steamworks type).
using System;
using System.IO;

namespace Steamworks
{
	public static class SteamSettings
	{
		/// <summary>This user's Steam ID (env STEAM_ID); the instance's P2P port is 20000 + id % 20000.</summary>
		public static ulong SteamID = ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_ID"), out ulong id) && id != 0 ? id : 76561197960265729UL;
		/// <summary>This user's name (env STEAM_NAME).</summary>
		public static string PersonaName = Environment.GetEnvironmentVariable("STEAM_NAME") is string n && n.Length > 0 ? n : "Player";
		/// <summary>Folder shared by the instances on this machine (env STEAM_SHARED): user list, rich presence, stats.</summary>
		public static string SharedFolder = Environment.GetEnvironmentVariable("STEAM_SHARED") is string f && f.Length > 0 ? f : Path.Combine(Path.GetTempPath(), "steam-standin");
		/// <summary>The app build id every instance reports.</summary>
		public static int AppBuildId = 1;
		/// <summary>Seconds without an answer after which a P2P session fails with a timeout.</summary>
		public static float P2PTimeoutSeconds = 10f;

		public static int PortOf(ulong steamID) => 20000 + (int)(steamID % 20000);

		/// <summary>What the overlay's "Join Game" does: raises GameRichPresenceJoinRequested_t with the friend's "connect" presence.</summary>
		public static bool JoinFriend(CSteamID friend)
		{
			string connect = SteamFriends.GetFriendRichPresence(friend, "connect");
			if (string.IsNullOrEmpty(connect)) return false;
			CallbackDispatcher.Post(new GameRichPresenceJoinRequested_t { m_steamIDFriend = friend, m_rgchConnect = connect });
			return true;
		}
	}
}
