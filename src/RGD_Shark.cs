/*
 * Captures a shark for saving: position and facing, whether it was parented, identity indexes,
 * state, health, the block it bites, and how many yield entries it holds. RestoreShark applies
 * these to a shark. It re-parents the shark under globalBuoyancyParent when it was parented,
 * refreshes the _SharkHP material value, and replays only the dead, sinking and raft-attack
 * states. -1 defaults mark health, target and yield count as absent.
 */
using Steamworks;
using System;
using Sirenix.OdinInspector;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

[System.Serializable]
public class RGD_Shark : RGD
{
	public SerializableVector3 Position;
	public SerializableVector3 ForwardDirection;

	public uint objectIndex;
	public uint behaviourIndex;
	public uint entityObjectIndex;
	public int targetBlockIndex;
	public bool bitingRaft;
	public SharkState state;
	public int health;
	public bool parentedToRaft;
	public int yieldCount;

	public RGD_Shark(RGDType type, Shark shark) : base(type, RGDSortingOrder.Entities)
	{
		objectIndex = shark.ObjectIndex;
		behaviourIndex = shark.BehaviourIndex;
		entityObjectIndex = shark.entityComponent.ObjectIndex;

		// When parented, the position is local to whatever parent the shark had; on restore it is
		// read as local to globalBuoyancyParent.
		parentedToRaft = shark.transform.parent != null;

		if (parentedToRaft)
			Position = new SerializableVector3(shark.transform.localPosition);
		else
			Position = new SerializableVector3(shark.transform.position);

		// Only the forward vector is kept, so LookRotation on restore rebuilds the facing with
		// world up and drops any roll.
		ForwardDirection = new SerializableVector3(shark.transform.forward);

		bitingRaft = shark.bitingRaft;
		state = shark.state;
		health = (int)shark.entityComponent.stat_health.Value;
		targetBlockIndex = shark.targetBlock == null ? -1 : (int)shark.targetBlock.ObjectIndex;
		yieldCount = shark.yield.Count;
	}

	public RGD_Shark(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "Position":
					Position = (SerializableVector3)entry.Value;
					break;
				case "ForwardDirection":
					ForwardDirection = (SerializableVector3)entry.Value;
					break;
				case "ParentedToRaft":
					parentedToRaft = (bool)entry.Value;
					break;
				case "ObjectIndex":
					objectIndex = (uint)entry.Value;
					break;
				case "BehaviourIndex":
					behaviourIndex = (uint)entry.Value;
					break;
				case "EntityObjectIndex":
					entityObjectIndex = (uint)entry.Value;
					break;
				case "TargetBlockIndex":
					targetBlockIndex = (int)entry.Value;
					break;
				case "BitingRaft":
					bitingRaft = (bool)entry.Value;
					break;
				case "State":
					state = (SharkState)entry.Value;
					break;
				case "Health":
					health = (int)entry.Value;
					break;
				case "YieldCount":
					yieldCount = (int)entry.Value;
					break;
			}
		}
	}
	
	public void RestoreShark(Shark shark)
	{
		if (parentedToRaft)
		{
			shark.transform.SetParent(shark.globalBuoyancyParent);
			shark.transform.localPosition = Position.Value;
		}
		else
			shark.transform.position = Position.Value;

		shark.transform.rotation = Quaternion.LookRotation(ForwardDirection.Value);

		if (health != -1)
			shark.entityComponent.stat_health.Value = health;

		// Runs after health is restored, so the material shows the loaded health, or the current
		// health when the saved value was -1.
		shark.sharkMaterial.SetFloat("_SharkHP", shark.entityComponent.stat_health.NormalValue);

		// Other states are not replayed, leaving the shark in whatever state it already has.
		if (state == SharkState.DeadSink || state == SharkState.Dead || state == SharkState.AttackRaft)
			shark.ChangeState(state);

		// The target block is re-linked only for a shark that was biting; a saved target without
		// bitingRaft is dropped.
		if (bitingRaft && targetBlockIndex >= 0)
			shark.targetBlock = BlockCreator.GetBlockByObjectIndex((uint)targetBlockIndex);

		// Removes yield entries until the count is no more than the saved one; for example, 3
		// current and 1 saved gives two RemoveYield calls. The count is never raised, and the loop
		// ends only if each RemoveYield call shrinks the list.
		if (yieldCount != -1)
		{
			while (shark.yield.Count > yieldCount)
				shark.RemoveYield();
		}
    }

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("Position", Position);
		info.AddValue("ForwardDirection", ForwardDirection);
		info.AddValue("ParentedToRaft", parentedToRaft);
		info.AddValue("ObjectIndex", objectIndex);
		info.AddValue("BehaviourIndex", behaviourIndex);
		info.AddValue("EntityObjectIndex", entityObjectIndex);
		info.AddValue("TargetBlockIndex", targetBlockIndex);
		info.AddValue("BitingRaft", bitingRaft);
		info.AddValue("State", state);
		info.AddValue("Health", health);
		info.AddValue("YieldCount", yieldCount);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		Position = new SerializableVector3();
		ForwardDirection = new SerializableVector3();
		parentedToRaft = false;
		objectIndex = 0;
		behaviourIndex = 0;
		entityObjectIndex = 0;
		targetBlockIndex = -1;
		bitingRaft = false;
		state = SharkState.PassiveSurface;
		health = -1;
		yieldCount = -1;
	}
}
