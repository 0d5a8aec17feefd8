/*
 * Keeps the shared list of wet bricks and applies brick events for a player. A pickup plays the
 * grab animation on that player, credits the brick's item only to the local player, then drops the
 * brick from the list and destroys it. Over the network, a create message replays the full brick
 * snapshot to a newly connected peer, and pickup and drying-complete messages find their brick by
 * object index and act on it, returning true only when the brick was found.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class PlayerNetworkManager : MonoBehaviour_Network , SceneEventInterface
{
    /// <summary> All bricks stored here</summary>
    public static List<Brick_Wet> allBricks = new List<Brick_Wet>();

    [Sirenix.OdinInspector.ReadOnly] public Chair currentChair;

    private Network_Player playerNetwork;

    private void Start()
    {
        playerNetwork = GetComponentInParent<Network_Player>();
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.LeaveGame)
        {
            // The list is static and shared by every instance, so it is emptied when leaving a
            // game to keep one session's bricks out of the next.
            allBricks.Clear();
        }
    }

    #region Player Actions

    public void PickupWetBrick(Brick_Wet brick)
    {
        if (brick == null) { return; }
        // The player is looked up again here in case a pickup arrives before Start has run.
        if (playerNetwork == null) { playerNetwork = GetComponentInParent<Network_Player>(); }

        playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_GrabItem, false);

        if (playerNetwork.IsLocalPlayer)
        {
            playerNetwork.Inventory.AddItem(brick.pickup.item.UniqueName, brick.pickup.amount);
        }

        if (allBricks != null) { allBricks.Remove(brick); }
        Destroy(brick.gameObject);
    }

    #endregion


    #region Utility

    /// <summary>Returns unity object by index</summary>
    public Brick_Wet GetBrickByObjectIndex(uint objectIndex)
    {
        // Linear search returning the first brick with that index, or null when none matches.
        return allBricks.Find(b => b.ObjectIndex == objectIndex);
    }

    #endregion

    public override void Serialize_Create()
    {
        AddMessage(new Message_PlayerNetworkManager_Create(Messages.PlayerNetworkManager_Create, this));
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.type)
        {
            //Called on new connection
            case Messages.PlayerNetworkManager_Create:
                Message_PlayerNetworkManager_Create msgCreate = msg as Message_PlayerNetworkManager_Create;
                msgCreate.Restore(this, msgCreate);
                return false;

            case Messages.Brick_Pickup:
                Message_Brick msgBrickDried = msg as Message_Brick;

                Brick_Wet brick_pickup = GetBrickByObjectIndex(msgBrickDried.brickObjectIndex);
                if(brick_pickup != null)
                {
                    PickupWetBrick(brick_pickup);
                    return true;
                }

                return false;

            case Messages.Brick_Complete:
                Message_Brick msgBrickComplete = msg as Message_Brick;

                Brick_Wet brick_comp = GetBrickByObjectIndex(msgBrickComplete.brickObjectIndex);

                if (brick_comp != null)
                {
                    brick_comp.OnFinishedDrying();
                    return true;
                }

                return false;
        }

        return false;
    }

}
