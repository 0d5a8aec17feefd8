/*
 * Network message that carries the index of a selected item alongside the base message type and
 * behaviour.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Steamworks;

[Serializable]
public class Message_SelectItem : Message_NetworkBehaviour
{
	public Message_SelectItem(Messages type, MonoBehaviour_Network behaviour, int itemIndex) : base(type, behaviour)
	{
		this.itemIndex = itemIndex;
	}

	public int itemIndex;
}
