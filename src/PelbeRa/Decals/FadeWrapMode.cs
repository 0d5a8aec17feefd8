/*
 * Selects how a fade wraps: once, clamp, loop or ping-pong.
 */
namespace PelbeRa.Decals
{
	public enum FadeWrapMode
	{
		Once,
		Clamp,
		Loop,
		PingPong
	}
}
