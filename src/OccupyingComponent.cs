using System.Linq;
using UnityEngine;

/// <summary>
/// The space a block takes: its overlap boxes (AdvancedCollision children) and its renderers,
/// which show a ghost material while the block is being placed.
/// </summary>
public class OccupyingComponent : MonoBehaviour
{
    public Renderer[] renderers;

    private AdvancedCollision[] advancedCollisions;
    private Material[][] defaultMaterials;

    private void Awake()
    {
        if (renderers == null || renderers.Length == 0)
            renderers = GetComponentsInChildren<Renderer>(true);
        defaultMaterials = renderers.Select(r => r.sharedMaterials).ToArray();
        advancedCollisions = GetComponentsInChildren<AdvancedCollision>(true);
    }

    /// <summary>
    /// The block's own overlap boxes are left out of every check.
    /// </summary>
    public OverlappType IsCollidingWithOtherBlocks(BlockCollisionMask mask, Block parentBlock)
    {
        BoxCollider[] ownColliders = advancedCollisions.SelectMany(a => a.colliders).ToArray();
        foreach (AdvancedCollision advancedCollision in advancedCollisions)
        {
            OverlappType overlap = advancedCollision.IsOverlapping(ownColliders, mask, parentBlock);
            if (overlap != OverlappType.None)
                return overlap;
        }
        return OverlappType.None;
    }

    public void SetNewMaterial(Material material)
    {
        for (int i = 0; i < renderers.Length; i++)
            renderers[i].sharedMaterials = Enumerable.Repeat(material, Mathf.Max(1, defaultMaterials[i].Length)).ToArray();
    }

    public void RestoreToDefaultMaterial()
    {
        for (int i = 0; i < renderers.Length; i++)
            renderers[i].sharedMaterials = defaultMaterials[i];
    }
}
