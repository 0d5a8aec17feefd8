/*
 * Captures a seagull's state for saving: position, identity indexes, health, brooding timer, AI
 * state, five animator flags, and the object indexes of the scarecrow, cropplot and nest it
 * targets. The first constructor reads a live Seagull, and GetObjectData writes everything under
 * fixed names that the stream constructor matches. RestoreSeagull writes the values back and
 * re-links a target block only for the Peck and Ruva states. SetDefaults supplies -1 sentinels, so
 * missing health, timer or targets leave the bird as it is.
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
public class RGD_Seagull : RGD
{
	public SerializableVector3 Position;

	public uint objectIndex;
	public uint behaviourIndex;
	public uint entityObjectIndex;
	/// <summary>
	/// Target indexes are ints so that -1 can mean no target; each holds a block ObjectIndex cast
	/// from uint.
	/// </summary>
	public int targetScarecrowObjectIndex;
	public int targetCropplotObjectIndex;
	public int targetNestObjectIndex;
	public int health;
	public float broodTimer;
	public SeagullState state;

	public bool anim_sit;
	public bool anim_flyingAltitude;
	public bool anim_nest;
	public bool anim_cropplot;
	public bool anim_scarecrow;

	public RGD_Seagull(RGDType type, Seagull seagull) : base(type, RGDSortingOrder.Entities)
	{
		objectIndex = seagull.ObjectIndex;
		behaviourIndex = seagull.BehaviourIndex;
		entityObjectIndex = seagull.entityComponent.ObjectIndex;

		Position = new SerializableVector3(seagull.transform.position);
		// Health is truncated to an int here, so 37.8 is saved as 37.
		health = (int)seagull.entityComponent.stat_health.Value;

		state = seagull.currentState;
		broodTimer = seagull.broodTimer;

		// Animator parameter names differ from the serialization keys ("Peck_Cropplot" is saved as
		// "Anim_Cropplot"); both sets of strings must stay in step with the animator controller
		// and with existing saves.
		anim_sit = seagull.anim.GetBool("Sit");
		anim_flyingAltitude = seagull.anim.GetBool("FlyingAltitude");
		anim_nest = seagull.anim.GetBool("Nest");
		anim_cropplot = seagull.anim.GetBool("Peck_Cropplot");
		anim_scarecrow = seagull.anim.GetBool("Peck_Scarecrow");

		targetCropplotObjectIndex = seagull.targetCropplot == null ? -1 : (int)seagull.targetCropplot.ObjectIndex;
		targetScarecrowObjectIndex = seagull.targetScarecrow == null ? -1 : (int)seagull.targetScarecrow.GetComponent<Block>().ObjectIndex;
		targetNestObjectIndex = seagull.currentNest == null ? -1 : (int)seagull.currentNest.GetComponent<Block>().ObjectIndex;
	}

	public RGD_Seagull(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "Position":
					Position = (SerializableVector3)entry.Value;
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
				case "ScarecrowObjectIndex":
					targetScarecrowObjectIndex = (int)entry.Value;
					break;
				case "CropplotObjectIndex":
					targetCropplotObjectIndex = (int)entry.Value;
					break;
				case "NestObjectIndex":
					targetNestObjectIndex = (int)entry.Value;
					break;
				case "Health":
					health = (int)entry.Value;
					break;
				case "BroodTimer":
					broodTimer = (float)entry.Value;
					break;
				case "State":
					state = (SeagullState)entry.Value;
					break;
				case "Anim_Sit":
					anim_sit = (bool)entry.Value;
					break;
				case "Anim_FlyingAltitude":
					anim_flyingAltitude = (bool)entry.Value;
					break;
				case "Anim_Nest":
					anim_nest = (bool)entry.Value;
					break;
				case "Anim_Cropplot":
					anim_cropplot = (bool)entry.Value;
					break;
				case "Anim_Scarecrow":
					anim_scarecrow = (bool)entry.Value;
					break;
			}
		}
	}

	public void RestoreSeagull(Seagull seagull)
	{
		seagull.transform.position = Position.Value;

		// -1 is the default when the stream had no health entry, so the current health stays.
		if (health != -1)
			seagull.entityComponent.stat_health.Value = health;

		// Exact float comparison against the -1 default written by SetDefaults.
		if (broodTimer != -1)
			seagull.broodTimer = broodTimer;

		seagull.anim.SetBool("Sit", anim_sit);
		seagull.anim.SetBool("FlyingAltitude", anim_flyingAltitude);
		seagull.anim.SetBool("Nest", anim_nest);
		seagull.anim.SetBool("Peck_Cropplot", anim_cropplot);
		seagull.anim.SetBool("Peck_Scarecrow", anim_scarecrow);

		// Targets are tried in a fixed order: scarecrow, then cropplot, then nest. Only the first
		// non-negative index is used, even if its block is missing. Scarecrow and cropplot targets
		// switch to Peck and a nest switches to Ruva, so the saved state is not reapplied
		// directly: a Ruva record holding scarecrow index 4 comes back in Peck when block 4
		// exists.
		if (state == SeagullState.Peck || state == SeagullState.Ruva)
		{
			if (targetScarecrowObjectIndex >= 0)
			{
				Block block = BlockCreator.GetBlockByObjectIndex((uint)targetScarecrowObjectIndex);

				if (block != null)
				{
					seagull.targetScarecrow = block.GetComponent<Scarecrow>();

					// Scarecrow and nest targets land at GetBirdlandingPos of the target's
					// transform, while a cropplot uses its own transform directly.
					seagull.targetPoint = seagull.GetBirdlandingPos(seagull.targetScarecrow.transform);
					seagull.SwitchState(SeagullState.Peck);
				}
			}
			else if (targetCropplotObjectIndex >= 0)
			{
				Block block = BlockCreator.GetBlockByObjectIndex((uint)targetCropplotObjectIndex);

				if (block != null)
				{
					seagull.targetCropplot = block.GetComponent<Cropplot>();

					seagull.targetPoint = seagull.targetCropplot.transform;
					seagull.SwitchState(SeagullState.Peck);
				}
			}
			else if (targetNestObjectIndex >= 0)
			{
				Block block = BlockCreator.GetBlockByObjectIndex((uint)targetNestObjectIndex);

				if (block != null)
				{
					seagull.currentNest = block.GetComponent<BirdsNest>();

					seagull.targetPoint = seagull.GetBirdlandingPos(seagull.currentNest.transform);
					seagull.SwitchState(SeagullState.Ruva);
				}
			}
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		// Key names here must match the switch cases in the stream constructor; an unmatched key
		// is ignored on load.
		info.AddValue("Position", Position);
		info.AddValue("ObjectIndex", objectIndex);
		info.AddValue("BehaviourIndex", behaviourIndex);
		info.AddValue("EntityObjectIndex", entityObjectIndex);
		info.AddValue("ScarecrowObjectIndex", targetScarecrowObjectIndex);
		info.AddValue("CropplotObjectIndex", targetCropplotObjectIndex);
		info.AddValue("NestObjectIndex", targetNestObjectIndex);
		info.AddValue("Health", health);
		info.AddValue("BroodTimer", broodTimer);
		info.AddValue("State", state);
		info.AddValue("Anim_Sit", anim_sit);
		info.AddValue("Anim_FlyingAltitude", anim_flyingAltitude);
		info.AddValue("Anim_Nest", anim_nest);
		info.AddValue("Anim_Cropplot", anim_cropplot);
		info.AddValue("Anim_Scarecrow", anim_scarecrow);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		Position = new SerializableVector3();
		objectIndex = 0;
		behaviourIndex = 0;
		entityObjectIndex = 0;
		targetScarecrowObjectIndex = -1;
		targetCropplotObjectIndex = -1;
		targetNestObjectIndex = -1;
		health = -1;
		broodTimer = -1;
		// Hover is the state used when the stream carries no State entry; RestoreSeagull then
		// re-links no target.
		state = SeagullState.Hover;
		anim_sit = false;
		anim_flyingAltitude = false;
		anim_nest = false;
		anim_cropplot = false;
		anim_scarecrow = false;
	}
}
