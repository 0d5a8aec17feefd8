// Stand-in for Unity's newer Post Processing Stack (UnityEngine.Rendering.PostProcessing): imported by the game but nothing in it is used.
namespace UnityEngine.Rendering.PostProcessing
{
	internal static class Unused { }
}
