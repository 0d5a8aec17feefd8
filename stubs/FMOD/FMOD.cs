// Stand-in for the FMOD low-level API types the game uses (FMOD namespace).
namespace FMOD
{
	public enum RESULT { OK = 0, ERR_INVALID_HANDLE = 30 }

	public struct VECTOR
	{
		public float x, y, z;
	}

	public struct ATTRIBUTES_3D
	{
		public VECTOR position, velocity, forward, up;
	}
}
