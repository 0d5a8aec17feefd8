/*
 * Lets a placed bed hold one sleeping player at a time and gives other systems its respawn point
 * and overnight stat values. OnFinishedPlacement registers the bed with BedManager, and OnDestroy
 * removes it and releases any occupant. AttachPlayer and DettachPlayer work as a pair. The bed is
 * Busy exactly while currentPlayer is set, and each method returns at once if the bed is already
 * in the state it would produce. Input, mouse look, item use and the move to the respawn point
 * apply only to the local player; the sleeping flag and animation apply to every player.
 */
using UnityEngine;
using Steamworks;

public class Bed : Block
{
    [Header("Animation settings")]
    [SerializeField]
    private int animationItemID;

    [SerializeField]
    [Header("Respawn settings")]
    private Transform respawnPoint;

    [SerializeField]
    private Transform sleepPoint;

    /// <summary>
    /// The occupant, or null when the bed is free; Busy is derived from it.
    /// </summary>
    private Network_Player currentPlayer;

    [SerializeField]
    [Range(1.0f, 100.0f)]
    private float healthPercentage = 50.0f;

    [SerializeField]
    [Range(1.0f, 100.0f)]
    private float hungerPercentage = 50.0f;

    [SerializeField]
    [Range(1.0f, 100.0f)]
    private float thirstPercentage = 50.0f;

    [SerializeField]
    [Range(0.0f, 100.0f)]
    [Header("Regen settings/night")]
    private float healthRegen = 0.6f;

    [SerializeField]
    [Range(0.0f, 100.0f)]
    private float hungerDecay = 0.6f;

    [SerializeField]
    [Range(0.0f, 100.0f)]
    private float thirstDecay = 0.6f;

    /// <summary>
    /// Turns the inspector percentage into a fraction: the default 50 gives 0.5, and the allowed
    /// range of 1 to 100 gives 0.01 to 1.
    /// </summary>
    public float HealthRespawnPercentage => healthPercentage / 100.0f;
    public float HungerRespawnPercentage => hungerPercentage / 100.0f;
    public float ThirstRespawnPercentage => thirstPercentage / 100.0f;

    public float HealthRegen => healthRegen;
    public float HungerDecay => hungerDecay;
    public float ThirstDecay => thirstDecay;
    public int AnimationItemID => animationItemID;
    public Transform RespawnPoint => respawnPoint;
    public bool Busy => currentPlayer != null;

    private void OnDestroy()
    {
        BedManager.RemoveBed(this);

        // Releases the occupant so they are not left parented, frozen and in the sleeping
        // animation on a bed that no longer exists.
        if (Busy)
        {
            DettachPlayer();
        }
    }

    public override void OnFinishedPlacement()
    {
        base.OnFinishedPlacement();

        BedManager.AddBed(this);
    }

    public void AttachPlayer(Network_Player player)
    {
        if (Busy) { return; }

        currentPlayer = player;

        //the player and his scripts
        if (player.IsLocalPlayer)
        {
            PlayerItemManager.IsBusy = true;

            // The controller is forced to ground mode and then disabled; DettachPlayer enables it
            // again but does not change its type.
            currentPlayer.Controller.SwitchControllerType(ControllerType.Ground);

            currentPlayer.Controller.enabled = false;

            currentPlayer.PlayerScript.SetMouseLookScripts(false);

            // Null deselects the held item; DettachPlayer restores it by reselecting the current
            // hotbar slot.
            currentPlayer.PlayerItemManager.SelectUsable(null);

            currentPlayer.cameraBobAnimator.SetBool("InWater", false);
            currentPlayer.cameraBobAnimator.SetFloat("Speed", 0.0f);
        }

        currentPlayer.BedComponent.Sleeping = true;

        currentPlayer.Animator.anim.SetInteger("BedID", AnimationItemID);

        //start sleeping animation
        currentPlayer.Animator.anim.SetBool("Sleeping", true);

        //attach player to bed
        currentPlayer.transform.SetParent(GameManager.Singleton.lockedPivot);
        // The player is parented to the shared locked pivot before the sleep point's world
        // position and rotation are copied. The pivot's local angles are zeroed so the body lines
        // up with the sleep point.
        currentPlayer.transform.position = sleepPoint.position;
        currentPlayer.transform.rotation = sleepPoint.rotation;
        currentPlayer.playerPivot.localEulerAngles = Vector3.zero;
    }

    public void DettachPlayer()
    {
        if (!Busy) { return; }

        currentPlayer.BedComponent.Sleeping = false;

        currentPlayer.Animator.anim.SetBool("Sleeping", false);

        //remove collider beneath player to prevent issues
        currentPlayer.PlayerScript.incapacitatedCollider.enabled = false;

        currentPlayer.Controller.enabled = true;

        //the player and his scripts
        if (currentPlayer.IsLocalPlayer)
        {
            PlayerItemManager.IsBusy = false;

            currentPlayer.PlayerScript.SetMouseLookScripts(true);

            //detach player from bed
            currentPlayer.transform.position = RespawnPoint.position;

            // Runs after the move to RespawnPoint, so any overlap at the new position is dealt
            // with there.
            currentPlayer.PlayerScript.MakeUnStuck();

            //refresh the animation
            currentPlayer.Inventory.hotbar.ReselectCurrentSlot();
        }

        //remove the current bed
        currentPlayer.BedComponent.CurrentBed = null;

        // Cleared last, so Busy stays true for the whole method and the bed is free for the next
        // AttachPlayer.
        currentPlayer = null;
    }
}
