// Stand-in for DOTween (DG.Tweening): imported by the game but nothing in it is used.
namespace DG.Tweening
{
	internal static class Unused { }
}
