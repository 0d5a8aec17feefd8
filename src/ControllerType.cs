/// <summary>
/// Two controller types, Ground as the zero default, then Water.
/// </summary>
public enum ControllerType
{
	Ground,
	Water
}
