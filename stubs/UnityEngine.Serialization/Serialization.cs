// Stand-in for Unity's UnityEngine.Serialization: imported by the game but nothing in it is used.
namespace UnityEngine.Serialization
{
	internal static class Unused { }
}
