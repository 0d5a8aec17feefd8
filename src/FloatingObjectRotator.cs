/*
 * Each frame, spins every live pickup of the item and plank spawners around its own up axis. The
 * manager is fetched once in Start; ObjectSpawnerManager registers itself in Awake, which runs
 * before any Start in the scene.
 */
using UnityEngine;

public class FloatingObjectRotator : MonoBehaviour
{
	private ObjectSpawnerManager objectSpawnerManager;

	public float rotateSpeed = 50f;

	private void Start()
	{
		objectSpawnerManager = ComponentManager<ObjectSpawnerManager>.Value;
	}

	private void Update()
	{
		RotateSpawnerItems(objectSpawnerManager.itemSpawner);
		RotateSpawnerItems(objectSpawnerManager.plankSpawner);
	}

	private void RotateSpawnerItems(ObjectSpawner spawner)
	{
		for (int i = 0; i < spawner.spawnedObjects.Count; i++)
		{
			PickupItem_Networked pickup = spawner.spawnedObjects[i];
			if (pickup != null)
			{
				// The per-pickup rotateDir sets the direction and scale. With rotateSpeed 50 and
				// rotateDir -1 at 60 fps, each frame turns by about -0.83 degrees.
				pickup.transform.Rotate(Vector3.up, rotateSpeed * pickup.rotateDir * Time.deltaTime);
			}
		}
	}
}
