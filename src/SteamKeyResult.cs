/// <summary>
/// Names the possible results of a Steam key check, from NoMatch to Error.
/// </summary>
public enum SteamKeyResult
{
	NoMatch,
	NoKeysAvailable,
	WrongFormat,
	Valid,
	Error
}
