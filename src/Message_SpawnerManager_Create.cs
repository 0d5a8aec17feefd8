/*
 * Captures every live floating item across all of a manager's spawners into one flat array, built
 * when the message is constructed. On receipt, ObjectSpawnerManager.Deserialize rebuilds each item
 * through the spawner whose UniqueIndex matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Message_SpawnerManager_Create : Message_NetworkBehaviour
{
	public RGD_FloatingItem[] floatingItems;

	public Message_SpawnerManager_Create(Messages type, ObjectSpawnerManager manager)
		: base(type, manager)
	{
		List<RGD_FloatingItem> items = new List<RGD_FloatingItem>();
		foreach (ObjectSpawner spawner in manager.spawners)
		{
			foreach (PickupItem_Networked spawnedObject in spawner.spawnedObjects)
			{
				// Entries whose objects have been destroyed compare equal to null and are left out
				// of the snapshot.
				if (spawnedObject != null)
				{
					items.Add(new RGD_FloatingItem(spawnedObject));
				}
			}
		}
		floatingItems = items.ToArray();
	}
}
