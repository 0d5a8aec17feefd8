/*
 * Adds rain particles and the rain sound on top of the base fade. On StartWeather, the particles
 * play only after the base fade has finished. StopWeather stops the particles and queues the
 * sound, then hides the particle object after 1.5 times its lifetime so falling drops can finish.
 */
using System.Collections;
using UnityEngine;

public class Weather_Rain : Weather
{
	[SerializeField]
	private Vector3 localOffsetFromPlayer;

	[SerializeField]
	private ParticleController particleController;

	[SerializeField]
	private ActivateUnderWater activeUnderWaterScript;

	protected override void Awake()
	{
		base.Awake();
		particleController.StopParticles();
	}

	public override IEnumerator StartWeather()
	{
		activeUnderWaterScript.activeScript = true;
		// The particles are moved to the player only while still under this object, so later
		// starts keep the existing parent and offset.
		if (particleController.transform.parent == base.transform)
		{
			particleController.transform.SetParent(ComponentManager<Network_Player>.Value.transform);
			particleController.transform.localPosition = localOffsetFromPlayer;
		}
		yield return base.StartWeather();
		if (!particleController.gameObject.activeInHierarchy)
		{
			particleController.gameObject.SetActive(value: true);
		}
		particleController.PlayParticles();
		soundManager.eventEmitter_Rain.Play();
		if (!WeatherManager.SetWeatherInstant)
		{
			// Prewarm is turned on 3 s after playback starts, or at once when the weather is set
			// instantly.
			yield return new WaitForSeconds(3f);
		}
		particleController.SetPrewarmState(prewarm: true);
	}

	public override IEnumerator StopWeather()
	{
		activeUnderWaterScript.activeScript = false;
		particleController.SetPrewarmState(prewarm: false);
		particleController.StopParticles();
		// Uses the first particle system's constant start lifetime. A 4 s lifetime hides the
		// object after 6 s.
		StartCoroutine(HideRain(particleController.particleSystems[0].main.startLifetime.constant * 1.5f));
		soundManager.eventEmitter_Rain.TriggerQue();
		yield break;
	}

	private IEnumerator HideRain(float timeDelay)
	{
		yield return new WaitForSeconds(timeDelay);
		particleController.gameObject.SetActive(value: false);
	}
}
