// Stand-in for Steamworks.NET SteamNetworking (P2P packets, carried by P2PTransport).
namespace Steamworks
{
	public static class SteamNetworking
	{
		/// <summary>Sending to a user also opens (accepts) the session with them.</summary>
		public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
			=> P2PTransport.Send(steamIDRemote.m_SteamID, pubData, cubData, eP2PSendType, nChannel);

		public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0)
			=> P2PTransport.Available(nChannel, out pcubMsgSize);

		public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0)
			=> P2PTransport.Read(pubDest, cubDest, out pcubMsgSize, out psteamIDRemote, nChannel);

		public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote) => P2PTransport.Accept(steamIDRemote.m_SteamID);

		public static bool CloseP2PSessionWithUser(CSteamID steamIDRemote) => P2PTransport.Close(steamIDRemote.m_SteamID);

		public static bool GetP2PSessionState(CSteamID steamIDRemote, out P2PSessionState_t pConnectionState)
			=> P2PTransport.State(steamIDRemote.m_SteamID, out pConnectionState);

		/// <summary>All traffic stays on this machine; there is no relay to allow or forbid.</summary>
		public static bool AllowP2PPacketRelay(bool bAllow) => true;
	}
}
