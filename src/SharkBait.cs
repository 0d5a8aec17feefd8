/*
 * Handles a shark bait block once it reaches the water. It adds itself to the shark's bait list,
 * detaches from its parent, drops its Rigidbody and floats at the surface. It follows world origin
 * shifts and destroys itself once it measures 500 units or more from the raft. OnDestroy takes it
 * off the list and unsubscribes from the shift event.
 */
using UnityEngine;
using System.Collections;

public class SharkBait : Block
{
    /// <summary>
    /// Shared by all baits and looked up lazily from the Raft component.
    /// </summary>
    private static Transform raftTransform;
    public bool isAttacked = false;
    
    private bool initialized;
    private const float checkTimerMin = 0.05f;

    private void OnDestroy()
    {
        if (initialized == true)
        {
            WorldManager.OnWorldOriginShiftEvent -= OnWorldShift;
        }
        if (Shark.sharkBaitInWorld != null && Shark.sharkBaitInWorld.Contains(this))
        {
            Shark.sharkBaitInWorld.Remove(this);
        }
    }
    public void OnHitWater()
    {
        if (!Shark.sharkBaitInWorld.Contains(this))
        {
            Shark.sharkBaitInWorld.Add(this);
        }
        // Setup runs only once, even if the bait hits water again.
        if (!initialized)
        {
            initialized = true;
            // Keeps only the yaw so the bait floats level.
            transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);
            transform.SetParent(null);
            Destroy(GetComponent<Rigidbody>());
            GetComponent<WaterFloatDravelin2>().setToSurface = true;
            StartCoroutine(CheckForRemove());

            WorldManager.OnWorldOriginShiftEvent += OnWorldShift;
        }
    }
    void OnWorldShift(Vector3 shift)
    {
        // Once unparented, the bait moves against the shift so it keeps the same place relative to
        // the shifted world.
        transform.position -= shift;
    }

    IEnumerator CheckForRemove()
    {
        float distance = 0;
        // Distance is checked every 3 seconds. While the raft is missing or the bait is attacked,
        // the old distance is kept, so the bait is not removed then.
        while (distance < 500)
        {
            
            yield return new WaitForSeconds(3);
            if (raftTransform == null)
            {
                Raft raft = ComponentManager<Raft>.Value;
                if (raft != null)
                {
                    raftTransform = raft.transform;
                }
            }
            if (raftTransform == null || isAttacked) { continue; }
            distance = Vector3.Distance(transform.position, raftTransform.position);

        }
        Destroy(gameObject);
    }

    public override RGD Serialize_Save()
    {
        return new RGD_Sharkbait(RGDType.Block_Sharkbait, this);
    }
}
