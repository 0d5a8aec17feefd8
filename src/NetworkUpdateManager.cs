/*
 * Keeps the registry of networked behaviours and sends their outgoing messages once per frame in
 * LateUpdate, from the host to all other players or from a client to the host. NetworkedBehaviours
 * maps a behaviour index to its behaviour for lookups, while NetworkedBehaviourList keeps
 * registration order for iteration. Both collections are static and must always be changed
 * together. Incoming packets go through Deserialize, which routes each message to its behaviour by
 * index and, on the host, relays what remains to the other players. A static counter hands out
 * indices and is reset together with the collections at scene start.
 */
using Steamworks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NetworkUpdateManager : MonoBehaviour, SceneEventInterface {
	public static SortedDictionary<uint, MonoBehaviour_Network> NetworkedBehaviours = new SortedDictionary<uint, MonoBehaviour_Network>();
	static List<MonoBehaviour_Network> NetworkedBehaviourList = new List<MonoBehaviour_Network>();

	static Dravelin_Network network;
	/// <summary>
	/// The counter is pre-incremented, so after a reset the first index handed out is 1.
	/// </summary>
	static uint globalBehaviourIndex = 0;

	void Start () {
		network = ComponentManager<Dravelin_Network>.Value;
	}

	void SceneEventInterface.OnSceneEvent (SceneEvent sceneEvent) {
		if (sceneEvent == SceneEvent.OnStart) {
			NetworkedBehaviours.Clear();
			NetworkedBehaviourList.Clear();
			globalBehaviourIndex = 0;
		}
	}

	void LateUpdate () {
		List<Message> outgoingReliable = new List<Message>();
		List<Message> outgoingUnreliable = new List<Message>();

		for (int i = 0; i < NetworkedBehaviourList.Count; i++) {
			MonoBehaviour_Network behaviour = NetworkedBehaviourList[i];
			// On the host, a killed behaviour is revived, its removal is queued reliably and
			// applied locally through its own Deserialize, and it is dropped from both
			// collections. The i-- stops the next entry from being skipped after the list shrinks.
			if (behaviour.IsKilled && (Dravelin_Network.IsHost)) {
				//Destroyed item on host, revive, send kill msg, remove from collection
				uint oldIndex = behaviour.BehaviourIndex;
				behaviour.Revive();
				Message_NetworkBehaviour serializedMessage = new Message_NetworkBehaviour(Messages.RemoveNetworkBehaviour, behaviour);
				outgoingReliable.Add(serializedMessage);
				behaviour.Deserialize(serializedMessage, new CSteamID(0));
				NetworkedBehaviours.Remove(oldIndex);
				NetworkedBehaviourList.Remove(behaviour);
				i--;
			}
			else if (behaviour.IsDirty) {
				// Serialize_Update fills MessagesStack, and its contents join the unreliable batch
				// before Clean is called.
				behaviour.Serialize_Update();
				outgoingUnreliable.AddRange(behaviour.MessagesStack);
				behaviour.Clean();
			}
		}

		// Removals go out reliably and state updates unreliably, each as a single batch per frame.
		if (outgoingReliable.Count > 0) {
			//Send to host or players
			if (Dravelin_Network.IsHost)
				network.RPC(outgoingReliable, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			else
				network.SendP2P(network.HostID, outgoingReliable, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		if (outgoingUnreliable.Count > 0) {
			//Send to host or players
			if (Dravelin_Network.IsHost)
				network.RPC(outgoingUnreliable, Target.Other, EP2PSend.k_EP2PSendUnreliable, NetworkChannel.Channel_Game);
			else
				network.SendP2P(network.HostID, outgoingUnreliable, EP2PSend.k_EP2PSendUnreliable, NetworkChannel.Channel_Game);
		}
	}

	public static void AddBehaviour (MonoBehaviour_Network behaviour) {
		if (behaviour == null)
			return;
		// On a duplicate index the first registration stays, and only a warning naming both
		// objects is logged.
		if (NetworkedBehaviours.ContainsKey(behaviour.BehaviourIndex)) {
			Debug.LogWarning("Key already present: " + behaviour.transform.name + " conflict with " + NetworkedBehaviours[behaviour.BehaviourIndex].transform.name, behaviour);
		} else {
			NetworkedBehaviours.Add(behaviour.BehaviourIndex, behaviour);
			NetworkedBehaviourList.Add(behaviour);
		}
	}
	/// <summary>
	/// Only the host kills a behaviour; the removal and broadcast then happen in the host's next
	/// LateUpdate. A client instead sends the host a reliable RemoveNetworkBehaviour message.
	/// </summary>
	public static void SetBehaviourDead (MonoBehaviour_Network behaviour) {
		// Looked up here as well as in Start, so a call made while network is still null can still
		// send.
		if (network == null)
			network = ComponentManager<Dravelin_Network>.Value;
		if (Dravelin_Network.IsHost) {
			//Kill on host
			if (NetworkedBehaviours.ContainsKey(behaviour.BehaviourIndex)) {
				NetworkedBehaviours[behaviour.BehaviourIndex].Kill();
			}
		} else {
			//Send msg to host
			network.SendP2P(network.HostID, new Message_NetworkBehaviour(Messages.RemoveNetworkBehaviour, behaviour), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}
	public static void SetIndexForBehaviour (MonoBehaviour_Network behaviour) {
		behaviour.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
		behaviour.BehaviourIndex = GetUniqueBehaviourIndex();
	}
	public static void RemoveBehaviour (MonoBehaviour_Network behaviour) {
		if (NetworkedBehaviours.ContainsKey(behaviour.BehaviourIndex)) {
			NetworkedBehaviours.Remove(behaviour.BehaviourIndex);
			NetworkedBehaviourList.Remove(behaviour);
		}
	}
	public static void Deserialize (Packet_Multiple packet, CSteamID remoteID) {
		// Works on a copy so entries can be removed during the loop; whatever is left is what the
		// host forwards.
		List<Message> msgsCopyCaniRemove = packet.messages.ToList();
		//Read msgs and send it to correct behaviour
		for (int i = 0; i < msgsCopyCaniRemove.Count; i++) {
			Message msg = msgsCopyCaniRemove[i];
			if (msg is Message_NetworkBehaviour) {
				Message_NetworkBehaviour unknownMsg = msg as Message_NetworkBehaviour;
				// A message for an index not registered here stays in the list and is still
				// forwarded by the host.
				if (NetworkedBehaviours.ContainsKey(unknownMsg.behaviourIndex)) {
					MonoBehaviour_Network behaviour = NetworkedBehaviours[unknownMsg.behaviourIndex];
					if (unknownMsg.type == Messages.RemoveNetworkBehaviour) {
						// The host turns a removal request into a Kill and does not relay it now,
						// since LateUpdate broadcasts the removal later. A client applies the
						// removal itself and unregisters the behaviour.
						if (Dravelin_Network.IsHost) {
							SetBehaviourDead(behaviour);
							msgsCopyCaniRemove.RemoveAt(i);
							i--;
						} else {
							behaviour.Revive();
							bool serializedMessageChanged = behaviour.Deserialize(unknownMsg, remoteID);
							NetworkedBehaviours.Remove(behaviour.BehaviourIndex);
							NetworkedBehaviourList.Remove(behaviour);
							if (Dravelin_Network.IsHost && !serializedMessageChanged) {
								msgsCopyCaniRemove.RemoveAt(i);
								i--;
							}
						}
					} else {
						bool serializedMessageChanged = behaviour.Deserialize(unknownMsg, remoteID);
						// On the host, a message is forwarded only if the behaviour's Deserialize
						// returned true.
						if (Dravelin_Network.IsHost && !serializedMessageChanged) {
							msgsCopyCaniRemove.RemoveAt(i);
							i--;
						}
					}
				}
			} else {
				// Messages not addressed to a networked behaviour are never forwarded.
				msgsCopyCaniRemove.RemoveAt(i);
				i--;
			}
		}
		if (network != null && Dravelin_Network.IsHost && msgsCopyCaniRemove.Count > 0) {
			// The incoming packet object is reused and carries only the filtered messages onward.
			packet.messages = msgsCopyCaniRemove.ToArray();
			network.RPC(packet, Target.Other, NetworkChannel.Channel_Game);
		}
	}
	public static MonoBehaviour_Network GetBehaviourFromIndex (uint behaviourIndex) {
		if (NetworkedBehaviours.ContainsKey(behaviourIndex))
			return NetworkedBehaviours[behaviourIndex];
		return null;
	}
	public static uint GetUniqueBehaviourIndex () {
		return ++globalBehaviourIndex;
	}
	public static uint GetCurrentBehaviourIndex () {
		return globalBehaviourIndex;
	}
	public static void SetBehaviourIndex (int newIndex) {
		// After this call, the next GetUniqueBehaviourIndex returns newIndex + 1.
		globalBehaviourIndex = (uint)newIndex;
	}
}
