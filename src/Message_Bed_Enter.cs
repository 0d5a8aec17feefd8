using System;

/// <summary>
/// Names a bed by its object index, so every peer finds the same bed.
/// </summary>
[Serializable]
public class Message_Bed_Enter : Message_NetworkBehaviour
{
    public uint bedObjectIndex;

    public Message_Bed_Enter(Messages type, MonoBehaviour_Network behaviour, uint bedObjectIndex) : base(type, behaviour)
    {
        this.bedObjectIndex = bedObjectIndex;
    }
}
