/// <summary>
/// Implemented by objects whose texts must be refreshed when the language changes.
/// </summary>
public interface LocalizeEventInterface
{
	void OnLocalizeEvent();
}
