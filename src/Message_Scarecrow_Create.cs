/*
 * Sends the scarecrow's remaining part count, so peers can strip their extra parts to match.
 */
using System;

[Serializable]
public class Message_Scarecrow_Create : Message_NetworkBehaviour
{
	public int health;

	public Message_Scarecrow_Create(Messages type, Scarecrow scarecrow)
		: base(type, scarecrow)
	{
		health = scarecrow.Health;
	}
}
