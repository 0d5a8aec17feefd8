/*
 * Manages a dropped item's lifetime and placement: enabling starts a timed despawn, landing on a
 * block parents it under the locked pivot, water contact turns its collider into a trigger on the
 * Item layer, and world origin shifts move it only while it has no parent.
 */
using System.Collections;
using UnityEngine;

public class DropItem : MonoBehaviour
{
    [SerializeField] private Collider collider;
    [SerializeField] private float despawnTime = 20f;

    private void Awake()
    {
        this.GetComponent<WaterFloatDravelin_Rigidbody>().OnHitWater += OnHitWater;
        WorldManager.OnWorldOriginShiftEvent += OnWorldShift;
    }

    private void OnEnable()
    {
        // Restarting clears any countdown left from an earlier activation, so a re-enabled item
        // gets the full despawnTime and its solid DropItem-layer state again.
        this.StopAllCoroutines();
        this.StartCoroutine(Despawn());
        this.collider.isTrigger = false;
        this.gameObject.layer = LayerMask.NameToLayer("DropItem");
    }

    private void OnDestroy()
    {
        WorldManager.OnWorldOriginShiftEvent -= OnWorldShift;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (this.transform.parent == null && Helper.ObjectIsOnLayer(collision.gameObject, LayerMasks.MASK_Block))
        {
            this.transform.SetParent(SingletonGeneric<GameManager>.Singleton.lockedPivot);
        }
    }

    private void OnWorldShift(Vector3 shift)
    {
        // Parented items move with their parent instead.
        if (this.gameObject.activeInHierarchy && this.transform.parent == null)
        {
            this.transform.position -= shift;
        }
    }

    private void OnHitWater()
    {
        this.collider.isTrigger = true;
        gameObject.layer = LayerMask.NameToLayer("Item");
    }

    private IEnumerator Despawn()
    {
        yield return new WaitForSeconds(despawnTime);
        PickupObjectManager.trackedPickupItems.Remove(this.GetComponent<PickupItem_Networked>());
        this.gameObject.SetActive(false);
    }
}
