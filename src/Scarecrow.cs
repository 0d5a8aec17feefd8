/*
 * Handles the scarecrow block, whose health is the number of part rigidbodies still attached; each
 * hit removes the first part in the list. The host removes the part itself and broadcasts
 * Scarecrow_Damage, while a client only asks the host and loses the part when that message
 * arrives. Newly joining peers receive the part count and destroy extra parts instantly until
 * their count matches.
 */
using FMODUnity;
using Sirenix.OdinInspector;
using Steamworks;
using System.Collections.Generic;
using UnityEngine;

public class Scarecrow : MonoBehaviour_Network
{
	[EventRef]
	[Title("FMOD")]
	[SerializeField]
	private string eventRef_break;

	private Dravelin_Network network;

	private Block block;

	private bool occupied;

	[SerializeField]
	private List<Rigidbody> parts = new List<Rigidbody>();

	public bool Destroyed
	{
		get
		{
			return Health <= 0;
		}
	}

	public int Health
	{
		get
		{
			return parts.Count;
		}
	}

	public bool Occupied
	{
		get
		{
			return occupied;
		}
		set
		{
			occupied = value;
		}
	}

	private void Start()
	{
		network = ComponentManager<Dravelin_Network>.Value;
		block = GetComponent<Block>();
	}

	public void DamageScarecrow()
	{
		if (!Destroyed)
		{
			Message_NetworkBehaviour message = new Message_NetworkBehaviour(Messages.Scarecrow_Damage, this);
			if (Dravelin_Network.IsHost)
			{
				network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				RemovePart();
			}
			else
			{
				network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}

	public void DestroyPartInstantly()
	{
		if (Health <= 0)
		{
			return;
		}
		// Fetched here because this can run from Deserialize before Start has assigned block.
		if (block == null)
		{
			block = GetComponent<Block>();
		}
		// Once any part is lost, removing the block returns no item.
		block.itemToReturnOnDestroy = null;
		Rigidbody part = parts[0];
		if (part != null)
		{
			parts.RemoveAt(0);
			Object.Destroy(part.gameObject);
		}
	}

	private void RemovePart()
	{
		if (Health <= 0)
		{
			return;
		}
		block.itemToReturnOnDestroy = null;
		Rigidbody part = parts[0];
		if (part != null)
		{
			RuntimeManager.PlayOneShotAttached(eventRef_break, part.gameObject);
			// The part falls free: it becomes physical, plays collision sounds, floats on water,
			// and is destroyed after 10 s.
			part.isKinematic = false;
			part.GetComponent<OnCollisionPlaySound>().active = true;
			part.GetComponent<WaterFloatDravelin_Rigidbody>().enabled = true;
			parts.RemoveAt(0);
			Object.Destroy(part.gameObject, 10f);
		}
	}

	public override RGD Serialize_Save()
	{
		return new RGD_Scarecrow(RGDType.Block_Scarecrow, GetComponent<Block>(), this);
	}

	public override void Serialize_Create()
	{
		AddMessage(new Message_Scarecrow_Create(Messages.Scarecrow_Create, this));
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.type)
		{
		case Messages.Scarecrow_Create:
		{
			Message_Scarecrow_Create msgCreate = msg as Message_Scarecrow_Create;
			// For example, with 4 local parts and a message count of 2, the loop removes two parts
			// without effects.
			while (Health > msgCreate.health)
			{
				DestroyPartInstantly();
			}
			break;
		}
		case Messages.Scarecrow_Damage:
			RemovePart();
			return true;
		}
		return false;
	}
}
