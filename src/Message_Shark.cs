/// <summary>
/// Network messages carrying shark state: one wraps a full RGD_Shark snapshot for creation, the
/// other per-update position, facing, bait and animator state.
/// </summary>
[System.Serializable]
public class Message_Shark_Create : Message_NetworkBehaviour
{
    public RGD_Shark rgdShark;

    public Message_Shark_Create(Messages type, MonoBehaviour_Network behaviour, Shark shark) : base(type, behaviour)
    {
        rgdShark = new RGD_Shark(RGDType.Entity_Shark, shark);
    }
}

[System.Serializable]
public class Message_Shark : Message_NetworkBehaviour
{
    /// <summary>
    /// Components are kept as separate floats and rebuilt into a new Vector3 on each get.
    /// </summary>
    private float posX;
    private float posY;
    private float posZ;
    public UnityEngine.Vector3 Position{ get { return new UnityEngine.Vector3(posX, posY, posZ); } private set { posX = value.x; posY = value.y; posZ = value.z; } }

    private float rotX;
    private float rotY;
    private float rotZ;
    public UnityEngine.Vector3 ForwardDirection{ get { return new UnityEngine.Vector3(rotX, rotY, rotZ); } private set { rotX = value.x; rotY = value.y; rotZ = value.z; } }

    public bool bitingBait;
    public bool anim_BitingRaft;
    public string[] anim_triggers;

    public Message_Shark(Messages type, MonoBehaviour_Network behaviour, Shark shark) : base(type, behaviour)
    {
        bitingBait = shark.targetBlock != null && shark.targetBlock is SharkBait;
        // While biting the raft and not bait, the local position is sent instead of the world
        // position.
        if (!shark.bitingRaft || bitingBait)
        {
            Position = shark.transform.position;
        }
        else
        {
            Position = shark.transform.localPosition;
        }

        ForwardDirection = shark.transform.forward;
        anim_BitingRaft = shark.animator.GetBool("BitingRaft");
        // Queued animator triggers are copied and then cleared, so a trigger queued once goes out
        // in this message only.
        anim_triggers = shark.networkAnimTriggers.ToArray();
        shark.networkAnimTriggers.Clear();
    }
}
