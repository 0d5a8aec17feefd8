using System;
using UnityEngine;

/// <summary>
/// The local player's movement and animation state, sent each network tick. The position is local
/// to the raft when raftAsParent is set.
/// </summary>
[Serializable]
public class Message_Player_Update : Message_NetworkBehaviour
{
    public float animVelocityX, animVelocityY, animVelocityZ, animVelocityW;
    public float posX, posY, posZ;
    public float rotX, rotY;
    public ControllerType controllerType;
    public bool raftAsParent;
    public bool justLanded;
    public bool animHammerAxeHit, animHookThrow, animHookInHand, animCrouching;
    public string[] anim_triggers;

    public Message_Player_Update(Messages type, Network_Player player) : base(type, player)
    {
        PlayerAnimator animator = player.Animator;
        PersonController controller = player.Controller;

        Vector4 velocity = animator.animTargetVelocity;
        animVelocityX = velocity.x;
        animVelocityY = velocity.y;
        animVelocityZ = velocity.z;
        animVelocityW = velocity.w;

        raftAsParent = controller.HasRaftAsParent;
        Vector3 position = raftAsParent ? player.transform.localPosition : player.transform.position;
        posX = position.x;
        posY = position.y;
        posZ = position.z;
        rotX = player.playerPivot.eulerAngles.x;
        rotY = player.transform.eulerAngles.y;

        controllerType = controller.controllerType;
        animHammerAxeHit = animator.anim.GetBool("ItemHit");
        animHookThrow = animator.anim.GetBool("HookThrow");
        animHookInHand = animator.anim.GetBool("HookInHand");
        animCrouching = controller.crouching;

        // Landing and triggers are events: each goes out in one message only.
        justLanded = controller.justLanded;
        controller.justLanded = false;
        anim_triggers = animator.networkAnimTriggers.ToArray();
        animator.networkAnimTriggers.Clear();
    }
}
