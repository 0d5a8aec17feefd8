// Stand-in for SickDev's command system (SickDev.CommandSystem): imported by the game but nothing in it is used.
namespace SickDev.CommandSystem
{
	internal static class Unused { }
}
