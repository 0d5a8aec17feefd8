/*
 * Owns the floating-item spawners found among its children and acts as the networked entry point
 * for them. Each frame, Update switches all spawners on or off from the raft's state. When the
 * world origin shifts, it moves the floating items with the world. It turns create and spawn
 * messages back into items by matching the spawner's UniqueIndex. It registers itself as the
 * ComponentManager value in Awake, so other components can read it from their Start. Only a host
 * in a new game adds it to NetworkUpdateManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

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
		// Requires an object tagged FloatingObjectParent in the scene; if there is none, reading
		// .transform on the null result throws.
		floatingObjectParent = GameObject.FindWithTag("FloatingObjectParent").transform;
		// The list is fixed here, so spawners added to the hierarchy later are not included;
		// Update only ever removes entries.
		spawners = GetComponentsInChildren<ObjectSpawner>().ToList();
		// Subscribed in Awake and removed in OnDestroy, so a destroyed manager is not called back.
		Dravelin_Network.OnWorldReceivedLate += OnWorldRecievedLate;
	}

	private void Start()
	{
		raft = ComponentManager<Raft>.Value;
		network = ComponentManager<Dravelin_Network>.Value;
		if (Dravelin_Network.IsHost && GameManager.IsInNewGame)
		{
			NetworkUpdateManager.SetIndexForBehaviour(this);
			NetworkUpdateManager.AddBehaviour(this);
		}
		WorldManager.OnWorldOriginShiftEvent += OnWorldShift;
	}

	private void OnWorldRecievedLate()
	{
		// On a creative-mode host, spawners are emptied locally, without network removal messages,
		// once the world has arrived.
		if (Dravelin_Network.IsHost && GameManager.GameMode == GameMode.Creative)
		{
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
		// Spawners run only while the raft moves unanchored outside creative mode; in every other
		// case all of them are disabled together.
		bool spawnersEnabled = raft.Moving && !raft.IsAnchored && GameManager.GameMode != GameMode.Creative;
		for (int i = 0; i < spawners.Count; i++)
		{
			if (spawners[i] == null)
			{
				spawners.RemoveAt(i);
				// Stepping i back keeps the element that shifted into slot i from being skipped.
				// With [A, null, B], i=1 removes null, goes back to 0, and the next pass checks B
				// at index 1.
				i--;
			}
			else
			{
				spawners[i].enabled = spawnersEnabled;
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

	public void PrewarmStart()
	{
		// Spawns in two rounds so items are spread over the distance. With spawnDistanceFromRaft
		// 100, the parent moves -50 on z and both spawners spawn, then it moves to -100 and they
		// spawn again. The parent stays at the shifted position.
		float spawnDistance = plankSpawner.spawnDistanceFromRaft;
		floatingObjectParent.position -= Vector3.forward * (spawnDistance / 2f);
		plankSpawner.SpawnNewItems();
		itemSpawner.SpawnNewItems();
		floatingObjectParent.position -= Vector3.forward * (spawnDistance / 2f);
		plankSpawner.SpawnNewItems();
		itemSpawner.SpawnNewItems();
	}

	private void OnWorldShift(Vector3 shift)
	{
		foreach (ObjectSpawner spawner in spawners)
		{
			foreach (PickupItem_Networked spawnedObject in spawner.spawnedObjects)
			{
				// Only items still parented to the floating-object parent are moved; items
				// reparented elsewhere are left out.
				if (spawnedObject.transform.parent == floatingObjectParent)
				{
					// Subtracting the origin shift keeps each item in the same place relative to
					// the shifted world.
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
	/// Malformed messages, unknown spawner indices and unknown spawnable indices are skipped
	/// without error. In each case the method returns false.
	/// </summary>
	public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
	{
		switch (msg.type)
		{
		case Messages.ObjectSpawner_Create:
		{
			Message_SpawnerManager_Create createMessage = msg as Message_SpawnerManager_Create;
			if (createMessage == null || createMessage.floatingItems == null)
			{
				break;
			}
			RGD_FloatingItem[] floatingItems = createMessage.floatingItems;
			for (int i = 0; i < floatingItems.Length; i++)
			{
				RGD_FloatingItem floatingItem = floatingItems[i];
				if (floatingItem == null)
				{
					continue;
				}
				// Spawners are matched by UniqueIndex, not by list position, so the receiver's
				// child order does not matter.
				ObjectSpawner spawner = spawners.Find((ObjectSpawner s) => s != null && s.UniqueIndex == floatingItem.spawnerIndex);
				if (spawner == null)
				{
					continue;
				}
				SpawnableFloatingObject spawnable = spawner.GetSpawnableFromIndex(floatingItem.uniqueSpawnableIndex);
				if (spawnable == null)
				{
					continue;
				}
				// The sender's object, behaviour and pool indices are passed through so the
				// rebuilt item carries the same identifiers.
				spawner.SpawnItem(floatingItem.Position.Value, floatingItem.Rotation.Value, spawnable, floatingItem.floatingObjectIndex, floatingItem.behaviourIndex, floatingItem.poolDuplicateIndex);
			}
			break;
		}
		case Messages.ObjectSpawner_SpawnItem:
		{
			Message_ObjectSpawner_SpawnItem spawnMessage = msg as Message_ObjectSpawner_SpawnItem;
			if (spawnMessage == null)
			{
				break;
			}
			ObjectSpawner spawner = spawners.Find((ObjectSpawner s) => s != null && s.UniqueIndex == spawnMessage.uniqueSpawnerIndex);
			if (spawner == null)
			{
				break;
			}
			SpawnableFloatingObject spawnable = spawner.GetSpawnableFromIndex(spawnMessage.uniqueSpawnableIndex);
			if (spawnable == null)
			{
				break;
			}
			// Single spawns follow the same lookup as bulk creation but stop at the first missing
			// piece, since there is only one item.
			spawner.SpawnItem(spawnMessage.SpawnPosition, spawnMessage.SpawnRotation, spawnable, spawnMessage.spawnedObjectIndex, spawnMessage.spawnedBehaviourIndex, spawnMessage.poolDuplicateIndex);
			break;
		}
		}
		return false;
	}
}
