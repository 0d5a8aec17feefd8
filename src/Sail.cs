/*
 * Controls a sail block that opens, closes and turns around its local Y axis, with the host
 * holding authority. The host applies opening, closing and rotation itself and sends the result to
 * the others by RPC, while clients only send requests to the host. Remote clients never rotate the
 * sail directly: they store the local yaw that the host reports and ease toward it in Update.
 * Every placed sail is listed in the static AllSails, which is emptied when a scene load starts.
 * CalculateForceMultiplier derives a strength factor from the world yaw compared against two angle
 * ranges.
 */
using FMODUnity;
using Sirenix.OdinInspector;
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sail : MonoBehaviour_Network, SceneEventInterface
{
	[SerializeField]
	private Animator animator;

	[SerializeField]
	private Transform rotationTransform;

	[SerializeField]
	private float force;

	/// <summary>
	/// Given in world yaw degrees; CalculateForceMultiplier counts the sail as backward when its
	/// yaw lies strictly inside this range.
	/// </summary>
	[SerializeField]
	private Interval_Float backwardAngle;

	/// <summary>
	/// Counts the sail as forward when its yaw lies outside this range, below minValue or above
	/// maxValue.
	/// </summary>
	[SerializeField]
	private Interval_Float forwardAngle;

	[ReadOnly]
	public bool open;

	[ReadOnly]
	public float forceMultiplier;

	[ReadOnly]
	public bool lookingBakward;

	[ReadOnly]
	public bool lookingForward;

	[SerializeField]
	[Title("FMOD")]
	[EventRef]
	private string eventRef_SetSail;

	[SerializeField]
	private StudioEventEmitter eventEmitter_sailFlap;

	/// <summary>
	/// Static and shared by all sails; it is filled in OnBlockPlaced and emptied in OnDestroy and
	/// when a scene load starts.
	/// </summary>
	public static List<Sail> AllSails = new List<Sail>();

	private Raft raft;

	private CanvasHelper canvas;

	private Dravelin_Network network;

	private Network_Player localPlayer;

	private IEnumerator rotationCoroutine;

	/// <summary>
	/// Used only on non-hosts, where Sail_Rotate messages set it as the absolute local yaw to ease
	/// toward.
	/// </summary>
	private float targetLocalEulerY;

	[SerializeField]
	private float remoteClientLerpSpeed = 2f;

	public float LocalRotation
	{
		get
		{
			return rotationTransform.localEulerAngles.y;
		}
	}

	private void Start()
	{
		raft = ComponentManager<Raft>.Value;
		canvas = ComponentManager<CanvasHelper>.Value;
		network = ComponentManager<Dravelin_Network>.Value;
		localPlayer = ComponentManager<Network_Player>.Value;
	}

	private void OnBlockPlaced()
	{
		if (!AllSails.Contains(this))
		{
			AllSails.Add(this);
		}
	}

	private void OnDestroy()
	{
		if (AllSails != null && AllSails.Contains(this))
		{
			AllSails.Remove(this);
		}
	}

	public void OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.LoadingSceneStarted)
		{
			AllSails.Clear();
		}
	}

	private void OnMouseOver()
	{
		if (Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance) && CanvasHelper.ActiveMenu == MenuType.None)
		{
			if (!open)
			{
				canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Open"), MyInput.Keybinds["Interact"].MainKey);
			}
			else
			{
				canvas.displayTextManager.ShowText(Helper.GetTerm("Game/RotateSmooth2"), MyInput.Keybinds["Rotate"].MainKey);
			}
			if (MyInput.GetButtonDown("Interact"))
			{
				// The message type is chosen from the current state, so an open sail sends
				// Sail_Close.
				Message_NetworkBehaviour message = new Message_NetworkBehaviour(open ? Messages.Sail_Close : Messages.Sail_Open, this);
				if (Dravelin_Network.IsHost)
				{
					if (open)
					{
						Close();
					}
					else
					{
						Open();
					}
					network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
				else
				{
					network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
			// Holding Rotate turns off mouse look so that mouse X turns the sail instead;
			// releasing the key or OnMouseExit turns it back on.
			if (MyInput.GetButtonDown("Rotate"))
			{
				localPlayer.PlayerScript.SetMouseLookScripts(false);
			}
			if (MyInput.GetButtonUp("Rotate"))
			{
				localPlayer.PlayerScript.SetMouseLookScripts(true);
			}
			if (MyInput.GetButton("Rotate"))
			{
				// The raw axis value is used as degrees: the host rotates by it at once, while a
				// client sends it as a delta and the host applies it in Deserialize.
				float mouseX = Input.GetAxis("Mouse X");
				if (Dravelin_Network.IsHost)
				{
					Rotate(mouseX);
					return;
				}
				// Sent reliably on every frame that the key is held.
				network.SendP2P(network.HostID, new Message_Sail_Rotate(Messages.Sail_Rotate, this, mouseX), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
		else
		{
			canvas.displayTextManager.HideDisplayTexts();
		}
	}

	private void OnMouseExit()
	{
		localPlayer.PlayerScript.SetMouseLookScripts(true);
		canvas.displayTextManager.HideDisplayTexts();
	}

	private void Update()
	{
		if (!Dravelin_Network.IsHost)
		{
			Vector3 localEulerAngles = rotationTransform.localEulerAngles;
			// Uses the raw difference, so 359 against 1 counts as 358 and takes the lerp branch,
			// where LerpAngle moves the short way across the 2 degree gap; any gap under 1 degree
			// snaps to the target.
			float angleDifference = Mathf.Abs(localEulerAngles.y - targetLocalEulerY);
			if (angleDifference < 1f)
			{
				localEulerAngles.y = targetLocalEulerY;
			}
			else
			{
				// Each frame covers deltaTime times the speed of the remaining gap: at 60 fps with
				// speed 2, that is about 3.3 percent.
				localEulerAngles.y = Mathf.LerpAngle(localEulerAngles.y, targetLocalEulerY, Time.deltaTime * remoteClientLerpSpeed);
			}
			rotationTransform.localEulerAngles = localEulerAngles;
		}
	}

	public Vector3 GetNormalizedDirection()
	{
		// Turns world yaw into a flat XZ direction: 0 degrees gives (0,0,1) and 90 gives (1,0,0).
		float yawRadians = rotationTransform.eulerAngles.y * Mathf.Deg2Rad;
		return new Vector3(Mathf.Sin(yawRadians), 0f, Mathf.Cos(yawRadians)).normalized;
	}

	public void SetRotation(float localEulerY)
	{
		Vector3 localEulerAngles = rotationTransform.localEulerAngles;
		localEulerAngles.y = localEulerY;
		rotationTransform.localEulerAngles = localEulerAngles;
	}

	public void Open()
	{
		open = true;
		animator.SetBool("SailDown", open);
		eventEmitter_sailFlap.Play();
		RuntimeManager.PlayOneShot(eventRef_SetSail, transform.position);
	}

	private void Close()
	{
		open = false;
		animator.SetBool("SailDown", open);
		eventEmitter_sailFlap.Stop();
		RuntimeManager.PlayOneShot(eventRef_SetSail, transform.position);
	}

	private void CalculateForceMultiplier()
	{
		if (rotationTransform == null)
		{
			forceMultiplier = 0f;
			return;
		}
		float yaw = rotationTransform.eulerAngles.y;
		lookingBakward = (yaw < backwardAngle.maxValue && yaw > backwardAngle.minValue);
		lookingForward = (yaw > forwardAngle.maxValue || yaw < forwardAngle.minValue);
		// The forward check wins over the backward one: 0.2 when forward, 0.75 when backward, and
		// full force otherwise.
		if (lookingForward)
		{
			forceMultiplier = 0.2f;
		}
		else if (lookingBakward)
		{
			forceMultiplier = 0.75f;
		}
		else
		{
			forceMultiplier = 1f;
		}
	}

	private void Rotate(float degree)
	{
		rotationTransform.Rotate(rotationTransform.up, degree);
		if (Dravelin_Network.IsHost)
		{
			// Broadcasts the resulting absolute local yaw rather than the delta, so clients can
			// converge on the same value.
			network.RPC(new Message_Sail_Rotate(Messages.Sail_Rotate, this, rotationTransform.localEulerAngles.y), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public override RGD Serialize_Save()
	{
		return new RGD_Sail(RGDType.Block_Sail, this);
	}

	public override void Serialize_Create()
	{
		AddMessage(new Message_Sail_Create(Messages.Sail_Create, this, this));
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		// Fetched here in case Deserialize runs before Start has assigned it.
		if (network == null)
		{
			network = ComponentManager<Dravelin_Network>.Value;
		}
		switch (msg.type)
		{
		case Messages.Sail_Create:
		{
			Message_Sail_Create msgCreate = msg as Message_Sail_Create;
			msgCreate.rgdSail.RestoreSail(this);
			break;
		}
		// Open and Close return true, while Create and Rotate fall through and return false.
		case Messages.Sail_Open:
			Open();
			return true;
		case Messages.Sail_Close:
			Close();
			return true;
		case Messages.Sail_Rotate:
		{
			Message_Sail_Rotate msgRotate = msg as Message_Sail_Rotate;
			// The host treats the value as a delta to apply; clients treat it as the absolute yaw
			// to ease toward.
			if (Dravelin_Network.IsHost)
			{
				Rotate(msgRotate.rotationDegree);
			}
			else
			{
				targetLocalEulerY = msgRotate.rotationDegree;
			}
			break;
		}
		}
		return false;
	}
}
