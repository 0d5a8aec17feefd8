/*
 * Captures a dropped item's stack as an RGD_ItemInstance, its network object index, and its world
 * position and rotation. They are serialized under the keys Item, ItemObjectIndex, Position and
 * Rotation. Position and rotation are private fields and are read back as Vector3 through the two
 * properties.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Network record for a dropped item lying in the world: the stack, where it lies and its index.
/// </summary>
[Serializable]
public class RGD_PickupItem : SerializableBehaviour
{
	public RGD_ItemInstance rgdInstance;
	public uint itemObjectIndex;
	private SerializableVector3 position;
	private SerializableVector3 rotation;

	public Vector3 Position => position.Value;
	/// <summary>
	/// Holds Euler angles in degrees, so callers convert it, for example with Quaternion.Euler, to
	/// get a rotation.
	/// </summary>
	public Vector3 Rotation => rotation.Value;

	public RGD_PickupItem(PickupItem item)
	{
		// The stack is wrapped in its own serializable record instead of storing the ItemInstance
		// directly.
		rgdInstance = new RGD_ItemInstance(item.itemInstance);
		itemObjectIndex = item.networkID.ObjectIndex;
		position = new SerializableVector3(item.transform.position);
		rotation = new SerializableVector3(item.transform.eulerAngles);
	}

	public RGD_PickupItem(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "Item":
					rgdInstance = (RGD_ItemInstance)entry.Value;
					break;
				case "ItemObjectIndex":
					itemObjectIndex = (uint)entry.Value;
					break;
				case "Position":
					position = (SerializableVector3)entry.Value;
					break;
				case "Rotation":
					rotation = (SerializableVector3)entry.Value;
					break;
			}
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		// The key is Item, not the field name, and the deserializing constructor reads the same
		// key.
		info.AddValue("Item", rgdInstance);
		info.AddValue("ItemObjectIndex", itemObjectIndex);
		info.AddValue("Position", position);
		info.AddValue("Rotation", rotation);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		// A file without an Item key leaves rgdInstance null, so readers must handle a pickup with
		// no stack.
		rgdInstance = null;
		itemObjectIndex = 0;
		position = new SerializableVector3();
		rotation = new SerializableVector3();
	}
}
