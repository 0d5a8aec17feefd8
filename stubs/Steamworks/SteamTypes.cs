// Stand-in for Steamworks.NET enums and callback structs.
namespace Steamworks
{
	public enum EP2PSend { k_EP2PSendUnreliable = 0, k_EP2PSendReliable = 2, k_EP2PSendReliableWithBuffering = 3 }

	public enum EP2PSessionError { k_EP2PSessionErrorNone = 0, k_EP2PSessionErrorTimeout = 4 }

	public enum EResult { k_EResultOK = 1 }

	[System.Flags]
	public enum EFriendFlags { k_EFriendFlagAll = 0xFFFF }

	/// <summary>
	/// Steam's struct also has fields for queued bytes and packets, the session error, relay use
	/// and the remote address.
	/// </summary>
	public struct P2PSessionState_t
	{
		public byte m_bConnectionActive;
		public byte m_bConnecting;
	}

	public struct P2PSessionRequest_t { public CSteamID m_steamIDRemote; }

	public struct P2PSessionConnectFail_t
	{
		public CSteamID m_steamIDRemote;
		public byte m_eP2PSessionError;
	}

	public struct FriendRichPresenceUpdate_t { public CSteamID m_steamIDFriend; }

	public struct GameRichPresenceJoinRequested_t
	{
		public CSteamID m_steamIDFriend;
		public string m_rgchConnect;
	}

	public struct UserStatsReceived_t { public EResult m_eResult; }
}
