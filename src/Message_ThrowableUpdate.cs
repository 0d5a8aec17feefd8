/*
 * Network messages for a throwable. Message_ThrowableUpdate snapshots the thrown object's world
 * position and its in-hand and in-water state; Message_Throw carries a throw force. Both split
 * vectors into three floats, which GetPosition and Force rebuild.
 */
using UnityEngine;

[System.Serializable]
public class Message_ThrowableUpdate : Message_NetworkBehaviour
{
    public Message_ThrowableUpdate(Messages type, MonoBehaviour_Network behaviour, Throwable throwable) : base(type, behaviour)
    {
        xPos = throwable.throwableObject.position.x;
        yPos = throwable.throwableObject.position.y;
        zPos = throwable.throwableObject.position.z;

        inHand = throwable.InHand;
        inWater = throwable.InWater;
        // Read from the sending machine's left mouse button when the message is built, and true
        // only while the throwable is in water.
        pulling = inWater && MyInput.GetButton("LMB");
    }

    public bool inHand;
    public bool inWater;

    public bool pulling;

    public float xPos;
    public float yPos; 
    public float zPos;

    public Vector3 GetPosition()
    {
        return new Vector3(xPos, yPos, zPos);
    }
}

[System.Serializable]
public class Message_Throw : Message_NetworkBehaviour
{
    public Message_Throw(Messages type, MonoBehaviour_Network behaviour, Vector3 force) : base(type, behaviour)
    {
        Force = force;
    }

    private float xForce;
    private float yForce;
    private float zForce;

    public Vector3 Force
    {
        get
        {
            return new Vector3(xForce, yForce, zForce);
        }

        private set
        {
            xForce = value.x;
            yForce = value.y;
            zForce = value.z;
        }
    }
}
