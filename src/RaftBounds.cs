using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The horizontal extent of the placed blocks, as world points at the middle of each edge. It is
/// recomputed whenever the number of placed blocks changes, and on Initialize.
/// </summary>
public class RaftBounds : MonoBehaviour
{
    public event Action OnBoundsUpdate;

    public Vector3 Center { get; private set; }
    public Vector3 Left { get; private set; }
    public Vector3 Right { get; private set; }
    public Vector3 Top { get; private set; }
    public Vector3 Bottom { get; private set; }

    private int blockCount = -1;

    private void LateUpdate()
    {
        if (BlockCreator.GetPlacedBlocks().Count != blockCount)
            Initialize();
    }

    public void Initialize()
    {
        List<Block> blocks = BlockCreator.GetPlacedBlocks();
        blockCount = blocks.Count;

        // Block positions are local to the raft pivot, so the bounds turn with the raft.
        Transform pivot = null;
        Vector3 min = Vector3.one * float.MaxValue;
        Vector3 max = Vector3.one * float.MinValue;
        foreach (Block block in blocks)
        {
            if (block == null)
                continue;

            pivot = block.transform.parent;
            min = Vector3.Min(min, block.transform.localPosition);
            max = Vector3.Max(max, block.transform.localPosition);
        }

        if (pivot == null)
            return;

        // Positions are block centres; the raft's edge lies half a block further out.
        min.x -= BlockCreator.HalfBlockSize;
        min.z -= BlockCreator.HalfBlockSize;
        max.x += BlockCreator.HalfBlockSize;
        max.z += BlockCreator.HalfBlockSize;
        Vector3 center = (min + max) / 2f;

        Center = pivot.TransformPoint(new Vector3(center.x, 0f, center.z));
        Left = pivot.TransformPoint(new Vector3(min.x, 0f, center.z));
        Right = pivot.TransformPoint(new Vector3(max.x, 0f, center.z));
        Top = pivot.TransformPoint(new Vector3(center.x, 0f, max.z));
        Bottom = pivot.TransformPoint(new Vector3(center.x, 0f, min.z));

        OnBoundsUpdate?.Invoke();
    }
}
