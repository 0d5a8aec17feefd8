using System.Collections;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

//Bed time logic and changing, the bed itself handles player sleeping
public class BedManager : MonoBehaviour_Network, SceneEventInterface
{
    //These are in gametime hours
    //when do we get to sleep (how late in night is it)
    [Range(0, 24f)]
    public float canSleepAfterTime;
    //when do we wake up?
    [Range(0, 24f)]
    public float wakeUpTime;

    //All beds add themselves here
    private static List<Bed> allBeds = new List<Bed>();

    /// <summary>
    /// Fallback respawn bed found by tag in Awake; an object with that tag and a Bed component must
    /// exist.
    /// </summary>
    private static Bed respawnPointBed;
    private static Dravelin_Network network = null;

    private static AzureSkyController skyController;
    private static Raft raft;

    //Hacky fix since the skycontroller is disabled when loading world, and unity cannot call Start()... solution: we can assign these values when skycontroller is active
    private static float _canSleepAfterTime;
    private static float _wakeUpTime;

    //For fadeout panel and bed time
    private static bool slumbering;
    public static bool Slumbering { get { return slumbering; } }

    public static bool RespawnAvailable { get { return allBeds.Count > 0; } }

    void Awake()
    {
        ComponentManager<BedManager>.Value = this;

        // Inspector values are copied into statics so that static methods can read them.
        _canSleepAfterTime = canSleepAfterTime;
        _wakeUpTime = wakeUpTime;

        respawnPointBed = GameObject.FindWithTag("RespawnPointBed").GetComponent<Bed>();
    }

    void Start()
    {
        raft = ComponentManager<Raft>.Value;
        skyController = ComponentManager<AzureSkyController>.Value;
        network = ComponentManager<Dravelin_Network>.Value;

        // Only the host registers this behaviour for network updates, and only in a new game.
        if (Dravelin_Network.IsHost && GameManager.IsInNewGame)
        {
            NetworkUpdateManager.SetIndexForBehaviour(this);
            NetworkUpdateManager.AddBehaviour(this);
        }
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.JoinGame)
        {
            allBeds.Clear();
            slumbering = false;
        }
    }

    void Update()
    {
        //Only do this on the server
        if (!Dravelin_Network.IsHost)
            return;

        //Check if it is bed time, and if all players are sleeping, we can sleep in the bed
        if (AllPlayersSleeping() && BedTime() && !slumbering)
        {
            network.RPC(new Message_BedManager_Slumber(Messages.SlumberTime, this, raft.IsAnchored), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

            StartCoroutine(Slumber(raft.IsAnchored));
        }
    }

    void OnValidate()
    {
        // Wake-up must be before noon and sleep time after noon, since BedTime splits the day at
        // 12.
        if (wakeUpTime > 12f)
            wakeUpTime = 12f;

        if (canSleepAfterTime < 12f)
            canSleepAfterTime = 12;
    }

    public void Button_Respawn()
    {
        Network_Player player = network.GetLocalPlayer();

        Message_NetworkBehaviour respawnMessage = new Message_NetworkBehaviour(Messages.Respawn_Start, player);

        //On the serverside we just handle the respawn animation
        if (Dravelin_Network.IsHost)
        {
            network.RPC(respawnMessage, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

            // A player who respawns while being carried is released first.
            if (player.RessurectComponent.BeingCarried) //We die, so we are no longer being carried
                player.RessurectComponent.CarriedByPlayer.RessurectComponent.StopCarryingPlayer(false);

            player.PlayerScript.StartRespawn(FindClosestBedToPlayer(player), true);
        }
        else
        {
            player.SendP2P(respawnMessage, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    public static void AddBed(Bed bed)
    {
        allBeds.Add(bed);
    }

    public static void RemoveBed(Bed bed)
    {
        allBeds.Remove(bed);
    }

    public static Bed FindClosestBedToPlayer(Network_Player player)
    {
        // With no placed beds, the respawn point bed is used.
        if (allBeds.Count <= 0)
            return respawnPointBed;

        float closest = float.MaxValue;
        Bed closestBed = respawnPointBed;

        for (int i = 0; i < allBeds.Count; i++)
        {
            Bed bed = allBeds[i];

            //Skip beds that are busy
            if (bed.Busy)
                continue;

            float dist = Vector3.Distance(bed.transform.position, player.transform.position);
            if (dist < closest)
            {
                closest = dist;
                closestBed = bed;
            }
        }

        return closestBed;
    }

    public static Bed GetBedFromIndex(uint objectIndex)
    {
        return allBeds.Find(b => b.ObjectIndex == objectIndex);
    }

    public static bool BedTime()
    {
        if (skyController == null)
            return false;

        float currentTime = skyController.Azure_Timeline;

        //After midnight and before wake up time
        if (currentTime < 12f && currentTime < _wakeUpTime)
            return true;

        //Before midnight and after the time we can sleep
        if (currentTime > 12f && currentTime >= _canSleepAfterTime)
            return true;

        return false;
    }

    public static bool AllPlayersSleeping()
    {
        // Only remote users are checked; the local player's sleep state is not checked here.
        foreach (var user in network.remoteUsers.Values)
        {
            if (!user.BedComponent.Sleeping)
                return false;
        }

        return true;
    }

    //Here we handle the forward time minutes
    //Make a fadeout to black so we don't see the change time
    static IEnumerator Slumber(bool raftIsAnchored)
    {
        slumbering = true;

        FadePanel fadePanel = GameManager.Singleton.sleepFadePanel;

        //Fade to black
        fadePanel.StartCoroutine(fadePanel.FadeToAlpha(1f, 1f));

        // The screen stays black for two seconds, which hides the jump in time.
        yield return new WaitForSeconds(2f);

        //Fade to normal again
        fadePanel.StopAllCoroutines();
        fadePanel.StartCoroutine(fadePanel.FadeToAlpha(0f, 0.5f));

        //In other words... Fast forward time while sleeping!

        //Bed times
        float currentTime = skyController.Azure_Timeline;

        // Example: sleep after 20 and wake-up at 6 gives 4 + 6 = 10 night hours.
        float totalNightTime = (24f - _canSleepAfterTime) + _wakeUpTime;

        //Calc the time of when we should wake up
        float slumberGameHours = 0f;

        // Example: going to bed at 22 gives 2 + 6 = 8 hours, so nightNormal is 0.8.
        if (currentTime > _canSleepAfterTime)
            slumberGameHours = (24f - currentTime) + _wakeUpTime;
        else
            slumberGameHours = _wakeUpTime - currentTime;

        //Add 1 day alive if we left the day
        if (currentTime >= _canSleepAfterTime && currentTime <= 24f)
        {
            WorldManager.DayCounter++;
        }

        float nightNormal = slumberGameHours / totalNightTime;

        // Azure_DayCycle is in real minutes per full day. Example: a 24-minute cycle gives 8 hours
        // = 8 minutes = 480 seconds.
        float realMinutesPerGameHour = skyController.Azure_DayCycle / 24f;

        float realMinutesToFastForward = realMinutesPerGameHour * slumberGameHours;

        float realSecondsToFastForward = realMinutesToFastForward * 60f;

        //Apply the stat changes of the night to our player
        Network_Player localPlayer = network.GetLocalPlayer();
        Bed localPlayerBed = localPlayer.BedComponent.CurrentBed;
        PlayerStats stats = network.GetLocalPlayer().Stats;

        // Regeneration and decay scale with the share of the night actually slept.
        stats.stat_health.Value += localPlayerBed.HealthRegen * nightNormal;

        stats.stat_hunger.Value -= localPlayerBed.HungerDecay * nightNormal;
        stats.stat_thirst.Value -= localPlayerBed.ThirstDecay * nightNormal;

        skyController.AzureSetTime(_wakeUpTime, skyController.Azure_DayCycle);

        //We also have to fast forward plant growing
        localPlayer.PlantManager.ForwardTime(realSecondsToFastForward);

        //Cooking stands...
        localPlayer.CookingStandManager.ForwardTime(realSecondsToFastForward);

        // Every bed releases its player once the night is skipped.
        foreach (Bed bed in allBeds)
        {
            bed.DettachPlayer();
        }

        slumbering = false;
    }

    public override RGD Serialize_Save()
    {
        return new RGD_NetworkBehaviour(RGDType.NetworkBehaviour_BedManager, this);
    }

    public override void Serialize_Create()
    {
        AddMessage(new Message_NetworkBehaviour(Messages.CreateBedManager, this));
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.SlumberTime:
                Message_BedManager_Slumber slumber = msg as Message_BedManager_Slumber;
                StartCoroutine(Slumber(slumber.raftIsAnchored));
                break;
        }

        return false;
    }
}

[System.Serializable]
public class Message_BedManager_Slumber : Message_NetworkBehaviour
{
    public bool raftIsAnchored;

    public Message_BedManager_Slumber(Messages type, MonoBehaviour_Network behaviour, bool raftIsAnchored) : base(type, behaviour)
    {
        this.raftIsAnchored = raftIsAnchored;
    }
}
