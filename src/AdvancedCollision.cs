/*
 * Tests whether a block's own box colliders overlap other geometry on the block-creator overlap
 * layer and sorts the result into none, overlap, or overlap at the same spot. Without a collision
 * mask, the single reported hit of each collider decides. With a mask, every hit is weighed
 * against both blocks' masks. Blocks less than 0.05 units apart count as being at the same
 * position.
 */
using UnityEngine;

public class AdvancedCollision : MonoBehaviour
{
    /// <summary>
    /// Filled once in Awake with every BoxCollider on this object; IsOverlapping skips null
    /// entries.
    /// </summary>
    [HideInInspector] public BoxCollider[] colliders;

    void Awake()
    {
        colliders = GetComponents<BoxCollider>();
    }

    public OverlappType IsOverlapping(BoxCollider[] advCollisions, BlockCollisionMask mask, Block parentBlock)
    {
        if (mask == null)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i] == null)
                    continue;

                Collider hit = null;
                if (Helper.IsColliding(colliders[i], LayerMasks.MASK_BlockCreatorOverlap, advCollisions, out hit, 1f, QueryTriggerInteraction.UseGlobal))
                {
                    if (hit == null) return OverlappType.Overlapp;
                    Block block = hit.GetComponentInParent<Block>();
                    if (block == null)
                        return OverlappType.Overlapp;
                    if (block == parentBlock)
                        continue;
                    // Counts as an overlap only when the other block has no mask, or its mask
                    // neither ignores everything nor ignores this block's item; otherwise the next
                    // collider is tried.
                    if (block.blockCollisionMask == null || !block.blockCollisionMask.ignoreAll && !block.blockCollisionMask.IgnoresBlock(parentBlock.buildableItem))
                    {
                        bool samePos = Vector3.Distance(block.transform.localPosition, parentBlock.transform.localPosition) < 0.05f;
                        if (samePos)
                            return OverlappType.Overlapp_Same;
                        return OverlappType.Overlapp;
                    }
                }
            }
            return OverlappType.None;
        }
        else
        {
            if (mask.ignoreAll)
                return OverlappType.None;

            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i] == null)
                    continue;

                var overlappColliders = Helper.GetCollisions(colliders[i], LayerMasks.MASK_BlockCreatorOverlap, advCollisions, 1f);

                for (int j = 0; j < overlappColliders.Length; j++)
                {
                    var hit = overlappColliders[j];
                    if (hit == null)
                        continue;
                    Block block = hit.GetComponentInParent<Block>();
                    if (block == null)
                        return OverlappType.Overlapp;
                    // Self-hits are skipped only when the mask asks for it; otherwise this block,
                    // at distance 0 from itself, returns Overlapp_Same below.
                    if (block == parentBlock && mask.ignoreSelf)
                        continue;

                    // This is checked before either mask, so a block at the same spot, for example
                    // 0.04 units away, is reported even if its mask would ignore this one.
                    if (HasSamePosition(block, parentBlock))
                        return OverlappType.Overlapp_Same;

                    if (block.blockCollisionMask != null && (block.blockCollisionMask.ignoreAll || block.blockCollisionMask.IgnoresBlock(parentBlock.buildableItem)))
                        continue;

                    if (!mask.IgnoresBlock(block.buildableItem))
                        return OverlappType.Overlapp;
                }
            }
        }
        return OverlappType.None;
    }

    private bool HasSamePosition(Block block, Block otherBlock)
    {
        return Vector3.Distance(block.transform.localPosition, otherBlock.transform.localPosition) < 0.05f;
    }
}
