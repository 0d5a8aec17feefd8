/*
 * Serializable pairing of a Weather with a weight, plus read-only spawnChance text.
 */
using Sirenix.OdinInspector;

[System.Serializable]
public class WeatherConnection
{
	[ReadOnly]
	public string spawnChance;

	public float weight;

	public Weather weatherObject;
}
