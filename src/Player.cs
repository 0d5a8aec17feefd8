/*
 * Runs the local player's per-frame input and the death and respawn cycle for a networked player
 * object. Awake subscribes to the network's player-initialized event. When the local player is
 * reported, the inventory and hotbar are built from prefabs and handed to the network player. Kill
 * swaps colliders and animator flags on every peer, and for the local player it also opens the
 * death menu and saves. StartRespawn undoes this at a bed, then either waits in RespawnWait for a
 * key press or completes at once, depending on the bed's tag. Both paths send Respawn_Complete, so
 * OnRespawnComplete detaches the player from the bed.
 */
using UnityEngine;
using System.Collections;
using UltimateWater;
using Sirenix.OdinInspector;
using Steamworks;

public class Player : MonoBehaviour, SceneEventInterface
{
    /// <summary>
    /// Static, so every Player instance shares it. Kill and StartRespawn set it only for the local
    /// player, and the SceneLoaded event clears it.
    /// </summary>
    public static bool LocalPlayerIsDead;
    public static float UseDistance = 2.5f;

    public bool IsDead;
    public bool waitingForRespawn;
    /// <summary>
    /// Set in Kill when the player's Y is below the previous Y position of the controller's water
    /// float component.
    /// </summary>
    public bool diedUnderWater;

    /// <summary>
    /// Full size of the box that StuckTest checks. It is halved there because Physics.CheckBox
    /// takes half extents.
    /// </summary>
    public Vector3 stuckSizeCheck;

    [Header("Components")]
    public MouseLook mouseLookXScript;
    public MouseLook mouseLookYScript;
    public Collider characterControllerCollider;
    /// <summary>
    /// Serialized, but Start reassigns it with GetComponent, and PlayerInitialized does so again
    /// for the local player.
    /// </summary>
    [SerializeField] private Network_Player playerNetwork;
    private PlayerStats playerStats;
    public Collider incapacitatedCollider;

    [SerializeField]
    [Header("Prefabs")]
    private PlayerInventory playerInventoryPrefab;
    [SerializeField]
    private Hotbar playerHotbarPrefab;
    /// <summary>
    /// Created only by InitializeInventory for the local player, so it stays null on remote
    /// players. Every use here runs only for the local player.
    /// </summary>
    private PlayerInventory playerInventory;

    //Components
    private CanvasHelper canvas;
    private SoundManager soundManager;

    /// <summary>
    /// Target Time.timeScale for the cheat keys. Update clamps it to 1..100 each cheat frame and
    /// eases the real scale toward it, so its starting value of 0 becomes 1 on the first such
    /// frame.
    /// </summary>
    private float targetTimeScale;

    void Awake()
    {
        playerStats = GetComponent<PlayerStats>();

        // Subscribing in Awake puts the handler in place before any Start runs. It is removed
        // again when the SceneLoaded scene event arrives.
        Dravelin_Network.OnPlayerInitialized += PlayerInitialized;
    }

    void Start()
    {
        canvas = ComponentManager<CanvasHelper>.Value;
        soundManager = ComponentManager<SoundManager>.Value;
        playerNetwork = GetComponent<Network_Player>();

        // The incapacitated collider comes from the current model and starts disabled. Kill
        // enables it and StartRespawn disables it again.
        if (playerNetwork != null && playerNetwork.currentModel != null)
        {
            incapacitatedCollider = playerNetwork.currentModel.incapacitatedCollider;
            incapacitatedCollider.enabled = false;
        }
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.SceneLoaded)
        {
            LocalPlayerIsDead = false;
            // After the scene has loaded, later player initializations no longer reach this
            // instance.
            Dravelin_Network.OnPlayerInitialized -= PlayerInitialized;
        }
    }

    /// <summary>
    /// The event fires for every network player, so only the local one builds an inventory. The
    /// parameter shadows the field, hence the explicit this.
    /// </summary>
    void PlayerInitialized(Network_Player playerNetwork)
    {
        if (playerNetwork.IsLocalPlayer)
        {
            this.playerNetwork = GetComponent<Network_Player>();
            InitializeInventory();
        }
    }

    private void Update()
    {
        // Remote players' Player components do nothing per frame, so everything below handles
        // local input only.
        if (playerNetwork == null || !playerNetwork.IsLocalPlayer)
            return;

        // Checked every frame: a Y position of -100 or lower unlocks the deep-dive achievement.
        if (playerNetwork.transform.position.y <= -100)
            AchievementHandler.UnlockAchievement(AchievementType.ach_diveDeep);

        if (soundManager != null)
            soundManager.SetOceanPlayerHeight(playerNetwork.transform.position.y);

        //Open inventory
        if (MyInput.GetButtonDown("Inventory") && CanvasHelper.ActiveMenu == MenuType.None)
            canvas.OpenMenu(MenuType.Inventory, false);
        else if (CanvasHelper.ActiveMenu == MenuType.Inventory)
            if (MyInput.GetButtonDown("Inventory") || MyInput.GetButtonDown("Cancel"))
                if (playerNetwork.StorageManager.currentStorage == null)
                    canvas.CloseMenu(MenuType.Inventory);

        //Drop item
        if (MyInput.GetButtonDown("Drop") && !PlayerItemManager.IsBusy && CanvasHelper.ActiveMenu == MenuType.None)
            playerNetwork.Inventory.DropCurrentItem();

        // Debug keys, active only when GameManager.UseCheats is set. F1 and F2 fill the inventory
        // (Ctrl picks the other set), F3 adds to stats, F6 and F8 step the target time scale, F7
        // pauses, the arrows move the time of day, and Right Alt toggles the cursor.
        if (GameManager.UseCheats)
        {
            bool isShiftDown = UnityEngine.Input.GetKey(KeyCode.LeftShift);
            bool isCtrlDown = Input.GetKey(KeyCode.LeftControl);

            if (Input.GetKeyDown(KeyCode.F1))
            {
                if (Input.GetKey(KeyCode.LeftControl))
                {
                    playerInventory.AddItem("PaintBrush", 1);
                    playerInventory.AddItem("Color_Red", 10000);
                    playerInventory.AddItem("Color_Yellow", 10000);
                    playerInventory.AddItem("Color_Blue", 10000);
                    playerInventory.AddItem("Color_Black", 10000);
                    playerInventory.AddItem("Color_White", 10000);
                }
                else
                {
                    playerInventory.AddItem("Scrap", 10000);
                    playerInventory.AddItem("Rope", 10000);
                    playerInventory.AddItem("Thatch", 10000);
                    playerInventory.AddItem("SeaVine", 10000);
                    playerInventory.AddItem("Stone", 10000);
                    playerInventory.AddItem("Plastic", 10000);
                    playerInventory.AddItem("Plank", 10000);
                    playerInventory.AddItem("MetalIngot", 10000);
                    playerInventory.AddItem("Nail", 10000);
                }
            }
            else if (Input.GetKeyDown(KeyCode.F2))
            {
                if (Input.GetKey(KeyCode.LeftControl))
                {
                    playerInventory.AddItem("Seed_Flower_Black", 500);
                    playerInventory.AddItem("Seed_Flower_White", 500);
                    playerInventory.AddItem("Seed_Flower_Yellow", 500);
                    playerInventory.AddItem("Seed_Flower_Blue", 500);
                    playerInventory.AddItem("Seed_Flower_Red", 500);
                }
                else
                {
                    playerInventory.AddItem("Raw_Beet", 500);
                    playerInventory.AddItem("Raw_Potato", 500);
                    playerInventory.AddItem("Raw_Mackerel", 500);
                    playerInventory.AddItem("Raw_Shark", 500);
                    playerInventory.AddItem("Seed_Palm", 500);
                }
            }
            else if (Input.GetKeyDown(KeyCode.F3))
            {
                playerNetwork.Stats.stat_health.Value += 100;
                playerNetwork.Stats.stat_thirst.Value += 100;
                playerNetwork.Stats.stat_hunger.Value += 100;
                playerNetwork.Stats.stat_oxygen.Value += 100;
            }


            if (SingletonGeneric<GameManager>.Singleton != null)
            {
                AzureSkyController skyController = SingletonGeneric<GameManager>.Singleton.skyController;

                if (Input.GetKeyDown(KeyCode.F8))
                {
                    // F8 and F6 move the target by 10, for example 1 to 11 to 21. Pressing F6 at 1
                    // gives -9, which the clamp below returns to 1.
                    targetTimeScale += 10;
                }
                else if (Input.GetKeyDown(KeyCode.F6))
                    targetTimeScale -= 10;
                else if (Input.GetKeyDown(KeyCode.F7))
                {
                    // F7 toggles pause: any nonzero scale drops to 0, and from 0 both the scale
                    // and the target return to 1. The damping below is skipped while the scale is
                    // 0, so the pause holds.
                    if (Time.timeScale > 0)
                    {
                        Time.timeScale = 0;
                    }
                    else
                    {
                        targetTimeScale = 1;
                        Time.timeScale = 1;
                    }
                }
                else if (Input.GetKey(KeyCode.RightArrow))
                {
                    // Holding Right advances the sky timeline by 0.1 per frame, or 0.2 with Shift,
                    // and wraps past 24. For example, 23.95 + 0.1 = 24.05 becomes 0.05.
                    float newTimeLineValue = skyController.Azure_Timeline;
                    if (isShiftDown)
                        newTimeLineValue += 0.2f;
                    else
                        newTimeLineValue += 0.1f;

                    if (newTimeLineValue >= 24)
                        newTimeLineValue -= 24;
                    skyController.AzureSetTime(newTimeLineValue, skyController.Azure_DayCycle);
                }
                else if (Input.GetKey(KeyCode.LeftArrow))
                {
                    float newTimeLineValue = skyController.Azure_Timeline;
                    if (isShiftDown)
                        newTimeLineValue -= 0.2f;
                    else
                        newTimeLineValue -= 0.1f;

                    // Left mirrors this, wrapping at 0 or below. So 0.05 - 0.1 = -0.05 becomes
                    // 23.95, and an exact 0 becomes 24.
                    if (newTimeLineValue <= 0)
                        newTimeLineValue += 24;
                    skyController.AzureSetTime(newTimeLineValue, skyController.Azure_DayCycle);
                }
            }


            // Helper.Damp eases the real time scale toward the clamped target each frame instead
            // of setting it directly.
            targetTimeScale = Mathf.Clamp(targetTimeScale, 1, 100);
            if (Time.timeScale != 0)
                Time.timeScale = Helper.Damp(Time.timeScale, targetTimeScale, .5f, Time.deltaTime);

            if (Input.GetKeyDown(KeyCode.RightAlt))
            {
                SetMouseLookScripts(!mouseLookXScript.enabled);
                // Mouse look and the cursor flip together: cursor visibility is inverted and the
                // lock state toggles between Locked and None.
                Helper.SetCursorVisibleAndLockState(!Cursor.visible, Cursor.lockState == CursorLockMode.None ? CursorLockMode.Locked : CursorLockMode.None);
            }

        }
    }

    //Occurs when the player has pressed respawn, places them at the bed and closes any open menus
    public void StartRespawn(Bed bed, bool clearInventory)
    {
        // Beds tagged RespawnPointBed take the raft path. There is no wake-up wait, and
        // Respawn_Complete is sent at the end of this method instead of from RespawnWait.
        bool isRaftRespawn = bed.transform.tag == "RespawnPointBed";
        playerNetwork.BedComponent.CurrentBed = bed;
        // Clearing IsDead first lets Kill run again later, since Kill returns early while it is
        // true.
        IsDead = false;

        //Do local player & host networked respawn
        if (playerNetwork.IsLocalPlayer)
        {
            LocalPlayerIsDead = false;

            //Wait until player presses a key in the sleeppanel
            if (!isRaftRespawn)
                StartCoroutine(RespawnWait(3.0f));

            // Resets the camera's submersion state and forces the ground controller, so a player
            // who died swimming respawns walking.
            playerNetwork.Controller.CameraSubmersionChanged(SubmersionState.None, true);
            playerNetwork.Controller.SwitchControllerType(ControllerType.Ground);

            // The inventory is wiped only when asked for, and never in Easy or Creative mode.
            if (GameManager.GameMode != GameMode.Easy && GameManager.GameMode != GameMode.Creative && clearInventory)
                playerInventory.Clear();

            canvas.CloseAllMenus();
            Helper.SetCursorVisibleAndLockState(false, CursorLockMode.Locked);
        }

        // These collider swaps undo the ones in Kill. They run for remote players too, so every
        // peer's copy stands up again.
        incapacitatedCollider.enabled = false;
        characterControllerCollider.enabled = true;

        //Remove animations
        playerNetwork.Animator.anim.SetBool("Dead", false);

        //Put player in bed, random position close by
        bed.AttachPlayer(playerNetwork);

        //At last reset our stats
        playerStats.stat_health.Value = playerStats.stat_health.Max * bed.HealthRespawnPercentage;
        // Like health above, hunger and thirst are set to the bed's fraction of their max. For
        // example, a max of 100 with a percentage of 0.5 gives 50.
        playerStats.stat_hunger.Value = playerStats.stat_hunger.Max * bed.HungerRespawnPercentage;
        playerStats.stat_thirst.Value = playerStats.stat_thirst.Max * bed.ThirstRespawnPercentage;

        //Clients only go to their bed once the game knows the host has revived as well (i.e single player or raft mode)
        if (isRaftRespawn)
        {
            // The host broadcasts Respawn_Complete to the others and completes locally. A client
            // only sends the message over P2P and does not call OnRespawnComplete here.
            if (Dravelin_Network.IsHost)
            {
                playerNetwork.Network.RPC(new Message_NetworkBehaviour(Messages.Respawn_Complete, playerNetwork), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                OnRespawnComplete();
            }
            else
                playerNetwork.SendP2P(new Message_NetworkBehaviour(Messages.Respawn_Complete, playerNetwork), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

            // The local player moves itself to a valid spawn point after bed.AttachPlayer has
            // placed it.
            if (playerNetwork.IsLocalPlayer)
                playerNetwork.SetToValidSpawnPoint();
        }
    }

    //Gets called once the host has respawned the player (this is pretty much a network wait)
    public void OnRespawnComplete()
    {
        // Does nothing if no bed has been assigned to the player.
        if (playerNetwork.BedComponent.CurrentBed != null)
        {
            playerNetwork.BedComponent.CurrentBed.DettachPlayer();

            if (playerNetwork.IsLocalPlayer)
            {
                // Reselects the current hotbar slot, after Kill emptied the hand with
                // SelectUsable(null).
                playerInventory.hotbar.ReselectCurrentSlot();

                // Hides the wake-up text that RespawnWait showed.
                canvas.displayTextManager.HideDisplayTexts();
            }
        }
    }

    /// <summary>
    /// replicating marks a kill that arrived from the network. Such a kill skips the analytics
    /// event and the local death-count stat.
    /// </summary>
    public void Kill(bool replicating = false)
    {
        // Repeated kills are ignored until StartRespawn clears IsDead.
        if (IsDead)
            return;

        IsDead = true;

        //Analytics
        if (!replicating && Dravelin_Network.IsHost)
            AnalyticsHelper.CustomEvent(AnalyticsEvent.PLAYER_DEATH);

        //Stop sleeping here so that play doesn't have to come back to their bed anymore
        if (playerNetwork.BedComponent.Sleeping)
            playerNetwork.BedComponent.StopSleep();

        //Leave their chair if occupied
        if (playerNetwork.PlayerNetworkManager.currentChair != null)
            playerNetwork.PlayerNetworkManager.currentChair.Stand();

        diedUnderWater = playerNetwork.transform.position.y < playerNetwork.Controller.waterFloatDravelin.PrevYPos;

        //Local player only
        if (playerNetwork.IsLocalPlayer)
        {
            //Stop carrying anyone
            if (playerNetwork.RessurectComponent.IsCarrying)
            {
                // Dropping a carried player follows the same host/client split. The host
                // broadcasts StopCarry and stops locally, while a client only sends the message.
                Message_NetworkBehaviour msg = new Message_NetworkBehaviour(Messages.RessurectComponent_StopCarry, playerNetwork);
                if (Dravelin_Network.IsHost)
                {
                    playerNetwork.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    playerNetwork.RessurectComponent.StopCarryingPlayer(true);
                }
                else
                    playerNetwork.SendP2P(msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }

            //Update he achievement
            if (!replicating)
                AchievementHandler.SetStat(StatType.stat_player_deaths, ++AchievementHandler.Stat_player_deaths);

            SetMouseLookScripts(false);

            // Start normally fills canvas. This fetch covers a Kill that runs before Start has.
            if (canvas == null)
                canvas = ComponentManager<CanvasHelper>.Value;

            //Show death screen
            canvas.OpenMenu(MenuType.DeathMenu, true);
            LocalPlayerIsDead = true;

            //Hide item in hand
            playerNetwork.PlayerItemManager.SelectUsable(null);

            //Save that we died
            ComponentManager<SaveAndLoad>.Value.SaveUser();

            playerNetwork.cameraBobAnimator.SetBool("InWater", false);
            playerNetwork.cameraBobAnimator.SetFloat("Speed", 0);
        }

        // Swaps to the incapacitated collider on every peer. StartRespawn reverses both flags.
        characterControllerCollider.enabled = false;
        incapacitatedCollider.enabled = true;

        //Play respective animations
        playerNetwork.Animator.anim.SetBool("Dead", true);
        playerNetwork.Animator.anim.SetBool("InAir", false);
    }

    /// <summary>
    /// True only when both axes are enabled. SetMouseLookScripts always sets them together.
    /// </summary>
    public bool MouseLookIsActive()
    {
        return mouseLookXScript.enabled && mouseLookYScript.enabled;
    }

    public void SetMouseLookScripts(bool canLook)
    {
        // If either script is missing, neither is changed.
        if (mouseLookXScript != null && mouseLookYScript != null)
            mouseLookXScript.enabled = mouseLookYScript.enabled = canLook;
    }

    /// <summary>
    /// Moves up one unit at a time until StuckTest fails. For example, an overlap that clears 2.3
    /// units up ends after 3 steps.
    /// </summary>
    public void MakeUnStuck()
    {
        while (StuckTest())
            transform.position += Vector3.up;
    }

    private bool StuckTest()
    {
        // The box is centred on the transform and rotated with it, and triggers are ignored, so
        // only solid ground or raft colliders count.
        return Physics.CheckBox(transform.position, (stuckSizeCheck / 2), transform.rotation, LayerMasks.MASK_GroundMask_Raft, QueryTriggerInteraction.Ignore);
    }

    #region Inventory
    /// <summary>
    /// The hotbar must be created before playerInventory.Initialize, which receives it. Every other
    /// use of playerInventory depends on this having run.
    /// </summary>
    private void InitializeInventory()
    {
        //Instantiate inventory and release self
        playerInventory = Instantiate(playerInventoryPrefab, Inventory.Parent);
        playerInventory.transform.localScale = playerInventoryPrefab.transform.localScale;
        playerInventory.transform.localPosition = playerInventoryPrefab.transform.localPosition;

        //Give reference to other components
        ComponentManager<PlayerInventory>.Value = playerInventory;
        playerNetwork.Inventory = playerInventory;

        //Add to canvaslist
        GameMenu inventoryMenu = FindObjectOfType<CanvasHelper>().GetMenu(MenuType.Inventory);
        // Added to the Inventory menu's objects only if CanvasHelper has that menu.
        if (inventoryMenu != null)
            inventoryMenu.menuObjects.Add(playerInventory.gameObject);

        //Create hotbar parented to the hotbarparent
        Hotbar playerHotbar = Instantiate(playerHotbarPrefab, GameObject.FindWithTag("HotbarParent").transform);
        playerHotbar.transform.localScale = playerHotbarPrefab.transform.localScale;
        playerHotbar.Initialize(playerNetwork.PlayerItemManager, playerNetwork);
        playerInventory.Initialize(playerHotbar);
    }
    #endregion

    //Fades to the sleep panel and waits until the player presses a key to wake up
    IEnumerator RespawnWait(float timeDelayBeforePlayerCanMove)
    {
        // Stays true for the whole wait, from the fade-in until a key is pressed.
        waitingForRespawn = true;

        float timer = 0;

        FadePanel fadePanel = SingletonGeneric<GameManager>.Singleton.sleepFadePanel;
        StartCoroutine(fadePanel.FadeToAlpha(1, 1.0f));

        while (true)
        {
            timer += Time.deltaTime;

            // Key presses count only after the delay, 3 seconds from StartRespawn. From then on
            // the wake-up text is shown each frame until any key goes down.
            if (timer >= timeDelayBeforePlayerCanMove)
            {
                canvas.displayTextManager.ShowText(Helper.GetTerm("Game/WakeUp"), 0, true);

                if (Input.anyKeyDown)
                {
                    fadePanel.StopAllCoroutines();
                    // Fades the sleep panel back out over half a second.
                    StartCoroutine(fadePanel.FadeToAlpha(0, 0.5f));

                    canvas.displayTextManager.HideDisplayTexts();

                    //We as client are waiting for host to tell us we can move again?
                    if (Dravelin_Network.IsHost)
                    {
                        // The same host/client Respawn_Complete handshake as the raft path in
                        // StartRespawn.
                        playerNetwork.Network.RPC(new Message_NetworkBehaviour(Messages.Respawn_Complete, playerNetwork), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                        OnRespawnComplete();
                    }
                    else
                        playerNetwork.SendP2P(new Message_NetworkBehaviour(Messages.Respawn_Complete, playerNetwork), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);


                    break;
                }
            }

            // Yields one frame per pass, so the timer grows by Time.deltaTime each time.
            yield return null;
        }

        waitingForRespawn = false;
    }

    /// <summary>
    /// Waits timeDelay seconds, then kills. With useNetwork, the host broadcasts PlayerKilled and
    /// kills through PlayerScript, while a client only sends the message and does not kill locally
    /// here.
    /// </summary>
    public System.Collections.IEnumerator KillLater(float timeDelay, bool replicating, bool useNetwork)
    {
        yield return new WaitForSeconds(timeDelay);

        if (useNetwork)
        {
            Message_NetworkBehaviour msg = new Message_NetworkBehaviour(Messages.PlayerKilled, playerNetwork);
            if (Dravelin_Network.IsHost)
            {
                playerNetwork.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                playerNetwork.PlayerScript.Kill(replicating);
            }
            else
                playerNetwork.SendP2P(msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        else
            Kill(replicating);
    }
}
