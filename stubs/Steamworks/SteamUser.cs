// Stand-in for Steamworks.NET SteamUser, SteamApps and SteamUtils.
namespace Steamworks
{
	public static class SteamUser
	{
		public static CSteamID GetSteamID() => new CSteamID(SteamSettings.SteamID);
	}

	public static class SteamApps
	{
		public static int GetAppBuildId() => SteamSettings.AppBuildId;
	}

	/// <summary>Images: handle 1 is the blank (white) 64 x 64 avatar every user has.</summary>
	public static class SteamUtils
	{
		const uint AvatarSize = 64;

		public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
		{
			pnWidth = pnHeight = iImage == 1 ? AvatarSize : 0;
			return iImage == 1;
		}

		public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
		{
			int size = (int)(AvatarSize * AvatarSize * 4);
			if (iImage != 1 || nDestBufferSize < size || pubDest.Length < size) return false;
			System.Array.Fill(pubDest, (byte)255, 0, size);
			return true;
		}
	}
}
