// Stand-in for Unity's UnityEngine.Networking: imported by the game but nothing in it is used.
namespace UnityEngine.Networking
{
	internal static class Unused { }
}
