/*
 * Checks whether enough of a block's required box colliders overlap other blocks. OnValidate keeps
 * requiredHitCount in range in the editor, and IsStable counts overlaps through
 * Helper.IsColliding.
 */
using UnityEngine;

public class StableComponent : MonoBehaviour
{
    public bool requireAll;
    public Collider[] requiredColliders;
    public int requiredHitCount = 1;

    void OnValidate()
    {
        if (this.requiredColliders == null || this.requiredColliders.Length == 0)
        {
            this.requiredHitCount = 0;
            return;
        }

        if (this.requireAll) this.requiredHitCount = this.requiredColliders.Length;

        // The count is clamped between 1 and the number of colliders; for example, 3 colliders
        // with 5 required becomes 3.
        if (this.requiredHitCount > this.requiredColliders.Length) this.requiredHitCount = this.requiredColliders.Length;
        if (this.requiredHitCount < 1) this.requiredHitCount = 1;
    }

    public bool IsStable()
    {
        // A count of 0, which OnValidate sets when no colliders are listed, counts as stable
        // without any overlap test.
        if (this.requiredHitCount == 0)
            return true;

        int hitCount = this.GetOverlapCount();

        if (this.requireAll)
            return hitCount == this.requiredColliders.Length;
        else
            return hitCount >= requiredHitCount;
    }

    int GetOverlapCount()
    {
        int hit = 0;

        for (int i = 0; i < this.requiredColliders.Length; i++)
        {
            if (Helper.IsColliding(this.requiredColliders[i] as BoxCollider, LayerMasks.MASK_Block, 0.99f))
                hit++;
        }

        return hit;
    }
}
