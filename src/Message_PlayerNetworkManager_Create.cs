/*
 * Snapshot of every wet brick, built by PlayerNetworkManager.Serialize_Create: the constructor
 * copies PlayerNetworkManager.allBricks into serializable RGD_Brick records, and on the receiving
 * side Restore matches each record to the local brick with the same object index and restores it.
 */
using System;

[Serializable]
public class Message_PlayerNetworkManager_Create : Message_NetworkBehaviour
{
    public RGD_Brick[] rgdBricks; //all bricks in the level

    public Message_PlayerNetworkManager_Create(Messages type, MonoBehaviour_Network behaviour) : base(type, behaviour)
    {
        AddBricks();
    }

    public void Restore(PlayerNetworkManager manager, Message_PlayerNetworkManager_Create msgCreate)
    {
        RestoreBricks(manager, msgCreate);
    }

    /// <summary>
    /// Adds all bricks to serialized message.
    /// </summary>
    public void AddBricks()
    {
        // The array is sized from the list at construction, so bricks added after the message is
        // built are not in it.
        rgdBricks = new RGD_Brick[PlayerNetworkManager.allBricks.Count];

        for(int i = 0; i < PlayerNetworkManager.allBricks.Count; i++)
        {
            rgdBricks[i] = new RGD_Brick(RGDType.Block_Brick, PlayerNetworkManager.allBricks[i]);
        }
    }

    public void RestoreBricks(PlayerNetworkManager manager, Message_PlayerNetworkManager_Create msg)
    {
        foreach(RGD_Brick rgdBrick in rgdBricks)
        {
            rgdBrick.RestoreBrick(manager.GetBrickByObjectIndex(rgdBrick.brickObjectIndex));
        }
    }
}
