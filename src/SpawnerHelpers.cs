using Sirenix.OdinInspector;
using System;
using UnityEngine;

[Serializable]
public class SpawnPosition
{
    public float horizontalOffset = 0f;
    public float horizontalSize;
    public float verticalSize;

    /// <summary>
    /// Gives a value from -size to +size, so the area is twice horizontalSize wide; the gizmo draws
    /// it at that width too.
    /// </summary>
    public float RandomHorizontalSize { get { return UnityEngine.Random.Range(-horizontalSize, horizontalSize); } }
    public float RandomVerticalSize { get { return UnityEngine.Random.Range(-verticalSize, verticalSize); } }
}

/// <summary>
/// An object that can be spawned by the ObjectSpawner.cs.
/// </summary>
[Serializable]
public class SpawnableFloatingObject
{
    [Title("________________________________")]
    public uint uniqueIndex = 0; //Must be unique for each object.
    public bool hasNetworkBehaviour = false; //Set this to true if object is a PickupItem_Network instance. This will automatically set the Behaviour index for the network behaviour.
    public bool recieveOnSpawnMessage = false; //Will send a SendMessage to the object called OnSpawn as soon as its spawned.
    [ShowIf("IsPrefab")]
    public GameObject prefab = null;
    public float metersUnderSurface; //The object will automatically be spawned this many meters under the surface.
    [FoldoutGroup("Rotation settings")]
    public Vector3 minRotation = new Vector3(-10, 0, -10);
    [FoldoutGroup("Rotation settings")]
    public Vector3 maxRotation = new Vector3(+10, 360, +10);
    [FoldoutGroup("Collision settings")]
    public Vector3 collisionExtens = new Vector3(10, 10, 10);
    [ReadOnly]
    public int poolDuplicateCount = 0;

    [MinValue(0)]
    [MaxValue(100)]
    public float spawnChance = 100f; //Spawn chance in percentage %. (x%)

    public ObjectSpawnType typeToSpawn = ObjectSpawnType.Prefab; //Should the object be spawned as a GameObject or from a pool?
    [ShowIf("IsPool")]
    public string poolName = "DefaultPool";

    bool IsPrefab() { return typeToSpawn == ObjectSpawnType.Prefab; }
    bool IsPool() { return typeToSpawn == ObjectSpawnType.Pool; }
}
