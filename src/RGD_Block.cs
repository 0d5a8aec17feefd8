/*
 * Captures a block's item index, local position and Euler rotation, damage type, object and
 * network indexes, health and colour, each under its own key. RestoreBlock applies only health and
 * colour; it needs the block to exist already. SetDefaults uses -1 for health and 0 for colour,
 * which RestoreBlock reads as "not saved" and leaves the block's own values.
 */
using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record for a placed block: its item, local placement, indexes, health and paint. Rebuilt
/// with BlockCreator.CreateBlock, then RestoreBlock applies the rest.
/// </summary>
[Serializable]
public class RGD_Block : RGD
{
	public int blockIndex;
	/// <summary>
	/// Local coordinates relative to the block's parent, not world space.
	/// </summary>
	public SerializableVector3 LocalBlockPosition;
	/// <summary>
	/// Euler angles in degrees; rebuilding from them gives the same orientation even if the numbers
	/// read back differently.
	/// </summary>
	public SerializableVector3 LocalBlockRotation;
	public DPS dpsType;
	public uint blockObjectIndex;
	public uint networkedObjectIndex;
	public uint networkedBehaviourIndex;
	public int health;
	public int maxHealth;
	public uint colorIndex;

	/// <summary>
	/// The sorting order comes from the block, so each block type controls when it is restored.
	/// </summary>
	public RGD_Block(RGDType type, Block block) : base(type, block.rgdSortingOrder)
	{
		blockIndex = block.buildableItem.UniqueIndex;
		LocalBlockPosition = new SerializableVector3(block.transform.localPosition);
		LocalBlockRotation = new SerializableVector3(block.transform.localEulerAngles);
		dpsType = block.dpsType;
		// blockObjectIndex is the block's own index, separate from the index of its networked
		// behaviour.
		blockObjectIndex = block.ObjectIndex;

		// Without a networked behaviour both indexes stay 0, and CreateBlock hands out none.
		if (block.networkedBehaviour != null)
		{
			networkedObjectIndex = block.networkedBehaviour.ObjectIndex;
			networkedBehaviourIndex = block.networkedBehaviour.BehaviourIndex;
		}

		health = block.Health;
		maxHealth = block.MaxHealth;
		// Stored as a unique colour index; 0 means unpainted.
		colorIndex = block.GetUniqueColorIndex();
	}

	public RGD_Block(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "BlockIndex":
					blockIndex = (int)entry.Value;
					break;
				case "LocalBlockPosition":
					LocalBlockPosition = (SerializableVector3)entry.Value;
					break;
				case "LocalBlockRotation":
					LocalBlockRotation = (SerializableVector3)entry.Value;
					break;
				case "DPSType":
					dpsType = (DPS)entry.Value;
					break;
				case "BlockObjectIndex":
					blockObjectIndex = (uint)entry.Value;
					break;
				case "NetworkedObjectIndex":
					networkedObjectIndex = (uint)entry.Value;
					break;
				case "NetworkedBehaviourIndex":
					networkedBehaviourIndex = (uint)entry.Value;
					break;
				case "Health":
					health = (int)entry.Value;
					break;
				case "MaxHealth":
					maxHealth = (int)entry.Value;
					break;
				case "ColorIndex":
					colorIndex = (uint)entry.Value;
					break;
			}
		}
	}

	public void RestoreBlock(Block block)
	{
		if (block == null)
			return;

		// -1 means the save holds no health, so the block keeps the values it spawned with.
		if (maxHealth > 0)
			block.MaxHealth = maxHealth;
		// MaxHealth is restored first, so SetHealth runs with the saved maximum already in place.
		// A saved health of 0 is skipped like -1.
		if (health > 0)
			block.SetHealth(health);

		// Colour 0 is unpainted, which a new block already is.
		if (colorIndex != 0)
		{
			// A colour index with no matching colour leaves the block's colour as it is.
			ColorValue color = ColorPicker.GetColorFromUniqueIndex(colorIndex);

			if (color != null)
				block.SetInstanceColor(color);
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("BlockIndex", blockIndex);
		info.AddValue("LocalBlockPosition", LocalBlockPosition);
		info.AddValue("LocalBlockRotation", LocalBlockRotation);
		info.AddValue("DPSType", dpsType);
		info.AddValue("BlockObjectIndex", blockObjectIndex);
		info.AddValue("NetworkedObjectIndex", networkedObjectIndex);
		info.AddValue("NetworkedBehaviourIndex", networkedBehaviourIndex);
		info.AddValue("Health", health);
		info.AddValue("MaxHealth", maxHealth);
		info.AddValue("ColorIndex", colorIndex);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		// -1 marks a file without a block index; the item indexes used elsewhere are not negative.
		blockIndex = -1;
		LocalBlockPosition = new SerializableVector3();
		LocalBlockRotation = new SerializableVector3();
		dpsType = DPS.None;
		blockObjectIndex = 0;
		networkedObjectIndex = 0;
		networkedBehaviourIndex = 0;
		// health and maxHealth default to -1 so that RestoreBlock skips them when absent.
		health = -1;
		maxHealth = -1;
		colorIndex = 0;
	}
}
