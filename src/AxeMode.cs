/// <summary>
/// Two axe modes, with None as the zero default and Chopping.
/// </summary>
public enum AxeMode
{
	None,
	Chopping
}
