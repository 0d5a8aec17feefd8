/*
 * Drives a bow: the local player charges with RMB while Arrow_Stone items remain and fires with
 * LMB, and each shot is replicated as a physics initialize message. The host spawns the arrow
 * through Shoot and relays the message. A client sends the message with zero indices, and
 * Shoot(msg) on the host replaces them with fresh ones. Shoot(position, ...) takes a pooled arrow,
 * launches it and tracks it as a pickup, and the local shooter also loses one arrow and one
 * durability. ResetLoadArrow gates firing through canLoadArrow, and remote copies mirror the
 * owner's draw pose through OnNetworkProperties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using Sirenix.OdinInspector;
using FMODUnity;

public class Bow : UsableTool
{
    /// <summary>
    /// Bow settings
    /// </summary>
    [SerializeField][Title("Bow settings")] private Animator bowAnimator = null;
    [SerializeField] private Arrow arrowPrefab = null;
    [SerializeField] private ChargeMeter chargeMeter = null;
    [SerializeField] private Transform shootPoint = null;
    [SerializeField] private Transform leftHandArrowParent = null;
    [SerializeField] private GameObject arrowModel = null;
    [SerializeField]
    [Title("FMOD")]
    private StudioEventEmitter emitter_drawBow = null;
    [SerializeField] private StudioEventEmitter emitter_fireBow = null;

    /// <summary>
    /// Full cooldown after a shot: the nocked arrow model is hidden for the first half and shown
    /// for the second.
    /// </summary>
    [SerializeField] private float delayBetweenShots = 1f;
    /// <summary>
    /// Added as a flat world-up component that is not scaled by the charge.
    /// </summary>
    [SerializeField] private float shootUpwardsModifier = 1f;
    /// <summary>
    /// False from a shot until ResetLoadArrow finishes; while false it blocks charging and hides
    /// the draw pose.
    /// </summary>
    private bool canLoadArrow = true;

    private Network_Host hostNetwork = null;
    private CanvasHelper canvas = null;
    private PoolManager poolManager = null;

    protected override void Start()
    {
        base.Start();

        /// Set references
        hostNetwork = ComponentManager<Network_Host>.Value;
        canvas = ComponentManager<CanvasHelper>.Value;
        poolManager = ComponentManager<PoolManager>.Value;

        // Remote copies hold the arrow in the left hand and follow the owner's draw state from
        // network updates, while the local player's arrow model is driven by Update.
        if (!playerNetwork.IsLocalPlayer)
        {
            arrowModel.transform.SetParent(leftHandArrowParent);
            arrowModel.transform.localPosition = arrowModel.transform.localEulerAngles = Vector3.zero;
            arrowModel.transform.localScale = Vector3.one;
            arrowModel.gameObject.SetActive(true);

            playerNetwork.Animator.Action_OnDeSerializeNetworkProperties += OnNetworkProperties;
        }
    }
    private void Update()
    {
        if (playerNetwork.IsLocalPlayer)
        {
            /// If we are not allowed to do stuff right now, reset the reloading
            if (CanvasHelper.ActiveMenu != MenuType.None)
            {
                // Opening a menu in mid-draw frees the player and drops the charge instead of
                // leaving both stuck.
                if (chargeMeter.ChargeNormal != 0)
                {
                    PlayerItemManager.IsBusy = false;
                    ResetBow();
                }
                return;
            }

            // With no Arrow_Stone left, any draw is cancelled, the arrow is hidden and input is
            // skipped.
            if (playerNetwork.Inventory.GetItemCount("Arrow_Stone") == 0)
            {
                ResetBow();
                if (arrowModel.activeSelf)
                {
                    arrowModel.SetActive(false);
                }
                return;
            }
            else if (!arrowModel.activeSelf && canLoadArrow)
            {
                arrowModel.SetActive(true);
            }

            /// Charge the arrow
            if (MyInput.GetButton("RMB") && canLoadArrow)
            {
                // The draw sound starts only on the first frame of a draw, because IsBusy is still
                // false at that point and is set just below.
                if (!emitter_drawBow.IsPlaying() && !PlayerItemManager.IsBusy)
                    emitter_drawBow.Play();

                PlayerItemManager.IsBusy = true;
                chargeMeter.Charge();
                canvas.SetLoadCircle(chargeMeter.ChargeNormal);

                // LMB fires only during an RMB draw.
                if (MyInput.GetButtonDown("LMB"))
                {
                    canLoadArrow = false;
                    StartCoroutine(ResetLoadArrow(delayBetweenShots));

                    /// Begin the shooting
                    bowAnimator.SetTrigger("ItemHitTrigger");
                    playerNetwork.Animator.anim.SetTrigger("ItemHitTrigger");

                    Vector3 pos = shootPoint.position;
                    // Example: shootForce 100 and charge 0.4 give forward*40 +
                    // up*shootUpwardsModifier.
                    Vector3 dir = (playerNetwork.Camera.transform.forward * (arrowPrefab.shootForce * chargeMeter.ChargeNormal)) + (Vector3.up * shootUpwardsModifier);

                    // Only the host draws indices; a client sends 0 for both.
                    uint objIndex = Dravelin_Network.IsHost ? SaveAndLoad.GetUniqueObjectIndex() : 0;
                    uint behaviourIndex = Dravelin_Network.IsHost ? NetworkUpdateManager.GetUniqueBehaviourIndex() : 0;

                    var msg = new Message_NetworkBehaviour_Physics_Initialize(Messages.Bow_Shoot, playerNetwork, pos, dir, playerNetwork.Controller.HasRaftAsParent, objIndex, behaviourIndex);
                    if (Dravelin_Network.IsHost)
                    {
                        // Shoot(msg) draws new indices on the host and writes them into msg, so
                        // the RPC that follows relays the indices the arrow actually got.
                        Shoot(msg);
                        playerNetwork.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliableWithBuffering, NetworkChannel.Channel_Game);
                    }
                    else
                        playerNetwork.SendP2P(msg, EP2PSend.k_EP2PSendReliableWithBuffering, NetworkChannel.Channel_Game);

                    // The draw ends with the shot, while canLoadArrow stays false until the
                    // cooldown ends.
                    PlayerItemManager.IsBusy = false;
                    chargeMeter.Reset();
                    canvas.SetLoadCircle(false);
                }
            }
            else if (chargeMeter.ChargeNormal != 0)
            {
                PlayerItemManager.IsBusy = false;
                ResetBow();
                if (arrowModel.activeSelf)
                {
                    arrowModel.SetActive(false);
                }
            }

            // The draw pose shows only while charged and able to load, on both the bow and player
            // animators.
            bool showDrawPose = chargeMeter.ChargeNormal != 0 && canLoadArrow;
            bowAnimator.SetBool("ItemHit", showDrawPose);
            playerNetwork.Animator.anim.SetBool("ItemHit", showDrawPose);
        }
    }
    protected override void OnToolSelect()
    {
        base.OnToolSelect();
        // Filled from the parents if still null before the remote check below.
        if (playerNetwork == null)
            playerNetwork = GetComponentInParent<Network_Player>();
        if (playerNetwork != null)
        {
            if (!playerNetwork.IsLocalPlayer)
                arrowModel.SetActive(true);
        }
           
    }
    protected override void OnToolDeSelect()
    {
        base.OnToolDeSelect();
        if (playerNetwork == null)
            playerNetwork = GetComponentInParent<Network_Player>();
        
        /// Reset bow
        ResetBow();
        // Stopping coroutines can cut ResetLoadArrow short, so canLoadArrow is set back to true
        // here by hand.
        StopAllCoroutines();
        canLoadArrow = true;
        arrowModel.SetActive(false);
        
    }
    /// <summary>
    /// On the host the indices are replaced before spawning. Remote shooters also play the fire
    /// trigger and start the cooldown, so their arrow model hides and reappears as the owner's
    /// does.
    /// </summary>
    public bool Shoot(Message_NetworkBehaviour_Physics_Initialize msg)
    {
        if (Dravelin_Network.IsHost)
        {
            msg.physicsObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
            msg.physicsBehaviourIndex = NetworkUpdateManager.GetUniqueBehaviourIndex();
        }

        bool result = Shoot(msg.position.Value, msg.force.Value, msg.parentedToRaft, msg.physicsObjectIndex, msg.physicsBehaviourIndex);
        if (result && !playerNetwork.IsLocalPlayer)
        {
            bowAnimator.SetTrigger("ItemHitTrigger");
            playerNetwork.Animator.anim.SetTrigger("ItemHitTrigger");
            StartCoroutine(ResetLoadArrow(delayBetweenShots));
        }
        
        return result;
    }
    /// <summary>
    /// Returns false when the pool yields no Arrow_Stone object or the object lacks an Arrow, and
    /// in that case nothing is consumed.
    /// </summary>
    public bool Shoot(Vector3 position, Vector3 direction, bool parentedToRaft, uint objectIndex, uint behaviourIndex)
    {
        // Instantiate arrow
        var go = poolManager.GetObject("Arrow_Stone", false, 0);
        if (go == null)
            return false;
        var arrow = go.GetComponent<Arrow>();
        if (arrow == null)
            return false;
        
        arrow.transform.position = shootPoint.position;
        // The arrow is placed at this bow's shootPoint and faces along the force vector.
        arrow.transform.rotation = Quaternion.LookRotation(direction);

        // The pickup item gets the same object index as the arrow.
        arrow.ObjectIndex = arrow.pickupItem.ObjectIndex = objectIndex;
        arrow.BehaviourIndex = behaviourIndex;

        // Raft shots are parented under the parent of the buoyancy pivot.
        if (parentedToRaft)
            arrow.transform.SetParent(SingletonGeneric<GameManager>.Singleton.buoyancyPivot.parent);

        arrow.gameObject.SetActive(true);
        arrow.Shoot(direction, playerNetwork);

        // Ammo and durability are spent only on the owner's side.
        if (playerNetwork.IsLocalPlayer)
        {
            playerNetwork.Inventory.RemoveDurabillityFromHotSlot(1);
            playerNetwork.Inventory.RemoveItem("Arrow_Stone", 1);
        }

        PickupObjectManager.StartTrackingPickup(arrow.pickupItem);
        emitter_fireBow.Play();
        return true;
    }
    
    /// <summary>
    /// Remote side only: the owner's draw state arrives in animHammerAxeHit, and the draw sound
    /// plays on its change from false to true.
    /// </summary>
    private void OnNetworkProperties(Message_Player_Update msg)
    {
        if (!playerNetwork.IsLocalPlayer)
        {
            bool prevState = bowAnimator.GetBool("ItemHit");
            bowAnimator.SetBool("ItemHit", msg.animHammerAxeHit);
            if (!prevState && msg.animHammerAxeHit)
                if (!emitter_drawBow.IsPlaying())
                    emitter_drawBow.Play();
        }
    }

    /// <summary>
    /// Example: delayBetweenShots 1 hides the arrow for 0.5 s, shows it for 0.5 s, then allows
    /// loading again.
    /// </summary>
    private IEnumerator ResetLoadArrow(float timeDelay)
    {
        arrowModel.SetActive(false);
        yield return new WaitForSeconds(timeDelay / 2);
        
        arrowModel.SetActive(true);
        yield return new WaitForSeconds(timeDelay / 2);
        
        canLoadArrow = true;
    }
    /// <summary>
    /// Clears the draw bool and any pending fire trigger on both animators, but resets the meter
    /// and load circle only for the local player with charge left.
    /// </summary>
    private void ResetBow()
    {
        bowAnimator.SetBool("ItemHit", false);
        playerNetwork.Animator.anim.SetBool("ItemHit", false);

        bowAnimator.ResetTrigger("ItemHitTrigger");
        playerNetwork.Animator.anim.ResetTrigger("ItemHitTrigger");

        if (playerNetwork.IsLocalPlayer && chargeMeter.ChargeNormal != 0)
        {
            chargeMeter.Reset();
            canvas.SetLoadCircle(false);
        }
    }
}
