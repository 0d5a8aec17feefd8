using UnityEngine;

/// <summary>
/// The build quad found under the cursor and the ray hit on it; valid is false until one is found.
/// </summary>
public struct BlockQuadHitInfo
{
    public bool valid;
    public BlockQuad quad;
    public RaycastHit hit;
}
