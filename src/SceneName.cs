/// <summary>
/// Names target scenes: None, Lobby, Game, Exit, or the Current one.
/// </summary>
public enum SceneName
{
	None,
	Lobby,
	Game,
	Exit,
	Current
}
