/*
 * Selects what starts a fade, OnEnable or OnInvoke, numbered 0 and 1.
 */
namespace PelbeRa.Decals
{
	public enum FadeMethod
	{
		OnEnable,
		OnInvoke
	}
}
