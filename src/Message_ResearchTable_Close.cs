/*
 * Carries the research table's slot contents, which receivers restore with RestoreSlot after
 * closing.
 */
using System;

[Serializable]
public class Message_ResearchTable_Close : Message_NetworkBehaviour
{
	public RGD_Slot rgdSlot;

	public Message_ResearchTable_Close(Messages type, MonoBehaviour_Network behaviour, Slot tableSlot)
		: base(type, behaviour)
	{
		rgdSlot = new RGD_Slot(tableSlot);
	}
}
