/*
 * Describes one buildable face of a block and answers whether a hit surface accepts a build. A
 * surface normal is matched against the quad's own six local axes to get a SurfaceType. That type
 * is then compared with the acceptableBuildSides list, where an All entry matches any side.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;

[Serializable]
public class BlockSurface
{
    public SurfaceType surfaceType;
    public DPS dpsType;
}

public class BlockQuad : MonoBehaviour
{
    public BlockQuadType quadType;
    /// <summary>
    /// Order matters, because GetSurfaceFromNormal returns the first matching entry.
    /// </summary>
    public BlockSurface[] acceptableBuildSides;

    [TitleAttribute("Snap block axis to quad up axis)")]
    public bool snapToQuadRotation;

    private BoxCollider quadCollider;
    private Block parentBlock;

    /// <summary>
    /// Looked up lazily and cached on first access.
    /// </summary>
    public BoxCollider QuadCollider
    {
        get
        {
            if (quadCollider == null)
                quadCollider = transform.GetComponent<BoxCollider>();

            return quadCollider;
        }
    }

    public Block ParentBlock { get => parentBlock; }

    private void OnEnable()
    {
        // ParentBlock is null until the first OnEnable runs.
        this.parentBlock = GetComponentInParent<Block>();
    }

    public bool CanBuildOnSurface(Vector3 surfaceNormal)
    {
        SurfaceType surface = ConvertNormalToSurfaceType(surfaceNormal);

        for (int i = 0; i < this.acceptableBuildSides.Length; i++)
        {
            // An All entry accepts the face even when the normal maps to None.
            if (this.acceptableBuildSides[i].surfaceType == SurfaceType.All)
                return true;

            if (this.acceptableBuildSides[i].surfaceType == surface)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Matches the DPS type across all entries, whatever their surface.
    /// </summary>
    public bool AcceptsDpsType(DPS type)
    {
        for (int i = 0; i < this.acceptableBuildSides.Length; i++)
        {
            if (this.acceptableBuildSides[i].dpsType == type)
                return true;
        }

        return false;
    }

    public BlockSurface GetSurfaceFromNormal(Vector3 surfaceNormal)
    {
        SurfaceType surface = ConvertNormalToSurfaceType(surfaceNormal);

        for (int i = 0; i < this.acceptableBuildSides.Length; i++)
        {
            if (this.acceptableBuildSides[i].surfaceType == SurfaceType.All || this.acceptableBuildSides[i].surfaceType == surface)
                return this.acceptableBuildSides[i];
        }

        return null;
    }

    private SurfaceType ConvertNormalToSurfaceType(Vector3 normal)
    {
        // Unity's Vector3 equality is approximate, so a normal within a tiny tolerance of an axis
        // still matches; any tilted normal falls through to None.
        if (normal == base.transform.forward)
            return SurfaceType.Front;

        if (normal == -base.transform.forward)
            return SurfaceType.Back;

        if (normal == base.transform.right)
            return SurfaceType.Right;

        if (normal == -base.transform.right)
            return SurfaceType.Left;

        if (normal == base.transform.up)
            return SurfaceType.Top;

        if (normal == -base.transform.up)
            return SurfaceType.Bottom;

        return SurfaceType.None;
    }
}
