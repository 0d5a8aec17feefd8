/*
 * Models a battery slot on a networked block. A player can put in the battery item held in the
 * selected hotbar slot or take the stored battery back, and while On is set the host drains one
 * use every ten seconds. In OnMouseOver the host runs Insert or Take directly and broadcasts a
 * Message_Battery, while a client only sends that message to the host. The stored ItemInstance is
 * the shared state that every property reads. On raises OnStateChange only when its value actually
 * flips.
 */
using UnityEngine;

public class Battery : MonoBehaviour 
{
    public System.Action OnStateChange;

	[SerializeField] private MonoBehaviour_Network networkBehaviour;
    [SerializeField] private Item_Base batteryItem;
    [SerializeField] private GameObject batteryObj;

    private const int usesLostPerSecond = 1;
	/// <summary>
	/// Seconds between drains. A battery with 100 uses lasts about 1000 seconds while on.
	/// </summary>
	private const float drainTime = 10;

    private ItemInstance batteryInstance;
	private Network_Player localPlayer;
    private CanvasHelper canvas;
    private bool showingText;
    private bool on;
	private float timer;

    /// <summary>
    /// Returns 0 for an empty slot, otherwise the instance's own normalized uses.
    /// </summary>
    public float NormalizedBatteryLeft { get { return BatterySlotIsEmpty ? 0 : batteryInstance.NormalizedUses; } }
    /// <summary>
    /// A slot counts as empty when it holds no instance or an invalid one.
    /// </summary>
    public bool BatterySlotIsEmpty { get { return batteryInstance == null || !batteryInstance.Valid; }  }
    public bool CanGiveElectricity { get { return !BatterySlotIsEmpty && batteryInstance.Uses > 0; } }
	public int BatteryUses { get { return BatterySlotIsEmpty ? 0 : batteryInstance.Uses; } }
    public bool On
    {
        get { return on; }
        set
        {
            // Setting the same value again raises no event.
            if (on != value)
            {
                on = value;
                if (OnStateChange != null)
                    OnStateChange();
            }
        }
    }

    private void Awake()
    {
        // The battery model stays hidden until a battery is put in.
        batteryObj.SetActive(false);
    }
    private void Start()
    {
        canvas = ComponentManager<CanvasHelper>.Value;
    }

    private void OnMouseOver()
    {
        // Missing references are fetched lazily, and each fetch skips the rest of that frame.
        if (canvas == null)
        {
            canvas = ComponentManager<CanvasHelper>.Value;
            return;
        }

        if(localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
            return;
        }

        // The prompt is hidden while any menu is open or the player is out of use range.
        if (CanvasHelper.ActiveMenu != MenuType.None || !Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
        {
            if (showingText)
            {
                canvas.displayTextManager.HideDisplayTexts();
                showingText = false;
            }
            return;
        }

        if (BatterySlotIsEmpty)
        {
            Slot currentSlot = localPlayer.Inventory.GetSelectedHotbarSlot(); 
            // Offers to place a battery only when the held item matches by UniqueIndex.
            if (currentSlot != null && currentSlot.HasValidItemInstance() && currentSlot.itemInstance.UniqueIndex == batteryItem.UniqueIndex)
            {
                LocalizationParameters.itemX = batteryItem.settings_Inventory.DisplayName;
                canvas.displayTextManager.ShowText(Helper.GetTerm("Game/PlaceItemX"), MyInput.Keybinds["Interact"].MainKey);
                showingText = true;
                if (MyInput.GetButtonDown("Interact"))
                {
                    canvas.displayTextManager.HideDisplayTexts();
                    showingText = false;
                    // The held battery's remaining uses travel with the message, so charge is kept
                    // across insert and take.
                    Message_Battery msg = new Message_Battery(Messages.Battery_Insert, networkBehaviour, localPlayer.steamID, currentSlot.itemInstance.Uses);

					if (Dravelin_Network.IsHost) 
					{
                        Insert(localPlayer, currentSlot.itemInstance.Uses);
						localPlayer.Network.RPC (msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					} 
					else 
					{
						localPlayer.SendP2P (msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					}
                }
            }
        }
        else
        {
            // A stored battery can always be picked up, whatever is in the player's hands.
            LocalizationParameters.itemX = batteryItem.settings_Inventory.DisplayName;
            canvas.displayTextManager.ShowText(Helper.GetTerm("Game/PickUpX"), MyInput.Keybinds["Interact"].MainKey);
            showingText = true;
            if (MyInput.GetButtonDown("Interact"))
            {
                canvas.displayTextManager.HideDisplayTexts();
                showingText = false;
                Message_Battery msg = new Message_Battery(Messages.Battery_Take, networkBehaviour, localPlayer.steamID, batteryInstance.Uses);

				if (Dravelin_Network.IsHost) 
				{
					Take (localPlayer, batteryInstance.Uses);
					localPlayer.Network.RPC (msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				} 
				else 
				{
					localPlayer.SendP2P (msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
            }
        }
    }
    private void OnMouseExit()
    {
        if(showingText)
        {
            canvas.displayTextManager.HideDisplayTexts();
            showingText = false;
        }
    }
    private void Update()
    {
		if (localPlayer == null) 
		{
			localPlayer = ComponentManager<Network_Player>.Value;
			return;
		}

		// Only the host drains the battery. The timer advances only while the slot is on and has
		// charge, and it is not reset when switched off, so partial progress carries over.
		if (Dravelin_Network.IsHost && On && CanGiveElectricity) 
		{
			timer += Time.deltaTime;
			if (timer >= drainTime) 
			{
				timer = 0;
				// Calls the Update(int) overload with one fewer use and then broadcasts the new
				// count to the other peers.
				Update (batteryInstance.Uses - 1); // Use battery.
				localPlayer.Network.RPC (new Message_Battery (Messages.Battery_Update, networkBehaviour, localPlayer.steamID, batteryInstance.Uses), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
    }
	public void Update(int batteryUses)
	{
		// An empty slot ignores the update. Going from 1 use to 0 switches the slot off, which
		// raises OnStateChange if it was on.
		if (!BatterySlotIsEmpty) 
		{
			batteryInstance.Uses = batteryUses;
			if (batteryUses == 0)
				On = false;
		}
	}
	public bool Insert(Network_Player player, int batteryUses)
    {
        // Works only on an empty slot. Only the local player has the item removed from their
        // selected hotbar slot.
        if (BatterySlotIsEmpty)
        {
            if (player != null && player.IsLocalPlayer)
                localPlayer.Inventory.RemoveSelectedHotSlotItem(1);
            // Builds a new single-item instance carrying the uses that were sent.
            batteryInstance = new ItemInstance(batteryItem, 1, batteryUses);
            batteryObj.SetActive(true);
            return true;
        }
        return false;
    }
    public bool Take(Network_Player player, int batteryUsesLeft)
    {
        // Works only on a filled slot. Only the local player gets the battery back, with the uses
        // that were sent.
        if (!BatterySlotIsEmpty)
        {
            if (player.IsLocalPlayer)
                localPlayer.Inventory.AddItem(new ItemInstance(batteryItem, 1, batteryUsesLeft), true);
            // Taking the battery also switches the slot off.
            On = false;
            batteryInstance = null;
            batteryObj.SetActive(false);
            return true;
        }
        return false;
    }

    public ItemInstance GetBatteryInstance()
    {
        return batteryInstance;
    }
}

#region Network

/// <summary>
/// Carries the acting player's Steam ID with the battery's remaining uses.
/// </summary>
[System.Serializable]
public class Message_Battery : Message_NetworkBehaviour_SteamID
{
	public int batteryUsesLeft;
	public Message_Battery(Messages type, MonoBehaviour_Network behaviour, Steamworks.CSteamID steamID, int batteryUsesLeft) : base(type, behaviour, steamID)
    {
        this.batteryUsesLeft = batteryUsesLeft;
    }
}
/// <summary>
/// Adds an on/off flag to the battery message.
/// </summary>
[System.Serializable]
public class Message_Battery_OnOff : Message_Battery
{
    public bool on;
    public Message_Battery_OnOff(Messages type, MonoBehaviour_Network behaviour, Steamworks.CSteamID steamID, int batteryUsesLeft, bool on) : base(type, behaviour, steamID, batteryUsesLeft)
    {
        this.on = on;
    }
}
#endregion
