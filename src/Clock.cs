/*
 * Turns a clock hand to follow the sky controller's timeline, folding values above 12 onto a
 * 12-step face at 30 degrees per step, so 15.5 becomes 3.5 and 105 degrees.
 */
using UnityEngine;

public class Clock : MonoBehaviour {

	[SerializeField] Transform pointer;

	static AzureSkyController skyController;

	void Start() {
		if (skyController == null) {
			skyController = ComponentManager<AzureSkyController>.Value;
		}
	}
	
	void Update() {
		Vector3 newAngle = pointer.localEulerAngles;
		newAngle.z = GetTimeRotation();
		pointer.localEulerAngles = newAngle;
	}

	private float GetTimeRotation() {
		if (skyController == null) { return 0f; }

		float skyTime = skyController.Azure_Timeline;

		if (skyTime > 12f) {
			skyTime -= 12f;
		}

		return skyTime * 30f;
	}
}
