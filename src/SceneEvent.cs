/// <summary>
/// Lists scene and session lifecycle events delivered through SceneEventInterface.OnSceneEvent,
/// numbered from zero in order.
/// </summary>
public enum SceneEvent
{
	LeaveGame,
	JoinGame,
	Load,
	OnSceneLeave,
	Leave_Server,
	NewSave,
	WorldLoadDone,
	OnStart,
	DisconnectFromServer,
	Save_Load_Create,
	SceneLoaded,
	SceneOne_Changing,
	LoadingSceneStarted,
	GameSceneLoaded,
	Game_Load,
	OnLoading,
	LOAD
}
