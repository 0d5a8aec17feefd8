using System;
using Steamworks;
using UnityEngine;

/// <summary>
/// A held object the local player throws by holding LMB to charge and releasing it. Every copy of
/// the player flies it; dropping below the water surface raises the water-hit event, and hitting
/// something solid first brings it back to the hand.
/// </summary>
public class Throwable : MonoBehaviour
{
    [SerializeField] private Transform throwableObjectTransform;
    public Rigidbody throwableObjectBody;
    public WaterFloatDravelin2 waterFloat;
    public Collider throwablePhysicsCollider;
    public bool setThrowableToSurface = true;

    [SerializeField] private ChargeMeter chargeMeter = new ChargeMeter();
    [SerializeField] private float throwForce = 10f;
    [SerializeField] private float throwCooldown = 0.5f;

    private Action onThrow;
    private Action onWaterHit;
    private Network_Player playerNetwork;
    private Transform holdParent;

    public Transform throwableObject { get => throwableObjectTransform; set => throwableObjectTransform = value; }
    public bool CanThrow { get; set; } = true;
    public bool InHand { get; private set; } = true;
    public bool InWater { get; private set; }

    private void Awake()
    {
        holdParent = throwableObject.parent;
    }

    private void Start()
    {
        playerNetwork = GetComponentInParent<Network_Player>();
    }

    private void Update()
    {
        if (!playerNetwork.IsLocalPlayer)
            return;

        if (!InHand)
        {
            if (!InWater)
                LookForWaterHitRemoteClient();
            return;
        }

        if (!CanThrow || CanvasHelper.ActiveMenu != MenuType.None)
        {
            chargeMeter.Reset();
        }
        else if (MyInput.GetButton("LMB"))
        {
            chargeMeter.Charge();
        }
        else if (MyInput.GetButtonUp("LMB") && chargeMeter.ChargeNormal > 0f)
        {
            Vector3 force = playerNetwork.CameraTransform.forward * (throwForce * chargeMeter.ChargeNormal);
            chargeMeter.Reset();

            Message_Throw message = new Message_Throw(Messages.ThrowableThrow, playerNetwork, force);
            if (Dravelin_Network.IsHost)
                playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            else
                playerNetwork.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

            Throw(force);
        }
    }

    public void SubscribeToThrowEvent(Action action)
    {
        onThrow += action;
    }

    public void SubscribeToWaterHitEvent(Action action)
    {
        onWaterHit += action;
    }

    public void Throw(Vector3 force)
    {
        InHand = false;
        InWater = false;
        CanThrow = false;

        throwableObject.SetParent(null);
        throwableObjectBody.isKinematic = false;
        throwableObjectBody.AddForce(force, ForceMode.Impulse);
        waterFloat.setToSurface = false;

        onThrow?.Invoke();
    }

    /// <summary>
    /// Also what the local copy runs while the object flies.
    /// </summary>
    public void LookForWaterHitRemoteClient()
    {
        if (throwableObject.position.y >= waterFloat.PrevYPos)
            return;

        InWater = true;
        waterFloat.setToSurface = setThrowableToSurface;
        onWaterHit?.Invoke();
    }

    /// <summary>
    /// Puts the object back in the hand; resetTransform also moves it to the hold point.
    /// </summary>
    public void PickupThrowable(bool resetTransform)
    {
        InHand = true;
        InWater = false;
        throwableObjectBody.isKinematic = true;
        waterFloat.setToSurface = false;

        if (resetTransform)
        {
            throwableObject.SetParent(holdParent);
            throwableObject.localPosition = Vector3.zero;
            throwableObject.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Blocks throwing for throwCooldown seconds, so the click that threw cannot throw the next one.
    /// </summary>
    public void ResetCanThrow()
    {
        CanThrow = false;
        CancelInvoke(nameof(AllowThrow));
        Invoke(nameof(AllowThrow), throwCooldown);
    }

    private void AllowThrow()
    {
        CanThrow = true;
    }

    public void OnThrowablePhysicsImpact(Collision collision)
    {
        if (InHand || InWater || collision.transform.GetComponentInParent<Network_Player>() == playerNetwork)
            return;

        PickupThrowable(true);
        ResetCanThrow();
    }
}
