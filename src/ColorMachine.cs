/*
 * Animates a machine from the raft's motion and keeps the attached cooking stand's fuel at
 * int.MaxValue while the raft moves and at 0 otherwise, so it only burns while moving. Update does
 * nothing until OnBlockPlaced finds the Raft and the CookingStand.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class ColorMachine : MonoBehaviour {

	[SerializeField] private Animator animator;
	[SerializeField] private Interval_Float waterSpeedInterval;
	[SerializeField] private Interval_Float barrelSpeedInterval;
	[SerializeField] private Transform barrelTransform;
	[SerializeField] private float lerpSpeed = 1f;
	private Raft raft;
	private CookingStand stand;
	private float waterSpeed;
	private float barrelSpeed;


    void OnBlockPlaced() {
		raft = ComponentManager<Raft>.Value;
		stand = GetComponent<CookingStand>();
	}

	void Update() {
		if (stand != null) {
			stand.fuel.SetFuelCount(raft.Moving ? int.MaxValue : 0);

			HandleAnimation();
		}
	}

	private void HandleAnimation() {
		if (animator == null) { return; }

		// Handle watersplosh
		float waterTarget = raft.Moving ? waterSpeedInterval.maxValue : waterSpeedInterval.minValue;
		waterSpeed = Mathf.Lerp(waterSpeed, waterTarget, Time.deltaTime * lerpSpeed);
		animator.SetFloat("WheelSpeed", waterSpeed);

		// Handle barrel spin
		float barrelTarget = stand.fuel.IsBurning() ? barrelSpeedInterval.maxValue : barrelSpeedInterval.minValue;
		barrelSpeed = Mathf.Lerp(barrelSpeed, barrelTarget, Time.deltaTime * lerpSpeed);
		// When the barrel winds down, a barrel still tilted past 5 degrees (Unity's 0 to 360 range
		// counts 350 as past) keeps turning at 0.05 or more; otherwise its speed is forced to 0,
		// which sets Open.
		if (barrelTarget == barrelSpeedInterval.minValue) {
			if (barrelTransform.localEulerAngles.x > 5f) {
				if (barrelSpeed <= 0.05f) barrelSpeed = 0.05f;
			} else {
				barrelSpeed = 0f;
			}
		}
		animator.SetFloat("BarrelSpeed", barrelSpeed);
		animator.SetBool("Open", barrelSpeed <= 0f);
	}
}
