// Stand-in for Steamworks.NET SteamAPI: start-up, shutdown and callback dispatch.
using System;

namespace Steamworks
{
	public static class SteamAPI
	{
		internal static bool IsRunning { get; private set; }

		/// <summary>Binds this user's P2P port and joins the shared user list.</summary>
		public static bool Init()
		{
			if (IsRunning) return true;
			if (!P2PTransport.Start(SteamSettings.SteamID)) return false;
			IsRunning = true;
			SteamFriends.WriteOwnRecord();
			AppDomain.CurrentDomain.ProcessExit += (s, e) => Shutdown();
			return true;
		}

		public static void Shutdown()
		{
			if (!IsRunning) return;
			SteamFriends.ClearRichPresence(); // offline: still a friend, with no presence
			IsRunning = false;
			P2PTransport.Stop();
		}

		public static void RunCallbacks()
		{
			if (IsRunning) SteamFriends.PollPresence();
			CallbackDispatcher.Dispatch();
		}
	}
}
