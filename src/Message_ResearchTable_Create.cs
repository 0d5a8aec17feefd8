/*
 * Carries the table's occupant together with its slot contents and its research world state, so a
 * peer that receives it can rebuild the table as it is now.
 */
using Steamworks;
using System;

[Serializable]
public class Message_ResearchTable_Create : Message_NetworkBehaviour_SteamID
{
	public RGD_Slot rgdSlot;

	public RGD_ResearchTableWorld rgdResearchTableWorld;

	public Message_ResearchTable_Create(Messages type, MonoBehaviour_Network behaviour, CSteamID activePlayer, ResearchTable table)
		: base(type, behaviour, activePlayer)
	{
		rgdSlot = new RGD_Slot(table.Slot);
		rgdResearchTableWorld = new RGD_ResearchTableWorld(table.InventoryReference);
	}
}
