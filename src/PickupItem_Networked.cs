/*
 * Network identity for a pickup, holding spawn data for its spawner and how its removal is
 * tracked.
 */
using UnityEngine;

public class PickupItem_Networked : MonoBehaviour_ID
{
    [HideInInspector]
    public ObjectSpawner spawner;
    [HideInInspector]
    public uint uniqueSpawnableIndex;
    [HideInInspector]
    public int poolDuplicateIndex;

    public ObjectSpawnType spawnType = ObjectSpawnType.Prefab;
    public bool stopTrackingOnPickup;
    [HeaderAttribute("Use RPC to stop tracking")]
    public bool stopTrackUseRPC = true;
    [HideInInspector]
    public int rotateDir;
    public MonoBehaviour_Network networkBehaviour;
    private PickupItem pickupItem;

    public PickupItem PickupItem
    {
        get
        {
            // The PickupItem on the same object is looked up once and cached; a null result is
            // looked up again on the next call.
            if (pickupItem != null)
                return pickupItem;

            pickupItem = this.GetComponent<PickupItem>();
            return pickupItem;
        }
    }

    void OnEnable()
    {
        // Drawn again on every enable, so a pooled object gets a fresh value each time it is
        // reused.
        rotateDir = Helper.RandomOneMinus();
    }
}
