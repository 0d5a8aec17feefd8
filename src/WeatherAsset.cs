/*
 * Settings asset for one weather state: a duration range, fade-in time, sky cloud density and fog
 * distance, a water profile, and ocean roughness.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "WeatherAsset", menuName = "Dravelin/WeatherAsset")]
public class WeatherAsset : ScriptableObject
{
    [Title("Weather settings")]
    [SerializeField]
    [SuffixLabel("Min", false)]
    Interval_Float weatherDuration;

    /// <summary>
    /// weatherDuration is in minutes; this rolls a value and returns it in seconds, so a roll of
    /// 2.5 becomes 150.
    /// </summary>
    public float GetRandomDuration { get { return weatherDuration.GetRandomValue() * 60; } }

    [SuffixLabel("Sec", false)]
    public float fadeInDuration;

    [Title("Sky settings")]
    public float cloudDensity;
    public float fogDistance;

    [Title("Water settings")]
    [InfoBox("Make sure that this profile exists in 'Profile Blend' script on Water gameobject", InfoMessageType.Info)]
    public UltimateWater.WaterProfile waterProfile;

    [Title("Sound settings")]
    [PropertyRange(0f, 1f)]
    public float oceanRoughness;
}
