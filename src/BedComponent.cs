using Steamworks;
using UnityEngine;

/// <summary>
/// The player's side of sleeping: at bed time the local player can lie down in a free bed with
/// Interact and get up again with Interact. The bed itself poses the player (Bed.AttachPlayer).
/// </summary>
public class BedComponent : MonoBehaviour
{
    [SerializeField] private Network_Player playerNetwork;

    private DisplayTextManager displayTextManager;
    private bool showingText;

    public bool Sleeping { get; set; }
    public Bed CurrentBed { get; set; }

    private void Start()
    {
        displayTextManager = ComponentManager<DisplayTextManager>.Value;
    }

    private void Update()
    {
        if (!playerNetwork.IsLocalPlayer || CanvasHelper.ActiveMenu != MenuType.None || playerNetwork.PlayerScript.IsDead)
            return;

        if (Sleeping)
        {
            // A respawn wait ends through Player.RespawnWait instead.
            if (!playerNetwork.PlayerScript.waitingForRespawn && MyInput.GetButtonDown("Interact"))
            {
                Send(new Message_NetworkBehaviour(Messages.Bed_Exit, playerNetwork));
                if (Dravelin_Network.IsHost)
                    StopSleep();
            }
            return;
        }

        Bed bed = null;
        if (!PlayerItemManager.IsBusy && BedManager.BedTime() && Helper.HitAtCursor(out RaycastHit hit, Player.UseDistance, LayerMasks.MASK_Item) && hit.transform.tag == "Bed")
            bed = hit.transform.GetComponent<Bed>();

        if (bed == null || bed.Busy)
        {
            if (showingText)
            {
                showingText = false;
                displayTextManager.HideDisplayTexts();
            }
            return;
        }

        showingText = true;
        displayTextManager.ShowText(Helper.GetTerm("Game/Sleep"), MyInput.Keybinds["Interact"].MainKey, 0, true);
        if (MyInput.GetButtonDown("Interact"))
        {
            showingText = false;
            displayTextManager.HideDisplayTexts();

            // A client waits for the host to send the enter back.
            Send(new Message_Bed_Enter(Messages.Bed_Enter, playerNetwork, bed.ObjectIndex));
            if (Dravelin_Network.IsHost)
                EnterBed(bed);
        }
    }

    public void EnterBed(Bed bed)
    {
        if (bed == null || bed.Busy)
            return;

        CurrentBed = bed;
        bed.AttachPlayer(playerNetwork);
    }

    public void StopSleep()
    {
        if (CurrentBed != null)
            CurrentBed.DettachPlayer();

        Sleeping = false;
        CurrentBed = null;
    }

    private void Send(Message message)
    {
        if (Dravelin_Network.IsHost)
            playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        else
            playerNetwork.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
    }
}
