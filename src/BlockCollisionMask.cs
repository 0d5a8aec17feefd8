/*
 * Asset holding which block items a block ignores; IgnoresBlock checks the ignoreAll flag first,
 * then scans the serialized list.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

#pragma warning disable 649
[CreateAssetMenu(fileName = "BlockCollisionMask", menuName = "Jordan/BlockCollisionMask", order = 1)]
public class BlockCollisionMask : ScriptableObject
{
    [Title("Ignore all blocks?")]
    public bool ignoreAll;
    [Title("Should the block ignore itself?")]
    [HideIf("ignoreAll")]
    public bool ignoreSelf;
    [SerializeField]
    [HideIf("ignoreAll")]
    List<Item_Base> blockTypesToIgnore = new List<Item_Base>();

    public void Initialize()
    {
        
    }

    public bool IgnoresBlock(Item_Base itemToCheck)
    {
        if (ignoreAll)
            return true;
        foreach (Item_Base i in blockTypesToIgnore)
        {
            // Items match by UniqueIndex, not by reference, so distinct Item_Base objects with
            // equal indexes count as the same block type.
            if (i.UniqueIndex == itemToCheck.UniqueIndex)
                return true;
        }
        // An empty list with ignoreAll off ignores nothing.
        return false;
    }


}
