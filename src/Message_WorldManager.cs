/*
 * Network messages for WorldManager: a world origin shift carrying the horizontal offset and the
 * sender's new shift count, and a landmark snapshot built from WorldManager.AllLandmarks for
 * RestoreLandmarks to match by unique index.
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class Message_WorldManager_Shift : Message_NetworkBehaviour
{
    public float offsetX, offsetZ;
    public int newShiftCount;

    public Message_WorldManager_Shift(Messages type, MonoBehaviour_Network behaviour, Vector3 worldOffset, int shiftCount) : base(type, behaviour)
    {
        // Only x and z travel; the float overload of WorldManager.ResetToCenter rebuilds the shift
        // with y set to 0.
        offsetX = worldOffset.x;
        offsetZ = worldOffset.z;
        
        newShiftCount = shiftCount;
    }
}

[Serializable]
public class Message_WorldManager_CreateLandmarks : Message_NetworkBehaviour
{
    public RGD_Landmark[] rgdLandmarks;

    public Message_WorldManager_CreateLandmarks(Messages type, MonoBehaviour_Network behaviour) : base(type, behaviour)
    {
        //build list of landmarks
        rgdLandmarks = new RGD_Landmark[WorldManager.AllLandmarks.Count];

        for (int i = 0; i < rgdLandmarks.Length; i++)
        {
            rgdLandmarks[i] = new RGD_Landmark(WorldManager.AllLandmarks.ElementAt(i));
        }
    }
}
