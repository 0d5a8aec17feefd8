/// <summary>
/// Three antenna light states; Off is first, so it is the default value.
/// </summary>
public enum AntennaLightState
{
	Off,
	Green,
	Red
}
