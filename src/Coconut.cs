/*
 * Keeps a coconut frozen at local height 2.7 on its tree until DropFromTree releases its physics
 * and makes it pickable.
 */
using UnityEngine;

public class Coconut : MonoBehaviour {
 	private Rigidbody body;
 	private PickupItem pickup;
	// Use this for initialization
	void Start() {
		this.body = base.GetComponent<Rigidbody>();
		this.pickup = base.GetComponent<PickupItem>();
		this.body.isKinematic = true;
		base.transform.localPosition = new Vector3(base.transform.localPosition.x, 2.7f, base.transform.localPosition.z);
	}

	public void DropFromTree() {
		this.body.isKinematic = false;
		this.pickup.canBePickedUp = true;
	}
}
