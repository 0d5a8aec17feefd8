/*
 * Spawns floating pickups ahead of the raft on the host and sends each spawn to the other players.
 * Update runs only on the host while the raft moves. It counts up to the spawn interval from the
 * settings for the current player count, calls SpawnNewItems, and removes items that drift out of
 * range. SpawnNewItems and SpawnItemNetwork pick a weighted spawnable entry, choose its rotation,
 * indices and pool duplicate, create it through SpawnItem, and send the same values in a
 * Message_ObjectSpawner_SpawnItem. SpawnItem places and registers the object; its non-host branch
 * applies whatever indices it is given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Steamworks;

public class ObjectSpawner : MonoBehaviour
{
    public delegate void OnSpawnedObject(GameObject obj);

    /// <summary>
    /// Invoked from SpawnItem with each spawned object, after the object is placed, activated and
    /// tracked.
    /// </summary>
    public OnSpawnedObject spawnCallStack;
    public Action<GameObject> OnRemoveSpawn;
    /// <summary>
    /// Carried in every spawn message to name this spawner.
    /// </summary>
    public uint UniqueIndex;

    [Title("Spawn settings")]
    public ObjectSpawnerAsset spawnSettingsAsset;
    /// <summary>
    /// Active settings, chosen from spawnSettingsAsset by player count.
    /// </summary>
    ObjectSpawnerAssetSettings currentSettings = null;

    [Tooltip("How many objects can the spawner have in total. (-1 means infinite)")]
    public int maxSpawnedObjects = -1;
    [Space(20)]
    public bool spawnStart = false;
    /// <summary>
    /// Distance ahead of the spawner, along the raft direction, where spawn positions are centred.
    /// </summary>
    public float spawnDistanceFromRaft = 15;
    /// <summary>
    /// Items whose horizontal distance from the spawner reaches this value are removed by
    /// RemoveItemsOutsideRange.
    /// </summary>
    public float removeDistanceFromRaft = 15;
    [Title("Check collision when spawning objects")]
    public bool checkCollisionOnSpawn = false;
    [FoldoutGroup("Spawn position")]
    public SpawnPosition[] spawnPositions;
    [Title("Should spawner mess with objectindex at spawn/depsawn")]
    public bool setIndexOnSpawn = true;
    [Title("Should spawner automatically remove items outside range")]
    public bool removeItemsAutomatically = true;

    [Title("What floating items to spawn")]
    public List<SpawnableFloatingObject> spawnableObjects;

    [ReadOnly]
    [Title("Currently spawned items")]
    public List<PickupItem_Networked> spawnedObjects = new List<PickupItem_Networked>();

    ObjectSpawnerManager objectSpawnerManager;
    Dravelin_Network network;
    PoolManager poolManager;

    /// <summary>
    /// Seconds since the last timed spawn. It is reset to zero rather than reduced, so any
    /// overshoot is lost.
    /// </summary>
    private float spawnTimer;

    private void Start()
    {
        objectSpawnerManager = ComponentManager<ObjectSpawnerManager>.Value;
        poolManager = ComponentManager<PoolManager>.Value;
        network = ComponentManager<Dravelin_Network>.Value;

        // Starts with the settings for one player; Update replaces them once network.PlayerCount
        // falls outside their range.
        currentSettings = spawnSettingsAsset.GetSettings(1);

        // Only the host spawns. With spawnStart, a first batch appears without waiting for the
        // timer.
        if (Dravelin_Network.IsHost && spawnStart)
        {
            SpawnNewItems();
        }
    }

    private void Update()
    {
        // A zero raft direction (normalizing a zero vector gives zero) stops spawning, the timer
        // and out-of-range removal.
        if (Raft.direction.normalized == Vector3.zero) return;
        if (!Dravelin_Network.IsHost) return;

        if (!currentSettings.PlayerCountWithinRange(network.PlayerCount))
        {
            currentSettings = spawnSettingsAsset.GetSettings(network.PlayerCount);
        }

        // -1 lifts the limit; otherwise the timer runs only while fewer than maxSpawnedObjects
        // pickups are tracked.
        bool canSpawnAnotherObject = maxSpawnedObjects == -1 || (spawnedObjects.Count < maxSpawnedObjects);
        // A spawnInterval of zero or less turns timed spawning off.
        if (canSpawnAnotherObject && currentSettings.spawnInterval > 0f)
        {
            spawnTimer += Time.deltaTime;

            // Example: with a 2 s interval and 0.5 s frames, the fourth frame brings the timer to
            // 2 and spawns a batch.
            if (spawnTimer >= currentSettings.spawnInterval)
            {
                spawnTimer = 0;
                SpawnNewItems();
            }
        }

        if (removeItemsAutomatically)
        {
            RemoveItemsOutsideRange();
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (spawnPositions != null && spawnPositions.Length > 0)
        {
            // Draws each spawn area as a wire box. The sizes are doubled because the random
            // offsets span from minus to plus horizontalSize and verticalSize.
            Vector3 raftMiddle = transform.position + Raft.direction.normalized * spawnDistanceFromRaft;
            Vector3 sideDirection = Vector3.Cross(Raft.direction, Vector3.up);

            for (int i = 0; i < spawnPositions.Length; i++)
            {
                var spawnPos = spawnPositions[i];
                if (spawnPos != null)
                {
                    Vector3 boxCenter = raftMiddle + sideDirection * spawnPos.horizontalOffset;
                    Gizmos.color = Color.green;
                    Gizmos.DrawWireCube(boxCenter, new Vector3(spawnPos.horizontalSize, 1, spawnPos.verticalSize) * 2);
                }
            }
        }
    }

    private void OnValidate()
    {
        if (spawnableObjects == null) return;
        PoolManager poolManager = null;

        for (int i = 0; i < spawnableObjects.Count; i++)
        {
            var spawn = spawnableObjects[i];

            // Editor upkeep: pool entries get the duplicate count for their pool name, and all
            // other entries get -1, which yields duplicate index 0 at spawn.
            if(spawn.typeToSpawn == ObjectSpawnType.Pool && !string.IsNullOrEmpty(spawn.poolName))
            {
                if (poolManager == null)
                {
                    poolManager = FindObjectOfType<PoolManager>();
                }

                if (poolManager != null)
                {
                    spawn.poolDuplicateCount = poolManager.GetDuplicatePoolCount(spawn.poolName);
                }
                else
                {
                    spawn.poolDuplicateCount = -1;
                }
            }
            else
            {
                spawn.poolDuplicateCount = -1;
            }
        }
    }

    public SpawnableFloatingObject GetSpawnableFromIndex(uint uniqueSpawnableIndex)
    {
        return spawnableObjects.Find(s => s.uniqueIndex == uniqueSpawnableIndex);
    }

    public void SpawnNewItems()
    {
        if (objectSpawnerManager == null)
        {
            objectSpawnerManager = ComponentManager<ObjectSpawnerManager>.Value;
        }
        if (network == null)
        {
            network = ComponentManager<Dravelin_Network>.Value;
        }
        if (poolManager == null)
        {
            poolManager = ComponentManager<PoolManager>.Value;
        }

        // The managers above are resolved even on clients, where the method then stops.
        if (!Dravelin_Network.IsHost) return;

        Vector3 raftDirection = Raft.direction.normalized;
        Vector3 middlePosition = transform.position + raftDirection * spawnDistanceFromRaft;

        // The batch size is rolled once, and collision-blocked items still use up a slot of it.
        int randomSpawnAmount = currentSettings.spawnAmount.GetRandomValue();
        for (int i = 0; i < randomSpawnAmount; i++)
        {
            // Stops at the spawner's total limit, however many items were rolled.
            if (maxSpawnedObjects != -1 && spawnedObjects.Count >= maxSpawnedObjects) break;

            SpawnableFloatingObject spawnableObj = GetObjectToSpawn();
            if (spawnableObj == null)
            {
                // Nothing is picked only when spawnableObjects is empty or every chance is zero.
                if (!spawnableObjects.Exists(s => s.spawnChance > 0f)) break;
                // Retries the same slot; the check above ends the batch instead of looping
                // forever.
                i--; continue;
            }

            Vector3 sideDirection = Vector3.Cross(Raft.direction, Vector3.up);

            Vector3 randomRotation = new Vector3(
                UnityEngine.Random.Range(spawnableObj.minRotation.x, spawnableObj.maxRotation.x),
                UnityEngine.Random.Range(spawnableObj.minRotation.y, spawnableObj.maxRotation.y),
                UnityEngine.Random.Range(spawnableObj.minRotation.z, spawnableObj.maxRotation.z)
                );

            Vector3 spawnPos = Vector3.zero;
            spawnPos = middlePosition;
            // Depth is absolute: y is set to minus metersUnderSurface, not offset from the
            // spawner's height.
            spawnPos.y = -spawnableObj.metersUnderSurface;

            SpawnPosition spawnablePosition = GetRandomSpawnPosition();
            if (spawnablePosition != null)
            {
                // Example: horizontalOffset 5 and horizontalSize 3 put the item 2 to 8 units to
                // the side. A verticalSize of 4 moves it up to 4 units ahead of or behind the
                // centre along the raft direction.
                spawnPos += sideDirection.normalized * spawnablePosition.horizontalOffset + sideDirection.normalized * spawnablePosition.RandomHorizontalSize;
                spawnPos += raftDirection * spawnablePosition.RandomVerticalSize;
            }

            if (checkCollisionOnSpawn)
            {
                // A blocked spot skips this item without a retry, so the batch ends up smaller.
                if (Physics.CheckBox(spawnPos, spawnableObj.collisionExtens / 2, Quaternion.identity, LayerMasks.MASK_TransparentFX, QueryTriggerInteraction.Collide)) continue;
            }

            // With setIndexOnSpawn, a fresh object index is drawn, plus a behaviour index only for
            // entries with hasNetworkBehaviour; otherwise both start at 0.
            uint spawnUniqueObjIndex = setIndexOnSpawn ? SaveAndLoad.GetUniqueObjectIndex() : 0;
            uint spawnUniqueBehaviourIndex = spawnableObj.hasNetworkBehaviour && setIndexOnSpawn ? NetworkUpdateManager.GetUniqueBehaviourIndex() : 0;
            // A poolDuplicateCount of 0, 1 or -1 always uses duplicate 0; a count of 3 gives a
            // random 0, 1 or 2.
            int poolDuplicateIndex = spawnableObj.poolDuplicateCount > 1 ? UnityEngine.Random.Range(0, spawnableObj.poolDuplicateCount) : 0;

            //Spawn the object locally
            PickupItem_Networked spawnedPickup = SpawnItem(spawnPos, randomRotation, spawnableObj, spawnUniqueObjIndex, spawnUniqueBehaviourIndex, poolDuplicateIndex);

            //Spawn the object remotely on all client
            // With no PickupItem_Networked (or nothing spawned) the zero indices are sent as they are.
            if(!setIndexOnSpawn && spawnedPickup != null)
            {
                // Without setIndexOnSpawn, SpawnItem left the object's own indices in place, so
                // those are the ones sent.
                spawnUniqueObjIndex = spawnedPickup.ObjectIndex;

                if(spawnableObj.hasNetworkBehaviour)
                {
                    spawnUniqueBehaviourIndex = spawnedPickup.networkBehaviour.BehaviourIndex;
                }
            }

            // Sent reliably to the other players only. It carries the spawner's UniqueIndex, the
            // entry's uniqueIndex (the key GetSpawnableFromIndex looks up), and the exact position
            // and rotation used locally.
            network.RPC(new Message_ObjectSpawner_SpawnItem(Messages.ObjectSpawner_SpawnItem, objectSpawnerManager, spawnPos, randomRotation, this.UniqueIndex, spawnUniqueObjIndex, spawnUniqueBehaviourIndex, spawnableObj.uniqueIndex, poolDuplicateIndex), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    /// <summary>
    /// Host-side single spawn at a given position. A negative uniqueSpawnableIndex means a weighted
    /// random entry; otherwise the entry with that index is used. Unlike SpawnNewItems, it ignores
    /// maxSpawnedObjects and uses the position as given, with no depth or spawn-area offset.
    /// </summary>
    public void SpawnItemNetwork(Vector3 spawnPosition, int uniqueSpawnableIndex = -1)
    {
        if (objectSpawnerManager == null)
        {
            objectSpawnerManager = ComponentManager<ObjectSpawnerManager>.Value;
        }
        if (network == null)
        {
            network = ComponentManager<Dravelin_Network>.Value;
        }
        if (poolManager == null)
        {
            poolManager = ComponentManager<PoolManager>.Value;
        }

        if (!Dravelin_Network.IsHost) return;

        SpawnableFloatingObject spawnableObj = uniqueSpawnableIndex < 0 ? GetObjectToSpawn() : GetSpawnableFromIndex((uint)uniqueSpawnableIndex);
        if (spawnableObj == null)
        {
            // An unknown index, an empty list or all-zero chances log this error and spawn
            // nothing.
            Debug.LogError("NULL, Can't find a spawnable object with index of " + uniqueSpawnableIndex, gameObject);
            return;
        }

        Vector3 randomRotation = new Vector3(
            UnityEngine.Random.Range(spawnableObj.minRotation.x, spawnableObj.maxRotation.x),
            UnityEngine.Random.Range(spawnableObj.minRotation.y, spawnableObj.maxRotation.y),
            UnityEngine.Random.Range(spawnableObj.minRotation.z, spawnableObj.maxRotation.z)
        );

        uint spawnUniqueObjIndex = setIndexOnSpawn ? SaveAndLoad.GetUniqueObjectIndex() : 0;
        uint spawnUniqueBehaviourIndex = spawnableObj.hasNetworkBehaviour && setIndexOnSpawn ? NetworkUpdateManager.GetUniqueBehaviourIndex() : 0;
        int poolDuplicateIndex = spawnableObj.poolDuplicateCount > 1 ? UnityEngine.Random.Range(0, spawnableObj.poolDuplicateCount) : 0;

        //Spawn the object locally
        PickupItem_Networked spawnedPickup = SpawnItem(spawnPosition, randomRotation, spawnableObj, spawnUniqueObjIndex, spawnUniqueBehaviourIndex, poolDuplicateIndex);

        //Spawn the object remotely on all client
        if (!setIndexOnSpawn && spawnedPickup != null)
        {
            spawnUniqueObjIndex = spawnedPickup.ObjectIndex;

            if (spawnableObj.hasNetworkBehaviour)
            {
                spawnUniqueBehaviourIndex = spawnedPickup.networkBehaviour.BehaviourIndex;
            }
        }

        network.RPC(new Message_ObjectSpawner_SpawnItem(Messages.ObjectSpawner_SpawnItem, objectSpawnerManager, spawnPosition, randomRotation, this.UniqueIndex, spawnUniqueObjIndex, spawnUniqueBehaviourIndex, spawnableObj.uniqueIndex, poolDuplicateIndex), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
    }

    /// <summary>
    /// Creates one object, from a pool or by instantiating the prefab, and registers it. On the
    /// host with setIndexOnSpawn off, the object keeps its own indices. Clients always take the
    /// indices passed in, and only then is the network behaviour registered with
    /// NetworkUpdateManager. Returns the PickupItem_Networked, which is null for objects without
    /// one even though the object still spawns.
    /// </summary>
    public PickupItem_Networked SpawnItem(Vector3 position, Vector3 eulerRotation, SpawnableFloatingObject spawnableObject, uint spawnObjectIndex, uint spawnBehaviourIndex, int poolDuplicateIndex)
    {
        GameObject spawnObj = null;

        if (spawnableObject.typeToSpawn == ObjectSpawnType.Pool)
        {
            spawnObj = poolManager.GetObject(spawnableObject.poolName, false, poolDuplicateIndex);
        }
        else
        {
            spawnObj = Instantiate(spawnableObject.prefab, position, Quaternion.identity);
        }

        if (spawnObj != null)
        {
            var pickupScript = spawnObj.GetComponent<PickupItem_Networked>();
            if (pickupScript != null)
            {
                pickupScript.spawnType = spawnableObject.typeToSpawn;
                pickupScript.spawner = this;
                pickupScript.uniqueSpawnableIndex = spawnableObject.uniqueIndex;
                pickupScript.poolDuplicateIndex = poolDuplicateIndex;

                if (!Dravelin_Network.IsHost || setIndexOnSpawn)
                {
                    pickupScript.ObjectIndex = spawnObjectIndex;
                }
            }

            if (!Dravelin_Network.IsHost || setIndexOnSpawn)
            {
                if (pickupScript != null && pickupScript.networkBehaviour != null)
                {
                    pickupScript.networkBehaviour.ObjectIndex = spawnObjectIndex;
                    pickupScript.networkBehaviour.BehaviourIndex = spawnBehaviourIndex;
                    NetworkUpdateManager.AddBehaviour(pickupScript.networkBehaviour);
                }
            }

            // The object is parented first and then given its world position and rotation, so it
            // ends up where requested whatever the parent's transform. It is activated only after
            // it is placed.
            spawnObj.transform.parent = objectSpawnerManager.floatingObjectParent;
            spawnObj.transform.position = position;
            spawnObj.transform.eulerAngles = eulerRotation;
            spawnObj.SetActive(true);

            // Only pickups are tracked, so plain objects count toward neither maxSpawnedObjects
            // nor range removal.
            if (pickupScript != null)
            {
                spawnedObjects.Add(pickupScript);
                PickupObjectManager.StartTrackingPickup(pickupScript);
            }

            // Subscribers such as LandmarkSpawner see the object already active and tracked.
            if (spawnCallStack != null)
            {
                spawnCallStack(spawnObj);
            }

            //Sends the OnSpawn message as soon as object is spawned.
            if (spawnableObject.recieveOnSpawnMessage)
            {
                spawnObj.SendMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
            }

            return pickupScript;
        }


        return null;
    }

    /// <summary>
    /// Call this before the spawner is deactivated.
    /// </summary>
    public void ClearItems(bool clearUsingNetwork)
    {
        // Each pass takes spawnedObjects[0], so the loop ends when the list is empty or after 1000
        // passes, whichever comes first.
        int maxIter = 1000;
        while (spawnedObjects.Count > 0)
        {
            PickupItem_Networked item = spawnedObjects[0];
            if(clearUsingNetwork)
            {
                PickupObjectManager.RemovePickupItemNetwork(item);
            }
            else
            {
                //Remote clients will remove it on their side themselves.
                PickupObjectManager.RemovePickupItem(item);
            }
           

            maxIter--;
            if(maxIter <= 0)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Get a random spawn from the spawnPositions[] variable
    /// </summary>
    SpawnPosition GetRandomSpawnPosition()
    {
        if (spawnPositions == null || spawnPositions.Length == 0) return null;

        // Uniform pick. A null entry gives null, and the item then spawns at the centre point with
        // no area offset.
        var spawnPos = spawnPositions[UnityEngine.Random.Range(0, spawnPositions.Length)];
        if(spawnPos != null)
        {
            return spawnPos;
        }

        return null;
    }

    void RemoveItemsOutsideRange()
    {
        if (!Dravelin_Network.IsHost) return;

        for (int i = 0; i < spawnedObjects.Count; i++)
        {
            PickupItem_Networked item = spawnedObjects[i];
            // Distance is measured on the XZ plane from the spawner, so depth and height do not
            // count.
            Vector3 itemPos = item.transform.position; itemPos.y = 0;
            Vector3 spawnerPos = transform.position; spawnerPos.y = 0;
            float distance = Vector3.Distance(itemPos, spawnerPos);

            if (distance >= removeDistanceFromRaft)
            {
                PickupObjectManager.RemovePickupItemNetwork(item);
                // Stepping back keeps the next item from being skipped if the removed one leaves
                // the list.
                i--;
            }
        }
    }

    //Chances are in percent (x%)
    public SpawnableFloatingObject GetObjectToSpawn()
    {
        // Weighted pick over cumulative chances. With chances of 50, 30 and 20 the total is 100; a
        // roll of 65 passes 50 but not 80, so the second entry wins.
        float maxChance = 0;
        foreach (SpawnableFloatingObject obj in spawnableObjects)
        {
            maxChance += obj.spawnChance;
        }

        // The float Random.Range can return maxChance itself; the last entry with a chance then
        // takes it.
        float randomChance = UnityEngine.Random.Range(0.0f, maxChance); //Random spawn chance between 0{%} and maxChance{%}
        float chanceAdd = 0; //Used to add x% to each object in-case of missing the spawn chance.

        foreach (SpawnableFloatingObject obj in spawnableObjects)
        {
            chanceAdd += obj.spawnChance;

            // An entry with zero chance is never picked.
            if (obj.spawnChance > 0f && randomChance <= chanceAdd)
            {
                return obj;
            }
        }


        // Reached with an empty list (a roll of 0 and no entries) or when every chance is zero.
        return null;
    }
}
