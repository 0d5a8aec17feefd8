/*
 * Models a placed wet brick that dries over time on the host and can be picked up once dry. The
 * component starts disabled in Awake. OnFinishedPlacement enables it, resets the timer, caches the
 * managers and adds the brick to PlayerNetworkManager.allBricks. Only the host advances the timer
 * in Update; a client disables itself on its first update and depends on OnFinishedDrying being
 * called. That method swaps in the dry mesh and, on the host, broadcasts Brick_Complete. Pickups
 * go through PlayerNetworkManager and name the brick by its ObjectIndex.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class Brick_Wet : Block
{
    [SerializeField]
    private MeshFilter filter;

    [SerializeField]
    private Mesh dryMesh;

    public Cost pickup;

    public float dryTimeSeconds = 20.0f;

    private float timer;

    private PlayerNetworkManager playerNetworkManager;

    private Dravelin_Network network;

    private CanvasHelper canvas;

    /// <summary>
    /// Dry once the timer reaches dryTimeSeconds; with the default of 20, a timer of exactly 20.0
    /// counts as complete.
    /// </summary>
    public bool Complete => Timer >= dryTimeSeconds;

    public float Timer { get { return timer; } set { timer = value; } }

    protected override void Awake()
    {
        base.Awake();

        // Keeps Update from running before placement finishes, so a brick that is never placed
        // never dries.
        enabled = false;
    }

    public override void OnFinishedPlacement()
    {
        base.OnFinishedPlacement();

        enabled = true;
        timer = 0.0f;

        // Reaches the player network manager through the Network_Player registered in
        // ComponentManager.
        playerNetworkManager = ComponentManager<Network_Player>.Value.PlayerNetworkManager;
        network = ComponentManager<Dravelin_Network>.Value;
        canvas = ComponentManager<CanvasHelper>.Value;

        PlayerNetworkManager.allBricks.Add(this);
    }

    private void OnDestroy()
    {
        if (PlayerNetworkManager.allBricks.Contains(this))
        {
            PlayerNetworkManager.allBricks.Remove(this);
        }
    }

    private void Update()
    {
        if (Dravelin_Network.IsHost)
        {
            if (!Complete)
            {
                timer += Time.deltaTime;

                if (timer >= dryTimeSeconds)
                {
                    OnFinishedDrying();
                }
            }
        }
        else
        {
            // Clients stop updating, so on a client the brick dries only through a call to
            // OnFinishedDrying.
            enabled = false;
        }
    }

    private void OnMouseOver()
    {
        // The pickup prompt appears only for a dry brick within use distance; otherwise the text
        // is hidden.
        if (Complete && Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
        {
            LocalizationParameters.itemX = pickup.item.settings_Inventory.DisplayName;
            canvas.displayTextManager.ShowText(Helper.GetTerm("Game/PickUpX"), MyInput.Keybinds["Interact"].MainKey);

            if (MyInput.GetButtonDown("Interact"))
            {
                canvas.displayTextManager.HideDisplayTexts();

                // The message is sent on the player network manager and names the brick by its
                // ObjectIndex.
                Message_Brick message = new Message_Brick(Messages.Brick_Pickup, playerNetworkManager, ObjectIndex);

                if (Dravelin_Network.IsHost)
                {
                    network.RPC(message, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

                    playerNetworkManager.PickupWetBrick(this);
                }
                else
                {
                    network.SendP2P(network.HostID, message, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }

            return;
        }

        canvas.displayTextManager.HideDisplayTexts();
    }

    private void OnMouseExit()
    {
        canvas.displayTextManager.HideDisplayTexts();
    }

    public void OnFinishedDrying()
    {
        // Setting the timer to the full time makes Complete true even on a client whose timer
        // never advanced.
        timer = dryTimeSeconds;

        enabled = false;

        // set dry mesh.
        filter.sharedMesh = dryMesh;

        // Looked up again if null, because this public method can run without OnFinishedPlacement
        // having cached them.
        if (network == null)
        {
            network = ComponentManager<Dravelin_Network>.Value;
        }

        if (playerNetworkManager == null)
        {
            playerNetworkManager = ComponentManager<Network_Player>.Value.PlayerNetworkManager;
        }

        if (Dravelin_Network.IsHost)
        {
            network.RPC(new Message_Brick(Messages.Brick_Complete, playerNetworkManager, ObjectIndex), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    public override RGD Serialize_Save()
    {
        return new RGD_Brick(RGDType.Block_Brick, this);
    }
}

[System.Serializable]
public class Message_Brick : Message_NetworkBehaviour
{
    /// <summary>
    /// The ObjectIndex of the brick this message refers to.
    /// </summary>
    public uint brickObjectIndex;

    public Message_Brick(Messages type, MonoBehaviour_Network behaviour, uint brickObjectIndex) : base(type, behaviour)
    {
        this.brickObjectIndex = brickObjectIndex;
    }
}
