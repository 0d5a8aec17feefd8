/*
 * Mirrors the placed foundation blocks with box colliders under the raft's physics body.
 * LateUpdate calls Initialize whenever the placed-block count differs from the last count seen.
 * Initialize destroys the colliders of blocks that are gone, then adds one for each qualifying
 * block not yet in the map.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sits on the raft's physics body and gives it one box collider per foundation, placed as the
/// foundation is on the raft. Kept in step whenever the number of placed blocks changes.
/// </summary>
public class RaftCollisionManager : MonoBehaviour
{
    [SerializeField] private float colliderHeight = 0.5f;

    private readonly Dictionary<Block, BoxCollider> foundationColliders = new Dictionary<Block, BoxCollider>();
    /// <summary>
    /// -1 never equals a list count, so the first LateUpdate always runs Initialize.
    /// </summary>
    private int blockCount = -1;

    private void Awake()
    {
        ComponentManager<RaftCollisionManager>.Value = this;
    }

    private void LateUpdate()
    {
        if (BlockCreator.GetPlacedBlocks().Count != blockCount)
            Initialize();
    }

    public void Initialize()
    {
        List<Block> blocks = BlockCreator.GetPlacedBlocks();
        blockCount = blocks.Count;

        // ToList copies the keys so that entries can be removed inside the loop; the null test
        // also catches blocks that have been destroyed.
        foreach (Block removed in foundationColliders.Keys.Where(b => b == null || !blocks.Contains(b)).ToList())
        {
            Destroy(foundationColliders[removed].gameObject);
            foundationColliders.Remove(removed);
        }

        foreach (Block block in blocks)
        {
            if (block == null || block.buildableItem.UniqueIndex != 2 || foundationColliders.ContainsKey(block))
                continue;

            GameObject colliderObject = new GameObject("RaftCollider");
            colliderObject.layer = gameObject.layer;
            colliderObject.transform.SetParent(transform, false);
            colliderObject.transform.localPosition = block.transform.localPosition;
            colliderObject.transform.localRotation = block.transform.localRotation;

            BoxCollider box = colliderObject.AddComponent<BoxCollider>();
            box.size = new Vector3(BlockCreator.BlockSize, colliderHeight, BlockCreator.BlockSize);
            // Moving the center down by half the height puts the box's top face at the block's
            // position; with the default 0.5 the box spans from 0 down to -0.5.
            box.center = Vector3.down * (colliderHeight / 2f);
            foundationColliders.Add(block, box);
        }
    }
}
