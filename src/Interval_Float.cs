/*
 * Holds a serialized float range and draws a value from it with UnityEngine.Random.Range.
 */
using UnityEngine;

[System.Serializable]
public class Interval_Float
{
    public float minValue;
    public float maxValue;

    public float GetRandomValue()
    {
        return Random.Range(minValue, maxValue);
    }
}
