/// <summary>
/// Lists the ways an object can be spawned: pool, prefab, GameObject or NetworkBehaviour.
/// </summary>
public enum ObjectSpawnType
{
	Pool,
	Prefab,
	GameObject,
	NetworkBehaviour
}
