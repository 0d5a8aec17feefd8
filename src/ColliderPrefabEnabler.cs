/*
 * Gives blocks inside a sphere trigger a pooled collider prefab and returns it to the pool when
 * they leave. The instance registers itself in ComponentManager on Awake and takes the PoolManager
 * on Start, so attach calls need Start to have run.
 */
using UnityEngine;

//Attatch to a raftblock to be able to enable a collider prefab
public class ColliderPrefabEnabler : MonoBehaviour
{
    [SerializeField]
    private SphereCollider collider;

    private PoolManager poolManager;

    #region MonoBehaviour Functions
    private void Awake()
    {
        // Registers this as the shared instance; a later Awake would replace it.
        ComponentManager<ColliderPrefabEnabler>.Value = this;
    }

    private void Start()
    {
        this.poolManager = ComponentManager<PoolManager>.Value;
    }
    #endregion

    public void HideCollider()
    {
        if (collider != null)
            collider.enabled = false;
    }

    public void ShowCollider()
    {
        if (!collider.enabled)
            collider.enabled = true;
    }

    public void AttachColliderPrefab(Block block)
    {
        // Skipped when the block has no pool name or already holds a prefab, so repeated
        // OnTriggerStay calls attach at most one prefab.
        if (block != null && block.colliderPrefabPoolname != string.Empty && block.colliderPrefab == null)
        {
            GameObject g = this.poolManager.GetObject(block.colliderPrefabPoolname, false, 0);
            if (g != null)
            {
                block.colliderPrefab = g.transform;
                block.colliderPrefab.SetParent(block.transform);
                // Local position and rotation are set to zero and scale to one so the prefab lines
                // up with the block.
                block.colliderPrefab.localEulerAngles = block.colliderPrefab.localPosition = Vector3.zero;
                block.colliderPrefab.localScale = Vector3.one;
                block.colliderPrefab.gameObject.SetActive(true);
                // The block's stableComponent comes from the attached prefab, and detaching clears
                // it again.
                block.stableComponent = block.colliderPrefab.GetComponentInChildren<StableComponent>();
            }
        }
    }

    public void DetachColliderPrefab(Block block)
    {
        if (block != null && block.colliderPrefab != null)
        {
            PoolManager.ReturnObject(block.colliderPrefab.gameObject);
            block.colliderPrefab = null;
            block.stableComponent = null;
        }
    }

    #region Physics Functions
    private void OnTriggerStay(Collider other)
    {
        //Attach collider prefab
        Block block = other.transform.GetComponentInParent<Block>();
        this.AttachColliderPrefab(block);
    }

    private void OnTriggerExit(Collider other)
    {
        //Detach collider prefab
        Block block = other.transform.GetComponentInParent<Block>();
        this.DetachColliderPrefab(block);
    }
    #endregion
}
