/*
 * Names the player who researched or learned an item and the item's index, which the receiver
 * resolves through ItemManager.GetItemByIndex.
 */
using Steamworks;
using System;

[Serializable]
public class Message_ResearchTable_ResearchOrLearn : Message_NetworkBehaviour_SteamID
{
	public int itemIndex;

	public Message_ResearchTable_ResearchOrLearn(Messages type, MonoBehaviour_Network behaviour, CSteamID researcherID, int itemIndex)
		: base(type, behaviour, researcherID)
	{
		this.itemIndex = itemIndex;
	}
}
