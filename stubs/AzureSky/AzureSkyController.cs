// Stand-in for Azure[Sky]'s AzureSkyController: the time of day (hours 0-24) advancing with game time,
// one day lasting Azure_DayCycle minutes (0 stops the clock); fog and cloud values held.
using UnityEngine;

public class AzureSkyController : MonoBehaviour
{
	public float Azure_Timeline = 6f;
	public float Azure_DayCycle = 30f;
	public float Azure_FogDistance = 1f;
	public float Azure_DynamicCloudDensity = 0.5f;

	public void AzureSetTime(float time, float dayCycle)
	{
		Azure_Timeline = Mathf.Repeat(time, 24f);
		Azure_DayCycle = dayCycle;
	}

	void Update()
	{
		if (Azure_DayCycle > 0f)
			Azure_Timeline = Mathf.Repeat(Azure_Timeline + Time.deltaTime * 24f / (Azure_DayCycle * 60f), 24f);
	}
}
