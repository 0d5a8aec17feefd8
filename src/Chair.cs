/*
 * Lets a player sit on a placed block and stand up again, with the change shared between peers.
 * Sitting and standing follow one pattern: the host applies the change at once and sends the
 * message to the other peers, while a client only sends a request to the host, whose Deserialize
 * applies it. Local sitting and the per-frame work wait until OnBlockPlaced has been called.
 */
using UnityEngine;
using Steamworks;
using Sirenix.OdinInspector;

public class Chair : MonoBehaviour_Network {

	[SerializeField] private Transform sitTransform;
	private CanvasHelper canvas;
	private Dravelin_Network network;
	/// <summary>
	/// The occupant, or null when the chair is free; Occupied is derived from it, so clearing it is
	/// what frees the chair.
	/// </summary>
	private Network_Player currentSittingPlayer;
	public bool Occupied => currentSittingPlayer != null;

	/// <summary>
	/// Stays false for 0.2 seconds after the local player sits (see Sit and ResetStand), so the
	/// Interact press that seated them can't also stand them up in the same frame.
	/// </summary>
	private bool canStand;
	private bool blockPlaced;

	private void Start() {
		canvas = ComponentManager<CanvasHelper>.Value;
		network = ComponentManager<Dravelin_Network>.Value;
	}

	void OnDestroy() {
		if (canvas != null) { canvas.displayTextManager.HideDisplayTexts(); }
		// Standing the occupant restores their controller and the static busy flag, which would
		// otherwise stay set after the chair is gone.
		if (Occupied) { Stand(); }
	}

	public void OnBlockPlaced() {
		blockPlaced = true;
	}

	private void Update() {
		if (!Occupied || !blockPlaced)
			return;
		
		// Remote occupants are snapped to the seat every frame; the local occupant is placed only
		// once, in Sit, after its controller is disabled.
		if (!currentSittingPlayer.IsLocalPlayer) {
			currentSittingPlayer.transform.position = sitTransform.position;
			currentSittingPlayer.transform.rotation = sitTransform.rotation;
		}

		if (!currentSittingPlayer.IsLocalPlayer && !currentSittingPlayer.Animator.anim.GetBool("Sitting")) {
			currentSittingPlayer.Animator.anim.SetBool("Sitting", true);
		}
		
		if (currentSittingPlayer.IsLocalPlayer) {
			canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Stand", false), MyInput.Keybinds["Interact"].MainKey, 1, true);
			if (canStand && MyInput.GetButtonDown("Interact")) {
				canvas.displayTextManager.HideDisplayTexts();
				Message_NetworkBehaviour msg = new Message_NetworkBehaviour(Messages.Chair_Stand, this);
				if (Dravelin_Network.IsHost) {
					Stand();
					network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				} else {
					network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
		}
	}

	void OnMouseOver() {
		if (canvas == null) { return; }
		if (Occupied || CanvasHelper.ActiveMenu != MenuType.None || PlayerItemManager.IsBusy) {
			canvas.displayTextManager.HideDisplayTexts();
			return;
		}
		if (network == null) { network = ComponentManager<Dravelin_Network>.Value; }
		if (!blockPlaced) return;

		if (Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance)) {
			canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Sit", false), MyInput.Keybinds["Interact"].MainKey, 0, true);
			if (MyInput.GetButtonDown("Interact")) {
				canvas.displayTextManager.HideDisplayTexts();
				Message_NetworkBehaviour_SteamID msg = new Message_NetworkBehaviour_SteamID(Messages.Chair_Sit, this, network.GetLocalPlayer().steamID);
				if (Dravelin_Network.IsHost) {
					Sit(network.GetLocalPlayer());
					network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				} else {
					network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
		} else {
			canvas.displayTextManager.HideDisplayTexts();
		}
	}

	void OnMouseExit() {
		canvas.displayTextManager.HideDisplayTexts();
	}

	private void Sit(Network_Player player) {
		currentSittingPlayer = player;
		currentSittingPlayer.transform.position = sitTransform.position;
		currentSittingPlayer.transform.rotation = sitTransform.rotation;
		currentSittingPlayer.PlayerNetworkManager.currentChair = this;

		if (currentSittingPlayer.IsLocalPlayer) {
			currentSittingPlayer.Controller.enabled = false;
			currentSittingPlayer.PlayerItemManager.SelectUsable(null);
			// IsBusy is static, so while it is set the sit prompt of every chair is hidden, until
			// Stand clears it.
			PlayerItemManager.IsBusy = true;
			canStand = false;
			CancelInvoke("ResetStand");
			Invoke("ResetStand", 0.2f);
		} else {
			currentSittingPlayer.Animator.anim.SetBool("Sitting", true);
		}
	}

	/// <summary>
	/// Requires an occupant, so callers check Occupied first. Only the local player gets
	/// controller, busy flag and hotbar selection back; a remote player just has the sitting
	/// animation cleared.
	/// </summary>
	public void Stand() {
		if (currentSittingPlayer.IsLocalPlayer) {
			currentSittingPlayer.Controller.enabled = true;
			PlayerItemManager.IsBusy = false;
			canStand = false;
			currentSittingPlayer.Inventory.hotbar.ReselectCurrentSlot();
		} else {
			currentSittingPlayer.Animator.anim.SetBool("Sitting", false);
		}
		currentSittingPlayer.PlayerNetworkManager.currentChair = null;
		currentSittingPlayer = null;
	}

	private void ResetStand() {
		canStand = true;
	}

	public override RGD Serialize_Save() {
		return new RGD_Block(RGDType.Block, GetComponent<Block>());
	}

	public override void Serialize_Create() {
		base.Serialize_Create();
		if (Occupied) {
			// Adds the occupant's SteamID, so the receiver of the creation data seats the same
			// player.
			AddMessage(new Message_NetworkBehaviour_SteamID(Messages.Chair_Create, this, currentSittingPlayer.steamID));
		}
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID) {
		switch (msg.type) {
			case Messages.Chair_Create: {
				if (network == null) { network = ComponentManager<Dravelin_Network>.Value; }
				Message_NetworkBehaviour_SteamID msg_chairSit_create = (msg as Message_NetworkBehaviour_SteamID);
				Network_Player player = network.GetPlayerFromID(msg_chairSit_create.SteamID);
				// An unknown SteamID is ignored and the chair stays free.
				if (player != null) {
					Sit(player);
				}
				return false;
			}
			case Messages.Chair_Sit: {
				// A request for a taken chair is refused with false, so of two requests the first
				// one handled keeps the chair.
				if (Occupied) { return false; }
				Message_NetworkBehaviour_SteamID msg_chairSit = (msg as Message_NetworkBehaviour_SteamID);
				Network_Player player_sit = network.GetPlayerFromID(msg_chairSit.SteamID);
				if (player_sit != null) {
					Sit(player_sit);
					return true;
				}
				return false;
			}
			case Messages.Chair_Stand: {
				if (Occupied) { Stand(); return true; }
				return false;
			}
		}
		return false;
	}
}
