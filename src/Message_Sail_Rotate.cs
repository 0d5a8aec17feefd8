/*
 * Carries a sail rotation value: a mouse delta when sent to the host, and an absolute local yaw
 * when sent from it.
 */
using System;

[Serializable]
public class Message_Sail_Rotate : Message_NetworkBehaviour
{
	public float rotationDegree;

	public Message_Sail_Rotate(Messages type, MonoBehaviour_Network behaviour, float rotationDegree)
		: base(type, behaviour)
	{
		this.rotationDegree = rotationDegree;
	}
}
