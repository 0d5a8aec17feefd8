// Stand-in for Steamworks.NET CSteamID.
using System;

namespace Steamworks
{
	[Serializable]
	public struct CSteamID : IEquatable<CSteamID>
	{
		public ulong m_SteamID;

		public CSteamID(ulong id) { m_SteamID = id; }

		/// <summary>
		/// Only a nonzero value is checked; Steamworks.NET also checks account type and universe.
		/// </summary>
		public bool IsValid() => m_SteamID != 0;
		public void Clear() { m_SteamID = 0; }

		public static bool operator ==(CSteamID a, CSteamID b) => a.m_SteamID == b.m_SteamID;
		public static bool operator !=(CSteamID a, CSteamID b) => a.m_SteamID != b.m_SteamID;
		public bool Equals(CSteamID other) => m_SteamID == other.m_SteamID;
		public override bool Equals(object obj) => obj is CSteamID other && Equals(other);
		public override int GetHashCode() => m_SteamID.GetHashCode();
		public override string ToString() => m_SteamID.ToString();
	}
}
