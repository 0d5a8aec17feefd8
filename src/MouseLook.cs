/*
 * Rotates this object every frame from mouse movement. Depending on axes, it yaws around up,
 * pitches around right, or does both. The movement is scaled by a sensitivity taken from the
 * Settings component fetched in Start, or by fallbackSensitivity when no Settings component
 * exists. Nothing rotates while any menu is open.
 */
using UnityEngine;

public class MouseLook : MonoBehaviour
{			
	public enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }
	public RotationAxes axes = RotationAxes.MouseXAndY;

	public float minimumX = -360f;
	public float maximumX = 360f;
	
	public float minimumY = -60f;
	public float maximumY = 60f;
	
	private float rotX;
	private float rotY;

	public bool lerp = false;
	public float lerpSpeed = 3f;
		
	Settings settings = null;
	/// <summary>
	/// Returns fallbackSensitivity until Start has found a Settings value.
	/// </summary>
	public float Sensitivity
	{
		get
		{
			if (settings != null) return settings.controls.MouseSensitivity;
			else return fallbackSensitivity;
		}
	}
	public float fallbackSensitivity = 1f;
	
	public bool InveryMouseY
	{
		get
		{
			if (settings != null) return settings.controls.InvertMouseY;
			else return false;
		}
	}
		
	void Start()
	{		
		settings = ComponentManager<Settings>.Value;
	}

	void Update()
	{
				// will only rotate with the mouse when no menu is open.
		// is done so that the player doesn't rotate when you are selecting menu's
				if (CanvasHelper.ActiveMenu != MenuType.None) { return; }

		if (axes == RotationAxes.MouseX)
		{
			float yDelta = Input.GetAxis("Mouse X") * Sensitivity;
			transform.Rotate(Vector3.up, yDelta); // y up
		}
		else if (axes == RotationAxes.MouseY)
		{
			// Unless InveryMouseY is set, the Mouse Y delta is negated before rotating around
			// local right.
			float xDelta = Input.GetAxis("Mouse Y") * Sensitivity * (InveryMouseY? 1 : -1);
			transform.Rotate(Vector3.right, xDelta); // x right
		}
		// both
		else
		{
			float yDelta = Input.GetAxis("Mouse X") * Sensitivity;
			// Yaw uses Space.World so turning stays around the global up axis even after pitch has
			// tilted the local axes. Pitch then uses the local right axis.
			transform.Rotate(Vector3.up, yDelta, Space.World); // y up
			float xDelta = Input.GetAxis("Mouse Y") * Sensitivity * (InveryMouseY ? 1 : -1);
			transform.Rotate(Vector3.right, xDelta); // x right
		}

	}
	
	/// <summary>
	/// Wraps once by 360 when outside ±360, then clamps. For example, angle -400 with min -60 and
	/// max 60 becomes -40, which is kept.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp(angle, min, max);
	}
}
