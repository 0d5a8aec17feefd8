/*
 * A snapshot of an arrow when it stops, sent so other machines can place it through HandleHit. The
 * position is world space when the arrow has no parent (index -1); otherwise it is local to the
 * buoyancy pivot's parent (index 0). Arrow overwrites both fields for entity hits.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using System;

[Serializable]
public class Message_Arrow_Hit : Message_NetworkBehaviour
{
    public Message_Arrow_Hit(Messages type, MonoBehaviour_Network behaviour, Arrow arrow, bool hitEntity) : base(type, behaviour)
    {
        arrowObjectIndex = arrow.ObjectIndex;
        rotation = new SerializableVector3(arrow.transform.eulerAngles);
        this.hitEntity = hitEntity;

        // Any parent at all yields index 0, not only the buoyancy pivot's parent.
        if (arrow.transform.parent == null)
        {
            position = new SerializableVector3(arrow.transform.position);
            parentIndex = -1;
        }
        else
        {
            position = new SerializableVector3(SingletonGeneric<GameManager>.Singleton.buoyancyPivot.parent.InverseTransformPoint(arrow.transform.position));
            parentIndex = 0;
        }
    }

    public SerializableVector3 position;
    public SerializableVector3 rotation;
    public uint arrowObjectIndex;
    public int parentIndex;
    public bool hitEntity;
}
