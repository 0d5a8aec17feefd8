using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

/// <summary>
/// Runs one weather at a time. When the current weather's duration is over, the host picks the
/// next one by weight; every change the host makes is sent to the clients.
/// </summary>
public class WeatherManager : MonoBehaviour
{
    /// <summary>
    /// Read by the weathers while they fade: true sets the new weather at once.
    /// </summary>
    public static bool SetWeatherInstant;
    public static float WeatherRoughness { get; set; }

    [SerializeField] private List<WeatherConnection> weatherConnections = new List<WeatherConnection>();

    private int currentWeatherIndex = -1;
    private float weatherTimer;

    private void Awake()
    {
        ComponentManager<WeatherManager>.Value = this;
    }

    private void Start()
    {
        // A loaded world or the host's message may already have set the weather.
        if (currentWeatherIndex < 0)
            SetWeather(0, true);
    }

    private void Update()
    {
        if (!Dravelin_Network.IsHost)
            return;

        weatherTimer -= Time.deltaTime;
        if (weatherTimer <= 0f)
            SetWeather(GetRandomWeatherIndex(), false);
    }

    public int GetCurrentWeatherIndex()
    {
        return currentWeatherIndex;
    }

    /// <summary>
    /// Picks the first weather whose object name contains weatherName, ignoring case.
    /// </summary>
    public void SetWeather(string weatherName, bool instant)
    {
        int index = weatherConnections.FindIndex(w => w.weatherObject.name.IndexOf(weatherName, StringComparison.OrdinalIgnoreCase) >= 0);
        if (index >= 0)
            SetWeather(index, instant);
    }

    public void SetWeather(int weatherIndex, bool instant)
    {
        if (weatherIndex < 0 || weatherIndex >= weatherConnections.Count)
            return;

        SetWeatherInstant = instant;

        if (currentWeatherIndex >= 0 && currentWeatherIndex != weatherIndex)
        {
            Weather previous = weatherConnections[currentWeatherIndex].weatherObject;
            previous.StopAllCoroutines();
            previous.StartCoroutine(previous.StopWeather());
        }

        Weather weather = weatherConnections[weatherIndex].weatherObject;
        weather.StopAllCoroutines();
        weather.StartCoroutine(weather.StartWeather());

        currentWeatherIndex = weatherIndex;
        weatherTimer = weather.weatherAsset.GetRandomDuration;

        if (Dravelin_Network.IsHost)
        {
            Message_WeatherManager_SetWeather msg = new Message_WeatherManager_SetWeather(Messages.WeatherManager_SetWeather, ComponentManager<Network_Host>.Value, weatherIndex, instant);
            ComponentManager<Dravelin_Network>.Value.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    /// <summary>
    /// Each weather's chance is its weight over the sum of all weights.
    /// </summary>
    private int GetRandomWeatherIndex()
    {
        float total = 0f;
        foreach (WeatherConnection connection in weatherConnections)
            total += connection.weight;

        float value = UnityEngine.Random.Range(0f, total);
        for (int i = 0; i < weatherConnections.Count; i++)
        {
            float weight = weatherConnections[i].weight;
            if (weight > 0f && value <= weight)
                return i;
            value -= weight;
        }
        return currentWeatherIndex;
    }
}
