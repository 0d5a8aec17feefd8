using UnityEngine;

/// <summary>
/// A component with an object index that is the same on every peer and in the save.
/// </summary>
public class MonoBehaviour_ID : MonoBehaviour
{
    private uint objectIndex;

    public uint ObjectIndex
    {
        get => objectIndex;
        set => objectIndex = value;
    }

    /// <summary>
    /// The save record of this object; null means it is not saved.
    /// </summary>
    public virtual RGD Serialize_Save()
    {
        return null;
    }
}
