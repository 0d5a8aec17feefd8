/*
 * Moves an object toward the water surface using an UltimateWater WaterSample. It tracks a
 * sampling point, initialPosition, that follows the object's own motion. previousPosition keeps
 * the last sampled surface point, which subclasses read as the water level. The sample is stopped
 * on disable and restarted on enable. Any jump of more than 5 units restarts it at the new spot.
 */
using Sirenix.OdinInspector;
using UltimateWater;
using UnityEngine;

public class WaterFloatDravelin2 : MonoBehaviour
{
	public enum DisplacementMode
	{
		Height = 0,
		Displacement = 1
	}

	[SerializeField]
	private DisplacementMode _DisplacementMode;

	[Range(0.04f, 1f)]
	[SerializeField]
	private float waterPrecision = 0.2f;

	[SerializeField]
	private float surfaceOffset;

	/// <summary>
	/// Shared by all instances and taken from the GameManager singleton the first time one is
	/// available.
	/// </summary>
	private static Water water;

	private Vector3 initialPosition;

	protected Vector3 previousPosition;

	private WaterSample sample;

	private bool hitWaterLast;

	[SerializeField]
	[TitleAttribute("How fast we move towards last known point", null, TitleAlignments.Left, true, true)]
	protected float lerpSpeed = 10f;

	public bool setToSurface = true;

	public float PrevYPos => previousPosition.y;

	public Vector3 PrevPos => previousPosition;

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
		if (water == null && SingletonGeneric<GameManager>.Singleton != null)
		{
			water = SingletonGeneric<GameManager>.Singleton.water;
		}
		if (water != null)
		{
			initialPosition = base.transform.position;
			previousPosition = initialPosition;
			// The sample only exists once water has been found; later methods check for it before
			// use.
			sample = new WaterSample(water, (WaterSample.DisplacementMode)_DisplacementMode, waterPrecision);
			sample.Start(base.transform.position);
		}
	}

	private void OnDisable()
	{
		if (sample != null)
		{
			sample.Stop();
		}
	}

	protected virtual void OnEnable()
	{
		if (sample != null)
		{
			sample.Start(base.transform.position);
			// Both anchors restart at the current position so the next delta does not include
			// movement made while disabled.
			initialPosition = (previousPosition = base.transform.position);
		}
	}

	protected virtual void LateUpdate()
	{
		if (sample == null)
		{
			sample = new WaterSample(water, (WaterSample.DisplacementMode)_DisplacementMode, waterPrecision);
		}
		// Treats a move of more than 5 units since the last surface point as a teleport, not
		// drift, and restarts sampling there.
		if (Vector3.Distance(previousPosition, base.transform.position) > 5f)
		{
			if (sample != null)
			{
				sample.Stop();
				sample.Start(base.transform.position);
			}
			initialPosition = (previousPosition = base.transform.position);
		}
		SetToSurface();
	}

	protected void SetToSurface()
	{
		if (sample != null)
		{
			// Advances the sampling point by how far the object moved since the last surface
			// point. If the object was pushed 0.3 on x, the sample point shifts 0.3 on x as well.
			initialPosition += base.transform.position - previousPosition;
			Vector3 surfacePoint = sample.GetAndReset(initialPosition.x, initialPosition.z, WaterSample.ComputationsMode.ForceCompletion);
			surfacePoint.y += surfaceOffset;
			if (setToSurface)
			{
				Vector3 position = base.transform.position;
				if (_DisplacementMode == DisplacementMode.Height)
				{
					// In Height mode only y follows the water; x and z keep the object's own
					// position. Displacement mode also moves it horizontally.
					surfacePoint.x = position.x;
					surfacePoint.z = position.z;
				}
				base.transform.position = Vector3.Lerp(base.transform.position, surfacePoint, Time.deltaTime * lerpSpeed);
			}
			// Stores the sampled surface point even when setToSurface is off, so PrevYPos still
			// reports the water height.
			previousPosition = surfacePoint;
		}
	}

	protected void ResetFloating()
	{
		if (sample == null)
		{
			sample = new WaterSample(water, (WaterSample.DisplacementMode)_DisplacementMode, waterPrecision);
		}
		if (sample != null)
		{
			// Restarts sampling at the current spot and resets both anchors, as OnEnable does.
			sample.Start(base.transform.position);
			initialPosition = (previousPosition = base.transform.position);
		}
	}
}
