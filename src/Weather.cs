/*
 * Fades one weather in by blending water profile weights, fog distance, cloud density and ocean
 * roughness toward a WeatherAsset over its fadeInDuration. StartWeather starts four coroutines
 * that read the shared fadeProgress, refreshes that value each frame, and finishes once every
 * coroutine has cleared its handle. When WeatherManager.SetWeatherInstant is set, each value is
 * applied at once. Sky, water-blend and sound references are statics shared by all Weather
 * instances.
 */
using System.Collections;
using UnityEngine;

public class Weather : MonoBehaviour
{
	public WeatherAsset weatherAsset;

	/// <summary>
	/// Found once and reused by every Weather instance.
	/// </summary>
	private static AzureSkyController azureSkyController;

	private static UltimateWater.WaterProfileBlend waterProfileBlend;

	protected static SoundManager soundManager;

	private float startTime;

	private float fadeProgress;

	private Coroutine coroutine_water;

	private Coroutine coroutine_fog;

	private Coroutine coroutine_cloud;

	private Coroutine coroutine_sound;

	protected virtual void Awake()
	{
		if (azureSkyController == null)
		{
			azureSkyController = Object.FindObjectOfType<AzureSkyController>();
		}
		if (waterProfileBlend == null)
		{
			waterProfileBlend = Object.FindObjectOfType<UltimateWater.WaterProfileBlend>();
		}
	}

	protected virtual void Start()
	{
		// Each instance's Start overwrites the shared static with the same ComponentManager value.
		soundManager = ComponentManager<SoundManager>.Value;
	}

	public virtual IEnumerator StartWeather()
	{
		startTime = Time.time;
		// fadeProgress is 0 at start and 1 after fadeInDuration. With a 10 s fade, 4 s
		// in gives 0.4. A duration of 0 gives NaN or infinity.
		fadeProgress = (Time.time - startTime) / weatherAsset.fadeInDuration;
		coroutine_water = StartCoroutine(LerpWater());
		coroutine_fog = StartCoroutine(LerpFog());
		coroutine_cloud = StartCoroutine(LerpCloud());
		coroutine_sound = StartCoroutine(LerpSound());
		// Exits only after all four handles are null, so a caller yielding on StartWeather waits
		// for the slowest fade.
		while (true)
		{
			fadeProgress = (Time.time - startTime) / weatherAsset.fadeInDuration;
			if (coroutine_water == null && coroutine_fog == null && coroutine_cloud == null && coroutine_sound == null)
			{
				break;
			}
			yield return null;
		}
	}

	public virtual IEnumerator StopWeather()
	{
		// The base weather has nothing to undo; subclasses override this.
		yield break;
	}

	protected IEnumerator LerpWater()
	{
		// Yields first, so StartWeather has stored this handle before it is cleared.
		yield return null;
		// Snapshots the weights after the first yield, so the fade starts from the blend as it
		// stood then.
		float[] originalWeights = new float[waterProfileBlend._Weights.Count];
		waterProfileBlend._Weights.CopyTo(originalWeights);
		while (true)
		{
			int completeProfileCount = 0;
			var profiles = waterProfileBlend._Profiles;
			var weights = waterProfileBlend._Weights;
			for (int i = 0; i < profiles.Count; i++)
			{
				if (profiles[i] == weatherAsset.waterProfile)
				{
					if (WeatherManager.SetWeatherInstant)
					{
						weights[i] = 1f;
						completeProfileCount++;
					}
					else
					{
						// The target profile rises to 1 and all others fall to 0. With an original
						// weight of 0.3 at fadeProgress 0.5, the target gets 0.65. Lerp clamps its
						// factor, so progress past 1 lands exactly on the end value and counts as
						// complete.
						weights[i] = Mathf.Lerp(originalWeights[i], 1f, fadeProgress);
						if (weights[i] >= 1f)
						{
							completeProfileCount++;
						}
					}
				}
				else if (WeatherManager.SetWeatherInstant)
				{
					weights[i] = 0f;
					completeProfileCount++;
				}
				else
				{
					weights[i] = Mathf.Lerp(originalWeights[i], 0f, fadeProgress);
					if (weights[i] <= 0f)
					{
						completeProfileCount++;
					}
				}
			}
			waterProfileBlend.OnValidate();
			// The loop ends once every profile has reached its end weight. If the asset's profile
			// is not in the list, that is when all weights reach 0.
			if (completeProfileCount == profiles.Count)
			{
				break;
			}
			yield return null;
		}
		coroutine_water = null;
	}

	protected IEnumerator LerpFog()
	{
		// Yields first, so StartWeather has stored this handle before it is cleared.
		yield return null;
		if (WeatherManager.SetWeatherInstant)
		{
			azureSkyController.Azure_FogDistance = weatherAsset.fogDistance;
			coroutine_fog = null;
			yield break;
		}
		float startFogValue = azureSkyController.Azure_FogDistance;
		// The loop stops within 0.1 of the target, and the value is then set exactly.
		while (Mathf.Abs(azureSkyController.Azure_FogDistance - weatherAsset.fogDistance) > 0.1f)
		{
			azureSkyController.Azure_FogDistance = Mathf.Lerp(startFogValue, weatherAsset.fogDistance, fadeProgress);
			yield return null;
		}
		azureSkyController.Azure_FogDistance = weatherAsset.fogDistance;
		coroutine_fog = null;
	}

	protected IEnumerator LerpCloud()
	{
		// Yields first, so StartWeather has stored this handle before it is cleared.
		yield return null;
		if (WeatherManager.SetWeatherInstant)
		{
			azureSkyController.Azure_DynamicCloudDensity = weatherAsset.cloudDensity;
			coroutine_cloud = null;
			yield break;
		}
		float startCloudValue = azureSkyController.Azure_DynamicCloudDensity;
		while (Mathf.Abs(azureSkyController.Azure_DynamicCloudDensity - weatherAsset.cloudDensity) > 0.1f)
		{
			azureSkyController.Azure_DynamicCloudDensity = Mathf.Lerp(startCloudValue, weatherAsset.cloudDensity, fadeProgress);
			yield return null;
		}
		azureSkyController.Azure_DynamicCloudDensity = weatherAsset.cloudDensity;
		coroutine_cloud = null;
	}

	protected IEnumerator LerpSound()
	{
		// Yields first, so StartWeather has stored this handle before it is cleared.
		yield return null;
		if (soundManager == null)
		{
			soundManager = ComponentManager<SoundManager>.Value;
		}
		if (WeatherManager.SetWeatherInstant)
		{
			soundManager.SetOceanRoughness(weatherAsset.oceanRoughness);
			WeatherManager.WeatherRoughness = Mathf.Clamp(weatherAsset.oceanRoughness, 0f, 1f);
			coroutine_sound = null;
			yield break;
		}
		float startOceanValue = soundManager.GetOceanRoughness();
		float oceanRoughness = startOceanValue;
		// Ocean roughness runs on time, not on closeness, and ends when the fade reaches 1.
		while (fadeProgress < 1f)
		{
			oceanRoughness = Mathf.Lerp(startOceanValue, weatherAsset.oceanRoughness, fadeProgress);
			soundManager.SetOceanRoughness(oceanRoughness);
			// The shared WeatherRoughness is clamped to 0–1, while the sound manager receives the
			// unclamped value.
			WeatherManager.WeatherRoughness = Mathf.Clamp(oceanRoughness, 0f, 1f);
			yield return null;
		}
		soundManager.SetOceanRoughness(weatherAsset.oceanRoughness);
		WeatherManager.WeatherRoughness = Mathf.Clamp(weatherAsset.oceanRoughness, 0f, 1f);
		coroutine_sound = null;
	}
}
