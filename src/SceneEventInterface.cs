/// <summary>
/// Lets a type receive a SceneEvent through a single callback, OnSceneEvent.
/// </summary>
internal interface SceneEventInterface
{
	void OnSceneEvent(SceneEvent sceneEvent);
}
