using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Owns the plank, item and landmark spawners, registers itself as the shared ObjectSpawnerManager
/// and relays spawner state between host and clients.
/// </summary>
public class ObjectSpawnerManager : MonoBehaviour_Network
{
	[HideInInspector]
	public Transform floatingObjectParent;

	public ObjectSpawner plankSpawner;

	public ObjectSpawner itemSpawner;

	public ObjectSpawner landmarkSpawner;

	[HideInInspector]
	public List<ObjectSpawner> spawners = new List<ObjectSpawner>();

	private Dravelin_Network network;

	private Raft raft;

	private void Awake()
	{
		ComponentManager<ObjectSpawnerManager>.Value = this;
		// Throws if no object carries the FloatingObjectParent tag, so the scene must provide one
		// before Awake runs.
		floatingObjectParent = GameObject.FindWithTag("FloatingObjectParent").transform;
		spawners = GetComponentsInChildren<ObjectSpawner>().ToList();
		Dravelin_Network.OnWorldReceivedLate += OnWorldRecievedLate;
	}

	private void Start()
	{
		raft = ComponentManager<Raft>.Value;
		network = ComponentManager<Dravelin_Network>.Value;
		// Only a host starting a new game registers for network updates; clients and loaded games
		// skip it.
		if (Dravelin_Network.IsHost && GameManager.IsInNewGame)
		{
			NetworkUpdateManager.SetIndexForBehaviour(this);
			NetworkUpdateManager.AddBehaviour(this);
		}
		WorldManager.OnWorldOriginShiftEvent += OnWorldShift;
	}

	private void OnWorldRecievedLate()
	{
		if (Dravelin_Network.IsHost && GameManager.GameMode == GameMode.Creative)
		{
			// Creative mode has no drifting debris, so the host empties every spawner locally once
			// the world has arrived.
			ClearAllSpawners(clearUsingNetwork: false);
		}
	}

	private void OnDestroy()
	{
		WorldManager.OnWorldOriginShiftEvent -= OnWorldShift;
		Dravelin_Network.OnWorldReceivedLate -= OnWorldRecievedLate;
	}

	private void Update()
	{
		// Spawners only run while the raft drifts freely: moving, not anchored, and outside
		// Creative mode.
		bool flag = raft.Moving && !raft.IsAnchored && GameManager.GameMode != GameMode.Creative;
		for (int i = 0; i < spawners.Count; i++)
		{
			// Destroyed spawners are dropped from the list; the index steps back so the element
			// shifted into slot i is not skipped.
			if (spawners[i] == null)
			{
				spawners.RemoveAt(i);
				i--;
			}
			else
			{
				spawners[i].enabled = flag;
			}
		}
	}

	public void ClearAllSpawners(bool clearUsingNetwork)
	{
		foreach (ObjectSpawner spawner in spawners)
		{
			spawner.ClearItems(clearUsingNetwork);
		}
	}

	/// <summary>
	/// Fills the sea ahead before play by spawning twice, each time after shifting the parent back
	/// by half the spawn distance. With a distance of 100 the batches land at -50 and -100 relative
	/// to the start.
	/// </summary>
	public void PrewarmStart()
	{
		float num = plankSpawner.spawnDistanceFromRaft;
		floatingObjectParent.position -= Vector3.forward * (num / 2f);
		plankSpawner.SpawnNewItems();
		itemSpawner.SpawnNewItems();
		// The parent ends a full spawn distance back from where it began and is not restored here.
		floatingObjectParent.position -= Vector3.forward * (num / 2f);
		plankSpawner.SpawnNewItems();
		itemSpawner.SpawnNewItems();
	}

	/// <summary>
	/// Only objects still under the floating parent are shifted; anything reparented elsewhere is
	/// assumed to move with its new parent.
	/// </summary>
	private void OnWorldShift(Vector3 shift)
	{
		foreach (ObjectSpawner spawner in spawners)
		{
			foreach (PickupItem_Networked spawnedObject in spawner.spawnedObjects)
			{
				if (spawnedObject.transform.parent == floatingObjectParent)
				{
					spawnedObject.transform.position -= shift;
				}
			}
		}
	}

	public override RGD Serialize_Save()
	{
		return new RGD_NetworkBehaviour(RGDType.NetworkBehaviour_ObjectSpawnerManager, this);
	}

	public override void Serialize_Create()
	{
		AddMessage(new Message_SpawnerManager_Create(Messages.ObjectSpawner_Create, this));
	}

	/// <summary>
	/// Malformed entries, unknown spawner indices or unknown spawnable indices are skipped
	/// silently. The method always returns false.
	/// </summary>
	public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
	{
		switch (msg.type)
		{
		case Messages.ObjectSpawner_Create:
		{
			Message_SpawnerManager_Create message_SpawnerManager_Create = msg as Message_SpawnerManager_Create;
			if (message_SpawnerManager_Create == null || message_SpawnerManager_Create.floatingItems == null)
			{
				break;
			}
			RGD_FloatingItem[] floatingItems = message_SpawnerManager_Create.floatingItems;
			for (int i = 0; i < floatingItems.Length; i++)
			{
				RGD_FloatingItem rGD_FloatingItem = floatingItems[i];
				if (rGD_FloatingItem == null)
				{
					continue;
				}
				ObjectSpawner spawner = spawners.Find((ObjectSpawner s) => s != null && s.UniqueIndex == rGD_FloatingItem.spawnerIndex);
				if (spawner == null)
				{
					continue;
				}
				SpawnableFloatingObject spawnableFromIndex = spawner.GetSpawnableFromIndex(rGD_FloatingItem.uniqueSpawnableIndex);
				if (spawnableFromIndex == null)
				{
					continue;
				}
				// Replays each object with its original network, behaviour and pool indices so
				// host and client refer to the same instances.
				spawner.SpawnItem(rGD_FloatingItem.Position.Value, rGD_FloatingItem.Rotation.Value, spawnableFromIndex, rGD_FloatingItem.floatingObjectIndex, rGD_FloatingItem.behaviourIndex, rGD_FloatingItem.poolDuplicateIndex);
			}
			break;
		}
		case Messages.ObjectSpawner_SpawnItem:
		{
			Message_ObjectSpawner_SpawnItem message_ObjectSpawner_SpawnItem = msg as Message_ObjectSpawner_SpawnItem;
			if (message_ObjectSpawner_SpawnItem == null)
			{
				break;
			}
			ObjectSpawner spawner2 = spawners.Find((ObjectSpawner s) => s != null && s.UniqueIndex == message_ObjectSpawner_SpawnItem.uniqueSpawnerIndex);
			if (spawner2 == null)
			{
				break;
			}
			SpawnableFloatingObject spawnableFromIndex2 = spawner2.GetSpawnableFromIndex(message_ObjectSpawner_SpawnItem.uniqueSpawnableIndex);
			if (spawnableFromIndex2 == null)
			{
				break;
			}
			spawner2.SpawnItem(message_ObjectSpawner_SpawnItem.SpawnPosition, message_ObjectSpawner_SpawnItem.SpawnRotation, spawnableFromIndex2, message_ObjectSpawner_SpawnItem.spawnedObjectIndex, message_ObjectSpawner_SpawnItem.spawnedBehaviourIndex, message_ObjectSpawner_SpawnItem.poolDuplicateIndex);
			break;
		}
		}
		return false;
	}
}
