// Stand-in for Sirenix.Serialization: imported by the game but nothing in it is used.
namespace Sirenix.Serialization
{
	internal static class Unused { }
}
