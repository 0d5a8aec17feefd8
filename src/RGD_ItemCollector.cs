using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Save record for an automatic item collector block and the spawned objects it held.
/// </summary>
[Serializable]
public class RGD_ItemCollector : RGD_Block
{
	public List<RGD_FloatingItem> collectedItems = new List<RGD_FloatingItem>();

	public RGD_ItemCollector(RGDType type, Block block, ItemCollector collector) : base(type, block)
	{
		// Held objects have left their spawner's list, so they are kept here instead.
		foreach (PickupItem_Networked item in collector.collectedItems)
		{
			if (item != null && item.spawner != null)
				collectedItems.Add(new RGD_FloatingItem(item));
		}
	}

	public RGD_ItemCollector(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "CollectedItems":
					collectedItems = (List<RGD_FloatingItem>)entry.Value;
					break;
			}
		}
	}

	/// <summary>
	/// Spawns each held object again with its saved indexes and puts it back in the collector.
	/// </summary>
	public void RestoreItemCollector(ItemCollector collector)
	{
		ObjectSpawnerManager manager = ComponentManager<ObjectSpawnerManager>.Value;

		if (collector == null || manager == null || collectedItems == null)
			return;

		foreach (RGD_FloatingItem rgdItem in collectedItems)
		{
			ObjectSpawner spawner = manager.spawners.Find(s => s != null && s.UniqueIndex == rgdItem.spawnerIndex);
			SpawnableFloatingObject spawnable = spawner == null ? null : spawner.GetSpawnableFromIndex(rgdItem.uniqueSpawnableIndex);

			if (spawnable == null)
				continue;

			PickupItem_Networked item = spawner.SpawnItem(rgdItem.Position.Value, rgdItem.Rotation.Value, spawnable, rgdItem.floatingObjectIndex, rgdItem.behaviourIndex, rgdItem.poolDuplicateIndex);
			collector.CollectItem(item, false);
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("CollectedItems", collectedItems);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		collectedItems = null;
	}
}
