/*
 * Network message describing one spawned object: which spawner and spawnable entry it came from,
 * its object and behaviour indices, the pool duplicate, and its position and rotation.
 * ObjectSpawner builds it from the same values it used for its own local spawn.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_ObjectSpawner_SpawnItem : Message_NetworkBehaviour
{
    public uint uniqueSpawnerIndex = 0;
    public uint spawnedObjectIndex = 0;
    public uint spawnedBehaviourIndex = 0;
    public uint uniqueSpawnableIndex = 0;
    public int poolDuplicateIndex = 0;

    /// <summary>
    /// Position and Euler rotation are stored as six plain floats. The properties split a Vector3
    /// on write and build a new one on read, so changing a returned vector leaves the message
    /// unchanged.
    /// </summary>
    private float xRot;
    private float yRot;
    private float zRot;
    private float xPos;
    private float yPos;
    private float zPos;

    public Message_ObjectSpawner_SpawnItem(Messages type, MonoBehaviour_Network behaviour, Vector3 spawnPosition, Vector3 spawnEuler, uint uniqueSpawnerIndex, uint spawnedObjectIndex, uint spawnedBehaviourIndex, uint uniqueSpawnableIndex, int poolDuplicateIndex) : base(type, behaviour)
    {
        this.SpawnPosition = spawnPosition;
        this.SpawnRotation = spawnEuler;
        this.uniqueSpawnerIndex = uniqueSpawnerIndex;
        this.uniqueSpawnableIndex = uniqueSpawnableIndex;
        this.spawnedObjectIndex = spawnedObjectIndex;
        this.spawnedBehaviourIndex = spawnedBehaviourIndex;
        this.poolDuplicateIndex = poolDuplicateIndex;
    }

    public Vector3 SpawnRotation
    {
        get
        {
            return new Vector3(
                xRot,
                yRot,
                zRot);
        }
        set
        {
            xRot = value.x;
            yRot = value.y;
            zRot = value.z;
        }
    }

    public Vector3 SpawnPosition
    {
        get
        {
            return new Vector3(
                xPos,
                yPos,
                zPos);
        }
        set
        {
            xPos = value.x;
            yPos = value.y;
            zPos = value.z;
        }
    }
}
