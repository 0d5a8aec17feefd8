// Stand-in for CodeStage Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): imported by the game but nothing in it is used.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	internal static class Unused { }
}
