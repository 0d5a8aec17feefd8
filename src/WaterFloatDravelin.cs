/*
 * Keeps an object at the water height, either snapping there or lerping toward it. The height is
 * sampled from WaterPointGetter at a fixed rate and cached between samples. Update refreshes the
 * cache first, then applies it, so the first frame past each interval already uses the new value.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(WaterPointGetter))]
public class WaterFloatDravelin : MonoBehaviour
{
	[TitleAttribute("Only set position to surface when objects is actually under water", null, TitleAlignments.Left, true, true)]
	public bool onlyUnderWater;

	[TitleAttribute("Should we lerp towards surface point", null, TitleAlignments.Left, true, true)]
	public bool lerp;

	[ShowIfAttribute("lerp", true)]
	public float lerpSpeed = 1f;

	[TitleAttribute("Updates per second (water surface check)", null, TitleAlignments.Left, true, true)]
	public float updatePerSecond;

	private float updateTimer;

	private float lastKnownWaterPos;

	private WaterPointGetter waterPointGetter;

	private void Awake()
	{
		waterPointGetter = GetComponent<WaterPointGetter>();
	}

	protected virtual void Update()
	{
		UpdateWaterPos();
		if (onlyUnderWater)
		{
			// "Under water" means world y below 0 here, not below the sampled surface.
			if (base.transform.position.y < 0f)
			{
				SetToSurface();
			}
		}
		else
		{
			SetToSurface();
		}
	}

	private void UpdateWaterPos()
	{
		// With updatePerSecond 4, the interval is 0.25 s. At 0, the interval is infinite, so no
		// sample is ever taken and the cached height stays 0.
		float updateInterval = 1f / updatePerSecond;
		updateTimer += Time.deltaTime;
		if (updateTimer >= updateInterval)
		{
			// Subtracting keeps the overshoot: a timer at 0.27 with a 0.25 interval carries 0.02
			// into the next interval.
			updateTimer -= updateInterval;
			lastKnownWaterPos = waterPointGetter.GetWaterPoint(base.transform.position);
		}
	}

	private void SetToSurface()
	{
		Vector3 position = base.transform.position;
		if (position.y != lastKnownWaterPos)
		{
			if (lerp)
			{
				// The factor is clamped to 1. With lerpSpeed 1 at 60 fps, each frame closes about
				// 1.7% of the remaining gap.
				position.y = Mathf.Lerp(position.y, lastKnownWaterPos, Time.deltaTime * lerpSpeed);
			}
			else
			{
				position.y = lastKnownWaterPos;
			}
			base.transform.position = position;
		}
	}
}
