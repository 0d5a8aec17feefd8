/*
 * Carries a sail's state wrapped in RGD_Sail, which receivers apply with RestoreSail.
 */
using System;

[Serializable]
public class Message_Sail_Create : Message_NetworkBehaviour
{
	public RGD_Sail rgdSail;

	public Message_Sail_Create(Messages type, MonoBehaviour_Network behaviour, Sail sail)
		: base(type, behaviour)
	{
		rgdSail = new RGD_Sail(RGDType.None, sail);
	}
}
