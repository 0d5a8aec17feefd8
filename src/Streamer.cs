/*
 * Each frame, eases streamerTransform toward facing world -Z while keeping its own up; a larger
 * rotationSpeed turns it faster.
 */
using UnityEngine;

public class Streamer : MonoBehaviour {
	[SerializeField]
	private float rotationSpeed;
	[SerializeField]
	private Transform streamerTransform;

	private void Update() {
		Quaternion q = Quaternion.LookRotation(-Vector3.forward, this.streamerTransform.up);
		this.streamerTransform.rotation = Quaternion.Lerp(this.streamerTransform.rotation, q, Time.deltaTime * this.rotationSpeed);
	}
}
