using UnityEngine;

/// <summary>
/// Both ends are included: 1 to 3 gives 1, 2 or 3.
/// </summary>
[System.Serializable]
public class Interval_Int
{
    public int minValue;
    public int maxValue;

    public int GetRandomValue()
    {
        return Random.Range(minValue, maxValue + 1);
    }
}
