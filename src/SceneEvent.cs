/// <summary>
/// LeaveGame is 0, so it is the default SceneEvent.
/// </summary>
public enum SceneEvent
{
	LeaveGame,
	JoinGame
}
