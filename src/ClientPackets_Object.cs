/*
 * Base network messages that address one networked behaviour by the object and behaviour indices
 * copied from it when the message is built. The SteamID variant also carries a player ID, stored
 * as a raw ulong and turned back into a new CSteamID on every read.
 */
using System;

[Serializable]
public class Message_NetworkBehaviour : Message {
	public uint objectIndex;
	public uint behaviourIndex;

	public Message_NetworkBehaviour (Messages type, MonoBehaviour_Network behaviour) : base(type) {
		this.objectIndex = behaviour.ObjectIndex;
		this.behaviourIndex = behaviour.BehaviourIndex;
	}
}

[Serializable]
public class Message_NetworkBehaviour_SteamID : Message_NetworkBehaviour {
	ulong steamID;

	public Message_NetworkBehaviour_SteamID (Messages type, MonoBehaviour_Network behaviour, ulong steamID) : base(type, behaviour) {
		this.steamID = steamID;
	}

	public Message_NetworkBehaviour_SteamID (Messages type, MonoBehaviour_Network behaviour, Steamworks.CSteamID steamID) : base(type, behaviour) {
		this.steamID = steamID.m_SteamID;
	}

	public Steamworks.CSteamID SteamID {
		get {
			return new Steamworks.CSteamID(steamID);
		}
	}
}
