/*
 * Names the phases of a camera shake, from fading in to inactive.
 */
namespace EZCameraShake
{
	public enum CameraShakeState
	{
		FadingIn,
		FadingOut,
		Sustained,
		Inactive
	}
}
