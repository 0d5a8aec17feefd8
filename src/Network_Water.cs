using UnityEngine;

/// <summary>
/// The water's wave clock, kept the same on every peer: the host's clock runs on its own, a client
/// eases towards the time the host last sent.
/// </summary>
public class Network_Water : MonoBehaviour
{
    [SerializeField] private float syncSpeed = 1f;

    private float waterTime;
    private float networkWaterTime;

    public float WaterTime => waterTime;

    private void Update()
    {
        waterTime += Time.deltaTime;
        networkWaterTime += Time.deltaTime;
        waterTime = Mathf.Lerp(waterTime, networkWaterTime, Time.deltaTime * syncSpeed);
    }

    public void SetWaterTime(float time)
    {
        waterTime = networkWaterTime = time;
    }

    public void SetNetworkWaterTime(float time)
    {
        networkWaterTime = time;
    }
}
