/*
 * Names the rendering path, Forward or Deferred, numbered 0 and 1.
 */
namespace PelbeRa.Decals
{
	public enum SystemPath
	{
		Forward,
		Deferred
	}
}
