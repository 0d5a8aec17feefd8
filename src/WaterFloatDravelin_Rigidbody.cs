/*
 * Lets a rigidbody fall freely until it sinks below the last sampled surface height. It then turns
 * gravity off, damps the velocity and, once the body is nearly still, makes it kinematic and hands
 * control to surface following. The lerp speed starts at 0 on enable and ramps back to its
 * inspector value.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

public class WaterFloatDravelin_Rigidbody : WaterFloatDravelin2
{
	public Action OnHitWater;

	[SerializeField]
	[TitleAttribute("Attached rigidbody, turned of when reaching water", null, TitleAlignments.Left, true, true)]
	private Rigidbody body;

	private float originalLerpSpeed;

	private bool cameFromAir;

	protected override void Awake()
	{
		base.Awake();
		// Captured in Awake, which runs before OnEnable sets lerpSpeed to 0, so the configured
		// value is kept.
		originalLerpSpeed = lerpSpeed;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		body.isKinematic = false;
		body.useGravity = true;
		setToSurface = false;
		// Objects enabled above y 0 ramp quickly. With an original speed of 10, the ramp takes 5 s
		// from the air and 100 s from the water.
		cameFromAir = base.transform.position.y > 0f;
		lerpSpeed = 0f;
	}

	protected override void LateUpdate()
	{
		if (setToSurface && lerpSpeed != originalLerpSpeed)
		{
			lerpSpeed = Mathf.MoveTowards(lerpSpeed, originalLerpSpeed, Time.deltaTime * (cameFromAir ? 2f : 0.1f));
		}
		base.LateUpdate();
		// Only a falling, non-kinematic body that is below the sampled surface goes on to the
		// water-entry steps.
		if (body.isKinematic || !(base.transform.position.y < previousPosition.y))
		{
			return;
		}
		if (base.transform.parent != null)
		{
			base.transform.SetParent(null);
		}
		if (body.useGravity)
		{
			// Gravity is turned off once, so OnHitWater fires once per entry until OnEnable turns
			// gravity back on.
			body.useGravity = false;
			if (OnHitWater != null)
			{
				OnHitWater();
			}
		}
		body.velocity = Vector3.Lerp(body.velocity, Vector3.zero, Time.deltaTime * 3f);
		// A squared speed under 0.1 means a speed below about 0.32; the body then stops and
		// surface following takes over.
		if (body.velocity.sqrMagnitude < 0.1f)
		{
			body.velocity = Vector3.zero;
			body.isKinematic = true;
			setToSurface = true;
		}
	}
}
