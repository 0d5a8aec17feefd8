using System;
using Steamworks;

/// <summary>
/// Creates a player on the receiver. objectIndex and behaviourIndex are the first of the player's
/// consecutive indices (see Network_Player.SetIndexRemotePlayer).
/// </summary>
[Serializable]
public class Message_Player_Create : Message_NetworkBehaviour_SteamID
{
    public RGD_Settings_Character characterSettings;
    public bool dead;

    public Message_Player_Create(Messages type, Network_Player player, CSteamID steamID, RGD_Settings_Character characterSettings, bool dead) : base(type, player, steamID)
    {
        this.characterSettings = characterSettings;
        this.dead = dead;
    }
}
