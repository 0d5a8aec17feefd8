/*
 * Drives a player's Animator from local calls and network updates. Velocity from the network is
 * stored as a target and eased toward each frame, then written to four float parameters.
 * SetAnimation reads a PlayerAnimation enum name as either an item-index switch or a named
 * trigger, and it records triggers in networkAnimTriggers. A Triggering flag is cleared
 * automatically after maxTriggerTime seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PlayerAnimator : MonoBehaviour
{
    public Action<Message_Player_Update> Action_OnDeSerializeNetworkProperties;

    public Animator anim;
    public RuntimeAnimatorController fpController;
    private int selectedIndex;
    [Range(0, 15), SerializeField]
    private float networkVelocityLerpSpeed = 9;

    [HideInInspector]
    public Vector4 animVelocity, animTargetVelocity;

    //Anim utilities
    private float triggeringTimer;
    [SerializeField]
    private float maxTriggerTime = 3;
    [HideInInspector]
    public List<string> networkAnimTriggers = new List<string>();

    private void Update()
    {
        //Take the velocity from network and slowly interpolate player movement to it
        animVelocity = Vector4.Lerp(animVelocity, animTargetVelocity, Time.deltaTime * networkVelocityLerpSpeed);

        // The lerp factor is deltaTime times the speed. For example, 0.016 × 9 ≈ 0.14 of the
        // remaining gap is closed each frame.
        anim.SetFloat("VelocityX", animVelocity.x);
        anim.SetFloat("VelocityY", animVelocity.y);
        anim.SetFloat("VelocityZ", animVelocity.z);
        anim.SetFloat("VelocityW", animVelocity.w);

        // Triggering times out: once it has been on for maxTriggerTime seconds, StopTriggering
        // clears it. The timer resets whenever the flag is off.
        if (anim.GetBool("Triggering"))
        {
            triggeringTimer += Time.deltaTime;
            if (triggeringTimer >= maxTriggerTime)
            {
                StopTriggering();
                triggeringTimer = 0;
            }
        }
        else
            triggeringTimer = 0;
    }

    public void SetAnimation(PlayerAnimation animation, bool triggering = false)
    {
        SetAnimation(animation, false, triggering);
    }
    public void SetAnimation(PlayerAnimation animation, bool overrideIndex, bool triggering)
    {
        // The enum name carries the action. Index_<n>_<x> selects item index n, and Trigger_<name>
        // fires that trigger. Any other shape does nothing, and a non-numeric n makes int.Parse
        // throw.
        string[] split = animation.ToString().Split('_');
        if (split.Length == 0)
            return;

        string kind = split[0];
        if (kind == "Index" && split.Length == 3)
        {
            int index = int.Parse(split[1]);
            SetAnimationIndex(index, overrideIndex);
        }
        else if (kind == "Trigger" && split.Length == 2)
        {
            string trigger = split[1];
            anim.SetTrigger(trigger);
            // Each trigger name is stored once, and duplicates are skipped.
            if (!networkAnimTriggers.Contains(trigger))
                networkAnimTriggers.Add(trigger);
            if (triggering)
                anim.SetBool("Triggering", triggering);
        }
    }

    private void SetAnimationIndex(int index, bool overrideIndex)
    {
        // Without overrideIndex, choosing the index already selected returns early, so Switch is
        // not fired again.
        if (!overrideIndex)
            if (selectedIndex == index)
                return;

        selectedIndex = index;
        anim.SetInteger("ItemID", selectedIndex);
        anim.SetTrigger("Switch");
    }

    public void SetNetworkProperties(Message_Player_Update msg)
    {
        SetAnimVelocity(new Vector4(msg.animVelocityX, msg.animVelocityY, msg.animVelocityZ, msg.animVelocityW));
        anim.SetBool("ItemHit", msg.animHammerAxeHit);
        anim.SetBool("HookThrow", msg.animHookThrow);
        anim.SetBool("HookInHand", msg.animHookInHand);
        anim.SetBool("Crouching", msg.animCrouching);

        // Triggers that arrive from the network fire directly and are not added to
        // networkAnimTriggers.
        foreach (string trigger in msg.anim_triggers)
            anim.SetTrigger(trigger);

        // Subscribers receive the message after its properties have been applied.
        if (Action_OnDeSerializeNetworkProperties != null)
            Action_OnDeSerializeNetworkProperties(msg);
    }

    public void SetAnimVelocity(Vector4 velocity)
    {
        animTargetVelocity = velocity;
    }

    public void StopTriggering()
    {
        anim.SetBool("Triggering", false);
        // Also clears any pending PointPlace and Plant triggers.
        anim.ResetTrigger("PointPlace");
        anim.ResetTrigger("Plant");
    }
}
