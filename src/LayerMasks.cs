/*
 * Static masks built once from layer names through LayerMask.GetMask when the class is first used.
 * Each mask is a bit set over layer numbers, so a name that is not a defined layer adds no bit.
 */
using UnityEngine;

/// <summary>
/// The layer masks the game queries with, built from the layer names.
/// </summary>
public static class LayerMasks
{
    public static readonly LayerMask MASK_Block = LayerMask.GetMask("Block");
    public static readonly LayerMask MASK_BlockCreatorOverlap = LayerMask.GetMask("BlockCreatorOverlap");
    public static readonly LayerMask MASK_BuildQuad = LayerMask.GetMask("BuildQuad");
    /// <summary>
    /// Covers the same layers as MASK_GroundMask_NonRaft and MASK_GroundMask_Raft together, so any
    /// change to one set of layer names should be matched in the others.
    /// </summary>
    public static readonly LayerMask MASK_GroundMask = LayerMask.GetMask("Ground", "Raft", "Block");
    public static readonly LayerMask MASK_GroundMask_NonRaft = LayerMask.GetMask("Ground");
    public static readonly LayerMask MASK_GroundMask_Raft = LayerMask.GetMask("Raft", "Block");
    public static readonly LayerMask MASK_Item = LayerMask.GetMask("Item");
    /// <summary>
    /// The widest mask here, joining Default and Obstruction with all the ground, raft and block
    /// layers.
    /// </summary>
    public static readonly LayerMask MASK_Obstruction = LayerMask.GetMask("Default", "Obstruction", "Ground", "Raft", "Block");
    public static readonly LayerMask MASK_ProjectileObstruction = LayerMask.GetMask("ProjectileObstruction");
    public static readonly LayerMask MASK_RemotePlayer = LayerMask.GetMask("RemotePlayer");
    public static readonly LayerMask MASK_TransparentFX = LayerMask.GetMask("TransparentFX");
}
