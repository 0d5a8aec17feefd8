/*
 * Network messages for the block creator: a full snapshot of placed blocks, placing one block,
 * removing one, and updating one block's health. Each derives from Message_NetworkBehaviour and
 * identifies blocks by ObjectIndex, and the constructors copy the needed values from live objects
 * when the message is built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region Message_BlockCreator_Create
[Serializable]
public class Message_BlockCreator_Create : Message_NetworkBehaviour
{
    public RGD_Block[] rgdBlocks;

    public Message_BlockCreator_Create(Messages type, BlockCreator creator) : base(type, creator)
    {
        // Snapshots every placed block as an RGD_Block record, skipping null entries so destroyed
        // blocks are not included.
        List<Block> blocks = BlockCreator.GetPlacedBlocks();
        List<RGD_Block> rgdBlocks = new List<RGD_Block>();

        for (int i = 0; i < blocks.Count; i++)
        {
            if (blocks[i] != null)
                rgdBlocks.Add(new RGD_Block(RGDType.Block, blocks[i]));
        }

        this.rgdBlocks = rgdBlocks.ToArray();
    }
}
#endregion

#region Message_BlockCreator_PlaceBlock
[Serializable]
public class Message_BlockCreator_PlaceBlock : Message_NetworkBehaviour
{
    /// <summary>
    /// Position and rotation are stored as six float fields and exposed as Vector3 through the
    /// properties below, so the serialized form holds only floats.
    /// </summary>
    private float posX, posY, posZ;
    private float rotX, rotY, rotZ;

    public int uniqueBlockIndex;
    public uint blockObjectIndex; //Block that we build for
    public uint networkedObjectIndex; //Networked object of the block we build for
    public uint networkedBehaviourIndex; //Networked behaviour of the block we build for
    public DPS dpsType;

    /// <summary>
    /// These values are local, relative to the block's parent transform.
    /// </summary>
    public Vector3 LocalPosition { get { return new Vector3(this.posX, this.posY, this.posZ); }set { this.posX = value.x; this.posY = value.y; this.posZ = value.z; } }
    public Vector3 LocalEuler { get { return new Vector3(this.rotX, this.rotY, this.rotZ); } set { this.rotX = value.x; this.rotY = value.y; this.rotZ = value.z; } }

    public Message_BlockCreator_PlaceBlock(Messages type, MonoBehaviour_Network behaviour, Block block, DPS dpsType) : base(type, behaviour)
    {
        this.uniqueBlockIndex = block.buildableItem.UniqueIndex;
        this.blockObjectIndex = block.ObjectIndex;
        this.LocalPosition = block.transform.localPosition;
        this.LocalEuler = block.transform.localEulerAngles;
        this.dpsType = dpsType;

        // When the block has no networked behaviour, both networked indices keep their default of
        // 0.
        if (block.networkedBehaviour != null)
        {
            this.networkedObjectIndex = block.networkedBehaviour.ObjectIndex;
            this.networkedBehaviourIndex = block.networkedBehaviour.BehaviourIndex;
        }
    }
}
#endregion

#region Message_BlockCreator_RemoveBlock
[Serializable]
public class Message_BlockCreator_RemoveBlock : Message_NetworkBehaviour
{
    public uint blockObjectIndex;
    
    public Message_BlockCreator_RemoveBlock(Messages type, MonoBehaviour_Network behaviour, Block block) : base(type, behaviour)
    {
        this.blockObjectIndex = block.ObjectIndex;
    }
}
#endregion

#region Message_BlockCreator_UpdateHealth
[Serializable]
public class Message_BlockCreator_UpdateHealth : Message_NetworkBehaviour
{
    //Update the health of blocks for players
    public int newHealth;
    public int newMaxHealth;
    /// <summary>
    /// Identifies which block the new health values apply to.
    /// </summary>
    public uint blockObjectIndex;

    public Message_BlockCreator_UpdateHealth(Messages type, MonoBehaviour_Network behaviour, uint blockObjectIndex, int newHealth, int newMaxHealth) : base(type, behaviour)
    {
        this.newHealth = newHealth;
        this.newMaxHealth = newMaxHealth;
        this.blockObjectIndex = blockObjectIndex;
    }
}
#endregion
