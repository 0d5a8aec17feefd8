/*
 * Landmark spawner that links the radar target to the shared receiver info. It records each
 * spawned object as the receiver's spawn point, and clears it when that object is removed. When
 * there is no spawned point, it keeps a stored position moving with world origin shifts. On the
 * host, Update drops the target once the raft has left it far enough behind or beside.
 */
using UnityEngine;

[RequireComponent(typeof(ObjectSpawner))]
public class RadarSpawner : LandmarkSpawner
{
	public static bool RadioTowerReached;

	public Interval_Float spawnPointDistance;

	private RecieverInfo recieverInfo;

	private Dravelin_Network network;

	private Raft raft;

	protected override void Start()
	{
		base.Start();
		network = ComponentManager<Dravelin_Network>.Value;
		raft = ComponentManager<Raft>.Value;
		recieverInfo = ComponentManager<Network_Host>.Value.worldManager.recieverInfo;
		// Registers itself on the receiver info so the receiver can reach this spawner.
		recieverInfo.radarSpawner = this;
		spawner.OnRemoveSpawn += OnRemoveSpawn;
		WorldManager.OnWorldOriginShiftEvent += OnWorldShift;
	}

	private void Update()
	{
		if (!Dravelin_Network.IsHost || (!recieverInfo.HasSpawnPoint && !recieverInfo.HasSpawnPosition))
		{
			return;
		}
		// A live spawn point takes precedence over the stored position.
		Vector3 targetPosition = (recieverInfo.HasSpawnPoint ? recieverInfo.spawnPoint.position : recieverInfo.spawnPosition);
		// Far behind, or passed by more than 100 and far to the side. With removeDistanceFromRaft
		// 300 and raft z 1000, a target at z 700 qualifies. A target at z 850 qualifies only if
		// its x differs from the raft's by 300 or more.
		if (targetPosition.z <= raft.transform.position.z - spawner.removeDistanceFromRaft || (raft.transform.position.z > targetPosition.z + 100f && Mathf.Abs(raft.transform.position.x - targetPosition.x) >= spawner.removeDistanceFromRaft))
		{
			if (recieverInfo.HasSpawnPoint)
			{
				// Removes the first spawned object over the network. OnRemoveSpawn then clears
				// spawnPoint and the stored position if that object was the spawn point.
				PickupObjectManager.RemovePickupItemNetwork(spawner.spawnedObjects[0]);
			}
			else
			{
				recieverInfo.spawnPosition = Vector3.zero;
			}
		}
	}

	private void OnDestroy()
	{
		WorldManager.OnWorldOriginShiftEvent -= OnWorldShift;
		// Resets the static flag so the next instance starts with it false.
		RadioTowerReached = false;
	}

	public void OnWorldShift(Vector3 shift)
	{
		// A spawn point is read from its Transform each frame, so only the stored vector needs the
		// shift.
		if (recieverInfo.HasSpawnPosition && !recieverInfo.HasSpawnPoint)
		{
			recieverInfo.spawnPosition -= shift;
		}
	}

	private void OnRemoveSpawn(GameObject obj)
	{
		if (recieverInfo.HasSpawnPoint && recieverInfo.spawnPoint.gameObject == obj)
		{
			recieverInfo.spawnPoint = null;
			recieverInfo.spawnPosition = Vector3.zero;
		}
	}

	protected override void OnSpawn(GameObject obj)
	{
		base.OnSpawn(obj);
		recieverInfo.spawnPoint = obj.transform;
	}
}
