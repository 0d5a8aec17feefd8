/// <summary>
/// Two bindings per action: MainKey, the zero default, and AltKey.
/// </summary>
public enum KeybindKey
{
	MainKey,
	AltKey
}
