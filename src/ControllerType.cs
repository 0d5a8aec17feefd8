/// <summary>
/// Land and Person are older names for Ground, kept as aliases of the same value.
/// </summary>
public enum ControllerType
{
	Ground,
	Water,
	Land = Ground,
	Person = Ground
}
