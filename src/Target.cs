/// <summary>
/// Chooses a target scope, All or Other, numbered 0 and 1.
/// </summary>
public enum Target
{
	All,
	Other
}
