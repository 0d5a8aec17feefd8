/*
 * Network message naming a spawned object to remove, by the spawner's UniqueIndex and the object's
 * index; both fields default to zero.
 */
using System;

[Serializable]
public class Message_ObjectSpawner_RemoveItem : Message_NetworkBehaviour
{
    public uint uniqueSpawnerIndex = 0;
    public uint spawnedObjectIndex = 0;

    public Message_ObjectSpawner_RemoveItem(Messages type, MonoBehaviour_Network behaviour, uint uniqueSpawnerIndex, uint spawnedObjectIndex) : base(type, behaviour)
    {
        this.uniqueSpawnerIndex = uniqueSpawnerIndex;
        this.spawnedObjectIndex = spawnedObjectIndex;
    }
}
