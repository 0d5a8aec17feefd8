/*
 * Asset that defines which block items may be built on a quad and which other quad types it
 * overlaps during refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "BlockQuadType", menuName = "Dravelin/BlockQuadType", order = 1)]
public class BlockQuadType : ScriptableObject
{
    [Title("What type of blocks can be built?")]
    [SerializeField]
    private List<Item_Base> acceptableBlockTypes = new List<Item_Base>();

    [SerializeField]
    [Title("What type of block quads turns this quad of during refresh overlapps?")]
    private List<BlockQuadType> collidesWithQuad = new List<BlockQuadType>();

    public bool AcceptsBlock(Item_Base block)
    {
        if (block == null)
            return false;

        for (int i = 0; i < this.acceptableBlockTypes.Count; i++)
        {
            // Items match by UniqueIndex, so separate Item_Base assets that share an index count
            // as the same block.
            if (this.acceptableBlockTypes[i].UniqueIndex == block.UniqueIndex)
                return true;
        }

        return false;
    }

    public bool CollidesWith(BlockQuadType quadType)
    {
        for (int i = 0; i < this.collidesWithQuad.Count; i++)
        {
            // Quad types match by reference, unlike the index comparison in AcceptsBlock.
            if (this.collidesWithQuad[i] == quadType)
                return true;
        }

        return false;
    }
}
