/*
 * Small serializable messages for connection setup, results, world info, disconnects and player
 * joins, each tagged with a Messages type plus plain fields. Steam IDs are stored as their raw
 * ulong value, and the receiver rebuilds a CSteamID from that value.
 */
using System;
using Steamworks;
using UnityEngine;

[Serializable]
public class Message_SteamID : Message {
	public ulong id;

	/// <summary>
	/// Sets type directly instead of calling a base constructor; Message_DisconnectNotify builds on
	/// this constructor.
	/// </summary>
	public Message_SteamID (Messages type, CSteamID id) {
		this.type = type;
		this.id = id.m_SteamID;
	}

	/// <summary>
	/// Returns a new CSteamID built from the stored ulong on each call.
	/// </summary>
	public CSteamID GetCSteamID() {
		return new CSteamID(id);
	}
}

[Serializable]
public class Message_Result : Message {
	public bool result;

	public Message_Result (Messages type, bool result) {
		this.type = type;
		this.result = result;
	}
}

[Serializable]
public class Message_NetworkResult : Message_NetworkBehaviour {
	public bool result;

	public Message_NetworkResult (Messages type, MonoBehaviour_Network behaviour, bool result) : base(type, behaviour) {
		this.result = result;
	}
}

[Serializable]
public class Message_WorlInfo : Message {
	public string worldGuid;
	public bool friendlyFire;

	/// <summary>
	/// The Guid travels in its string form, and FriendlyFire is captured when the message is built,
	/// not when it is read.
	/// </summary>
	public Message_WorlInfo (Messages type, Guid guid) : base(type) {
		worldGuid = guid.ToString();
		friendlyFire = GameManager.FriendlyFire;
	}
}

[Serializable]
public class Message_DisconnectNotify : Message_SteamID {
	public DisconnectReason disconnectReason;

	public Message_DisconnectNotify (Messages type, CSteamID id, DisconnectReason disconnectReason) : base(type, id) {
		this.disconnectReason = disconnectReason;
	}
}

[Serializable]
public class Message_InitiateConnection : Message {
	public int appBuildID;

	public Message_InitiateConnection (Messages type, int appBuildID) : base(type) {
		this.appBuildID = appBuildID;
	}
}

[Serializable]
public class Message_InitiateConnectionResult : Message {
	public InitiateResult result;
	public GameMode gameMode;

	/// <summary>
	/// Like Message_SteamID, assigns type directly rather than passing it to the base constructor.
	/// </summary>
	public Message_InitiateConnectionResult (Messages type, InitiateResult result, GameMode gameMode) {
		this.type = type;
		this.result = result;
		this.gameMode = gameMode;
	}
}

[Serializable]
public class Message_PlayerJoined : Message {
	public RGD_Settings_Character characterSettings;

	public Message_PlayerJoined (Messages type, RGD_Settings_Character characterSettings) : base(type) {
		this.characterSettings = characterSettings;
	}
}
