/*
 * Shows eggs and feathers in a nest as child objects switched on and off, and each active object
 * counts as one item that can be collected. A pickup starts in OnMouseOver. The host sends the
 * message to the other peers and applies it locally, while a client sends it only to the host.
 * Deserialize applies incoming create, lay and pickup messages. Placed nests are kept in the
 * static AllNests list, filled by OnBlockPlaced, which also fetches the network and text managers
 * that OnMouseOver depends on. Message_Birdnest_Create carries the visibility of each slot, and
 * Message_Birdnest_Lay carries a count.
 */
using System.Collections.Generic;
using UnityEngine;

public class BirdsNest : MonoBehaviour_Network
{
    /// <summary>
    /// Shared by all instances. Entries are added in OnBlockPlaced and removed in OnDestroy, and
    /// the Contains checks keep a nest from appearing twice.
    /// </summary>
    public static List<BirdsNest> AllNests = new List<BirdsNest>();
    public GameObject[] eggs;
    public GameObject[] feathers;

    [SerializeField]
    private Item_Base eggItem;

    [SerializeField]
    private Item_Base featherItem;

    private Dravelin_Network network;

    private bool occupied;

    /// <summary>
    /// True if the flag is set or any egg is showing. The setter changes only the flag, so a nest
    /// with an egg reads as occupied even after it is set to false.
    /// </summary>
    public bool Occuppied { get { return (occupied || HasEgg); } set { occupied = value; } }

    public bool HasEgg { get { return EggCount > 0; } }

    /// <summary>
    /// Counts egg objects active in the hierarchy, so an egg under a disabled parent counts as
    /// absent. For three slots with two shown, this returns 2.
    /// </summary>
    public int EggCount
    {
        get
        {
            var count = 0;

            foreach (var egg in eggs)
            {
                if (egg.activeInHierarchy)
                {
                    count++;
                }
            }

            return count;
        }
    }

    public bool HasFeather => FeatherCount > 0;

    public int FeatherCount
    {
        get
        {
            var count = 0;

            foreach (var feather in feathers)
            {
                if (feather.activeInHierarchy)
                {
                    count++;
                }
            }

            return count;
        }
    }

    private DisplayTextManager displayTextManager;

    private void OnDestroy()
    {
        if (AllNests.Contains(this))
        {
            AllNests.Remove(this);
        }
    }

    private void OnMouseOver()
    {
        // Null until OnBlockPlaced runs, so a nest that was never placed ignores the mouse.
        if (displayTextManager == null) { return; }

        // Because && binds tighter than ||, this reads as (no egg and no feather) or out of use
        // range.
        if (!HasEgg && !HasFeather || !Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
        {
            displayTextManager.HideDisplayTexts();

            return;
        }

        // Eggs take priority in the prompt; the feather name appears only when no egg is showing.
        LocalizationParameters.itemX = HasEgg ? eggItem.settings_Inventory.DisplayName : featherItem.settings_Inventory.DisplayName;
        displayTextManager.ShowText(Helper.GetTerm("Game/PickUpX"), MyInput.Keybinds["Interact"].MainKey);

        if (MyInput.GetButtonDown("Interact"))
        {
            displayTextManager.HideDisplayTexts();

            if (HasEgg)
            {
                Message_NetworkBehaviour_SteamID message = new Message_NetworkBehaviour_SteamID(Messages.BirdsNest_PickupEgg, this, network.GetLocalPlayer().steamID);

                if (Dravelin_Network.IsHost)
                {
                    // The host tells the other peers first, then hides the egg and credits its own
                    // inventory.
                    network.RPC(message, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

                    PickupEgg(network.GetLocalPlayer());
                }
                else
                {
                    // A client changes nothing here; its nest changes only when a pickup message
                    // comes back through Deserialize.
                    network.SendP2P(network.HostID, message, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }

            // Checked after the egg block, so one press can send both an egg pickup and a feather
            // pickup. On the host, HasFeather already sees the egg removal.
            if (HasFeather)
            {
                Message_NetworkBehaviour_SteamID message = new Message_NetworkBehaviour_SteamID(Messages.BirdsNest_PickupFeather, this, network.GetLocalPlayer().steamID);

                if (Dravelin_Network.IsHost)
                {
                    network.RPC(message, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

                    PickupFeather(network.GetLocalPlayer());
                }
                else
                {
                    network.SendP2P(network.HostID, message, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
    }

    private void OnMouseExit()
    {
        if (displayTextManager != null)
        {
            displayTextManager.HideDisplayTexts();
        }
    }

    public void OnBlockPlaced()
    {
        if (!AllNests.Contains(this))
        {
            AllNests.Add(this);
        }

        network = ComponentManager<Dravelin_Network>.Value;
        displayTextManager = ComponentManager<DisplayTextManager>.Value;
    }

    /// <summary>
    /// Sets rather than adds: the first numberOfFeathers slots are shown and the rest hidden. With
    /// 4 slots and 2 requested, slots 0 and 1 show and slots 2 and 3 hide. A count of zero or less
    /// hides all of them, and a count larger than the slots shows all.
    /// </summary>
    public void LayFeather(int numberOfFeathers)
    {
        foreach (var feather in feathers)
        {
            if (numberOfFeathers > 0)
            {
                feather.SetActive(true);

                numberOfFeathers--;
            }
            else
            {
                feather.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides only the first visible feather. The item is added only when the player is local, so
    /// every peer can apply the same message and only the picker's own machine credits an
    /// inventory. Returns false when no feather was visible.
    /// </summary>
    public bool PickupFeather(Network_Player player)
    {
        foreach (var feather in feathers)
        {
            if (feather.activeInHierarchy)
            {
                feather.SetActive(false);

                if (player != null && player.IsLocalPlayer)
                {
                    player.Inventory.AddItem(featherItem.UniqueName, 1);
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the same slot logic as LayFeather: the first numberOfEggs eggs are shown and the rest
    /// hidden.
    /// </summary>
    public void LayEgg(int numberOfEggs)
    {
        foreach (var egg in eggs)
        {
            if (numberOfEggs > 0)
            {
                egg.SetActive(true);

                numberOfEggs--;
            }
            else
            {
                egg.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Works like PickupFeather for eggs: it hides the first visible egg and credits only a local
    /// player. It returns false if no egg was showing.
    /// </summary>
    public bool PickupEgg(Network_Player player)
    {
        foreach (var egg in eggs)
        {
            if (egg.activeInHierarchy)
            {
                egg.SetActive(false);

                if (player != null && player.IsLocalPlayer)
                {
                    player.Inventory.AddItem(eggItem.UniqueName, 1);
                }

                return true;
            }
        }

        return false;
    }

    public override RGD Serialize_Save()
    {
        return new RGD_Birdsnest(RGDType.Block_BirdsNest, GetComponent<Block>(), this);
    }

    public override void Serialize_Create()
    {
        AddMessage(new Message_Birdnest_Create(Messages.BirdsNest_Create, this));
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.BirdsNest_Create:
                Message_Birdnest_Create nestCreateMessage = msg as Message_Birdnest_Create;

                // Slots beyond the length of the received array keep their current state, so a
                // shorter array changes only the leading slots.
                for (int i = 0; i < eggs.Length; i++)
                {
                    if (i < nestCreateMessage.activeEggs.Length)
                    {
                        eggs[i].SetActive(nestCreateMessage.activeEggs[i]);
                    }
                }

                for (int i = 0; i < feathers.Length; i++)
                {
                    if (i < nestCreateMessage.activeFeathers.Length)
                    {
                        feathers[i].SetActive(nestCreateMessage.activeFeathers[i]);
                    }
                }

                return false;

            case Messages.BirdsNest_LayEgg:
                Message_Birdnest_Lay layEggMessage = msg as Message_Birdnest_Lay;

                LayEgg(layEggMessage.numberOfItems);

                return true;

            case Messages.BirdsNest_PickupEgg:
                Message_NetworkBehaviour_SteamID pickupEggMessage = msg as Message_NetworkBehaviour_SteamID;

                // The sender's SteamID is resolved to a player. If the result is null, the egg is
                // still hidden but no item is added.
                return PickupEgg(network.GetPlayerFromID(pickupEggMessage.SteamID));

            case Messages.BirdsNest_LayFeather:
                Message_Birdnest_Lay layFeatherMessage = msg as Message_Birdnest_Lay;

                LayFeather(layFeatherMessage.numberOfItems);

                return true;

            case Messages.BirdsNest_PickupFeather:
                Message_NetworkBehaviour_SteamID pickupFeatherMessage = msg as Message_NetworkBehaviour_SteamID;

                return PickupFeather(network.GetPlayerFromID(pickupFeatherMessage.SteamID));
        }

        // Message types not listed here return false.
        return false;
    }
}

[System.Serializable]
public class Message_Birdnest_Create : Message_NetworkBehaviour
{
    public bool[] activeEggs;
    public bool[] activeFeathers;

    /// <summary>
    /// Records activeInHierarchy for every egg and feather slot in order, so index i matches
    /// eggs[i] or feathers[i] on the receiving nest.
    /// </summary>
    public Message_Birdnest_Create(Messages type, BirdsNest nest) : base(type, nest)
    {
        activeEggs = new bool[nest.eggs.Length];

        for (int i = 0; i < activeEggs.Length; i++)
        {
            activeEggs[i] = nest.eggs[i].activeInHierarchy;
        }

        activeFeathers = new bool[nest.feathers.Length];

        for (int i = 0; i < activeFeathers.Length; i++)
        {
            activeFeathers[i] = nest.feathers[i].activeInHierarchy;
        }
    }
}


[System.Serializable]
public class Message_Birdnest_Lay : Message_NetworkBehaviour
{
    /// <summary>
    /// Passed to LayEgg or LayFeather, where it sets the total shown rather than adding to it.
    /// </summary>
    public int numberOfItems;

    public Message_Birdnest_Lay(Messages type, MonoBehaviour_Network behaviour, int numberOfItems) : base(type, behaviour)
    {
        this.numberOfItems = numberOfItems;
    }
}
