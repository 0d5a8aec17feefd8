/*
 * Copies a networked pickup's spawner index, spawnable index, object and behaviour indexes, pool
 * duplicate index, and world position and rotation, each under a fixed key. It derives straight
 * from SerializableBehaviour, unlike the block records, so it carries no RGD type or sorting
 * order.
 */
using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record for an object a spawner put in the sea: which spawner and spawnable it came from,
/// its indexes and pool copy, and where it floated.
/// </summary>
[Serializable]
public class RGD_FloatingItem : SerializableBehaviour
{
	public uint spawnerIndex;
	public uint uniqueSpawnableIndex;
	public uint floatingObjectIndex;
	public uint behaviourIndex;
	public int poolDuplicateIndex;
	public SerializableVector3 Position;
	public SerializableVector3 Rotation;

	public RGD_FloatingItem(PickupItem_Networked item)
	{
		// The item must have a spawner; a null spawner throws NullReferenceException here.
		spawnerIndex = item.spawner.UniqueIndex;
		uniqueSpawnableIndex = item.uniqueSpawnableIndex;
		floatingObjectIndex = item.ObjectIndex;
		// A pickup without a network behaviour records behaviour index 0.
		behaviourIndex = item.networkBehaviour != null ? item.networkBehaviour.BehaviourIndex : 0;
		poolDuplicateIndex = item.poolDuplicateIndex;
		// World-space position and Euler rotation in degrees, unlike the local placement RGD_Block
		// stores.
		Position = new SerializableVector3(item.transform.position);
		Rotation = new SerializableVector3(item.transform.eulerAngles);
	}

	public RGD_FloatingItem(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "SpawnerIndex":
					spawnerIndex = (uint)entry.Value;
					break;
				case "UniqueSpawnableIndex":
					uniqueSpawnableIndex = (uint)entry.Value;
					break;
				case "FloatingObjectIndex":
					floatingObjectIndex = (uint)entry.Value;
					break;
				case "BehaviourIndex":
					behaviourIndex = (uint)entry.Value;
					break;
				case "PoolDuplicateIndex":
					poolDuplicateIndex = (int)entry.Value;
					break;
				case "Position":
					Position = (SerializableVector3)entry.Value;
					break;
				case "Rotation":
					Rotation = (SerializableVector3)entry.Value;
					break;
			}
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("SpawnerIndex", spawnerIndex);
		info.AddValue("UniqueSpawnableIndex", uniqueSpawnableIndex);
		info.AddValue("FloatingObjectIndex", floatingObjectIndex);
		info.AddValue("BehaviourIndex", behaviourIndex);
		info.AddValue("PoolDuplicateIndex", poolDuplicateIndex);
		info.AddValue("Position", Position);
		info.AddValue("Rotation", Rotation);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		// All indexes default to 0 and the vectors to the SerializableVector3 default when keys
		// are absent.
		spawnerIndex = 0;
		uniqueSpawnableIndex = 0;
		floatingObjectIndex = 0;
		behaviourIndex = 0;
		poolDuplicateIndex = 0;
		Position = new SerializableVector3();
		Rotation = new SerializableVector3();
	}
}
