/*
 * Runs a placeable radar receiver block. The receiver gets a signal once enough antennas are wired
 * to it and correctly placed, then points a radar at a spawn target while its battery is on.
 * Placed receivers register in a static list. Unconnected antennas scan that list on the host and
 * attach to the nearest receiver that has a free slot. Each attach or detach re-runs CheckSignal,
 * which sets hasSignal. Each frame, Update combines hasSignal with the battery state. On the host
 * it picks and broadcasts a spawn position and spawns the target when in range, then drives the
 * radar shader, the UI sections and the looping radar sounds. Battery toggles and antenna
 * connections pass through the host and are mirrored on other peers by Deserialize.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Steamworks;
using FMODUnity;
using System.Collections.Generic;
using Sirenix.OdinInspector;

public class Reciever : MonoBehaviour_Network, SceneEventInterface
{
    /// <summary>
    /// Registry of placed receivers. Entries are added in OnBlockPlaced, removed in OnDestroy and
    /// cleared on the first scene change event. Reciever_Antenna reads it to find a receiver to
    /// connect to.
    /// </summary>
    public static List<Reciever> allRecievers = new List<Reciever>();

    [ReadOnly] public Dravelin_Network network;
    [ReadOnly] public CanvasHelper canvas;
    /// <summary>
    /// True only when the number of valid antenna connections equals antennasRequired; it is
    /// recomputed by CheckSignal.
    /// </summary>
    [ReadOnly] public bool hasSignal = false;
    /// <summary>
    /// One slot per required antenna, allocated in Awake. The slot index is also the antenna's
    /// socketNumber and the index of its panel.
    /// </summary>
    [ReadOnly] public Reciever_Antenna[] antennas = null;
    [ReadOnly] public Battery battery;

    [Header("Settings")]
    [SerializeField] Interval_Float spawnPointAngle = null;
    /// <summary>
    /// Allowed planar distance between an antenna and the receiver: below minValue sets
    /// toCloseToReciever, above maxValue sets toFarAwayFromReciever.
    /// </summary>
    [SerializeField] Interval_Float requiredAntennaDistance = null;
    [SerializeField] [MinValue(1)] int antennasRequired = 0;
    [Title("Number of panels & sockets should match antennas required")]
    [SerializeField] AntennaPanel[] antennaPanels = null;
    public Transform[] sockets = null;
    
    [SerializeField] [Title("UI")] GameObject altitudeSection = null;
    [SerializeField] GameObject canvasSection = null;
    [SerializeField] GameObject antennaSection = null;
    [SerializeField] GameObject radarSection = null;
    [SerializeField] Image radarImage = null;
    [SerializeField] Text distanceText = null;
    [SerializeField] Slider batterySlider = null;

    [SerializeField] [EventRef] [Title("FMOD")] string eventRef_radarOn = null;
    [SerializeField] [EventRef] string eventRef_radarOff = null;
    [SerializeField] [EventRef] string eventRef_radarJingle = null;
    [SerializeField] [EventRef] string eventRef_radarSearch = null;
    [SerializeField] [EventRef] string eventRef_radarBip = null;

    [SerializeField] StudioEventEmitter eventEmitter_batteryHum = null;

    [SerializeField] [MinValue(0f)] float minDistanceBetweenAntennas = 0.5f;
    [SerializeField] float radarLength = 50f;
    /// <summary>
    /// Fractions of each radar sound cycle (0 to 1) at which the search and blip one-shots fire;
    /// see the sound section of Update.
    /// </summary>
    [SerializeField] float searchFract = 0f;
    [SerializeField] float blipFract = 0f;
    bool searchFracPlay = false;
    bool blipFracPlay = false;

    /// <summary>
    /// Receiver must sit on a raised floor: local Y above one full floor height, with a 0.2
    /// tolerance. Below that the UI shows only the altitude warning.
    /// </summary>
    public bool HasCorrectAltitude { get { return transform.localPosition.y > BlockCreator.FullFloorHeight - 0.2f; } }

    /// <summary>
    /// Reused every frame: GetRadarToTarget writes into it, and SetRadarMaterial and HandleUI read
    /// from it.
    /// </summary>
    RadarInfo radarInfo = new RadarInfo();
    RecieverInfo recieverInfo = null;
    Material radarMaterial = null;

    bool hasBeenPlaced = false;
    bool active = false;
    /// <summary>
    /// Holds last frame's hasSignal, so the jingle plays on the first active frame after a frame
    /// without signal.
    /// </summary>
    bool prevHasSignal = false;

    void Awake()
    {
        canvasSection.SetActive(false);
        altitudeSection.SetActive(false);

        battery = GetComponentInChildren<Battery>();
        // Battery on/off changes drive the hum emitter and on/off sounds through
        // OnBatteryStateChange.
        battery.OnStateChange += OnBatteryStateChange;

        antennas = new Reciever_Antenna[antennasRequired];

        for (int p = 0; p < antennaPanels.Length; p++)
        {
            antennaPanels[p].Hide();
        }
    }

    void Start()
    {
        // Shared managers are fetched here rather than in Awake. Serialize_Save, Serialize_Create
        // and Deserialize also fetch recieverInfo lazily in case they run before Start.
        network = ComponentManager<Dravelin_Network>.Value;
        canvas = ComponentManager<CanvasHelper>.Value;
        recieverInfo = ComponentManager<Network_Host>.Value.worldManager.recieverInfo;
    }

    void Update()
    {
        // The radar only works with a full antenna signal and a battery that is both switched on
        // and able to supply power.
        active = hasSignal && battery.CanGiveElectricity && battery.On;

        // Handle Radar info
        if (Dravelin_Network.IsHost && active && !recieverInfo.HasSpawnPoint && recieverInfo.radarSpawner.spawner.spawnedObjects.Count == 0)
        {
            // The random position is chosen once and sent reliably to other peers, which store it
            // in the Reciever_SpawnPos case of Deserialize. Later frames reuse it.
            if (!recieverInfo.HasSpawnPosition)
            {
                recieverInfo.spawnPosition = GetRandomRadarPosition();
                network.RPC(new Message_Reciever_SpawnPos(Messages.Reciever_SpawnPos, this, recieverInfo.spawnPosition), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }

            float dist = Vector3.Distance(transform.position, recieverInfo.spawnPosition);

            // The item is spawned only after the receiver comes within the spawner's spawn
            // distance of the stored position.
            if (dist <= recieverInfo.radarSpawner.spawner.spawnDistanceFromRaft)
            {
                int spawnIndex = 0;

                // Spawn variant 1 is used once the radio tower has been reached, otherwise variant
                // 0.
                if (RadarSpawner.RadioTowerReached)
                {
                    spawnIndex = 1;
                }

                recieverInfo.radarSpawner.spawner.SpawnItemNetwork(recieverInfo.spawnPosition, spawnIndex); 
            }
        }

        if (active)
        {
            // Prefer the spawned point's live position, and fall back to the stored random
            // position before anything has spawned.
            if (recieverInfo.HasSpawnPoint)
            {
                GetRadarToTarget(radarInfo, recieverInfo.spawnPoint.position);
            }
            else
            {
                GetRadarToTarget(radarInfo, recieverInfo.spawnPosition);
            }
            

            SetRadarMaterial(radarInfo);
        }

        HandleUI();

        // Handle Radar sounds
        if (active)
        {
            // Time is scaled by 0.3, so one sound cycle lasts about 3.33 seconds, and frac runs
            // from 0 to 1 within it. For example, with searchFract 0.2 and blipFract 0.6, the
            // search sound fires once frac passes 0.2, the blip at 0.6, and both flags reset when
            // frac wraps back below 0.2.
            float time = Time.time * 0.3f;
            float frac = time - Mathf.FloorToInt(time);

            if (frac < searchFract)
            {
                searchFracPlay = blipFracPlay = false;
            }

            if (frac > searchFract && !searchFracPlay)
            {
                searchFracPlay = true;

                RuntimeManager.PlayOneShotAttached(eventRef_radarSearch, gameObject);
            }

            if (frac > blipFract && !blipFracPlay)
            {
                blipFracPlay = true;

                RuntimeManager.PlayOneShotAttached(eventRef_radarBip, gameObject);
            }
        }

        // Plays the jingle on the first active frame after a frame where hasSignal was false,
        // including when the battery turns on while the signal already exists.
        if (!prevHasSignal && active)
        {
            RuntimeManager.PlayOneShotAttached(eventRef_radarJingle, gameObject);
        }

        prevHasSignal = hasSignal;
    }

    #region Other

    /// <summary>
    /// Registers the receiver so antennas can find it, guarding against duplicate entries, then
    /// evaluates whatever antennas are already attached.
    /// </summary>
    public void OnBlockPlaced()
    {
        hasBeenPlaced = true;

        if (!allRecievers.Contains(this)) {
            allRecievers.Add(this);
        }

        CheckSignal();
    }

    void OnDestroy()
    {
        if (allRecievers != null && allRecievers.Contains(this)) {
            allRecievers.Remove(this);
        }

        // DisconnectFromReciever calls back into RemoveAntenna, which clears the slot and re-runs
        // CheckSignal while this loop is still walking the array.
        for (int a = 0; a < antennas.Length; a++)
        {
            if (antennas[a] != null)
            {
                antennas[a].DisconnectFromReciever();
            }
        }
    }

    #endregion

    #region SceneEvent

    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        switch (sceneEvent)
        {
            case SceneEvent.SceneOne_Changing:
                {
                    // The list is static and outlives scene objects, so it is emptied when the
                    // first scene changes.
                    if (allRecievers.Count > 0)
                    {
                        allRecievers.Clear();
                    }
                }
                break;
        }
    }

    #endregion

    #region Mouse Events

    void OnMouseOver()
    {
        // Blocks still being placed (previews) show no prompts and take no input.
        if (!hasBeenPlaced)
        {
            return;
        }

        // Prompts hide while any menu is open or the local player is beyond use distance.
        if (CanvasHelper.ActiveMenu != MenuType.None || !Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
        {
            canvas.displayTextManager.HideDisplayTexts();
        }
        else
        {
            if (battery.BatterySlotIsEmpty)
            {
                canvas.displayTextManager.ShowText(Helper.GetTerm("Battery/Required"), 0);
            }
            else if (!battery.CanGiveElectricity)
            {
                canvas.displayTextManager.ShowText(Helper.GetTerm("Battery/Empty"), 0);
            }
            else
            {
                // on is the state being requested, the opposite of the current one; it selects
                // both the prompt text and the value sent in the message.
                bool on = !battery.On;
                canvas.displayTextManager.ShowText(Helper.GetTerm(on ? "Game/TurnOn" : "Game/TurnOff"), MyInput.Keybinds["Interact"].MainKey, 0);

                if (MyInput.GetButtonDown("Interact"))
                {
                    canvas.displayTextManager.HideDisplayTexts();
                    Message_Battery_OnOff msg = new Message_Battery_OnOff(Messages.Battery_OnOff, this, new CSteamID(0), battery.BatteryUses, on);
                    
                    // The host applies the toggle and broadcasts it. A client only asks the host,
                    // whose Battery_OnOff handler in Deserialize decides and then sets the
                    // battery.
                    if (Dravelin_Network.IsHost)
                    {
                        battery.On = on;

                        network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                    else
                    {
                        network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
            }
        }        
    }

    void OnMouseExit()
    {
        if (!hasBeenPlaced)
        {
            return;
        }

        if (canvas != null)
        {
            canvas.displayTextManager.HideDisplayTexts();
        }
    }

    #endregion

    #region Battery

    void OnBatteryStateChange()
    {
        if (battery.On)
        {
            eventEmitter_batteryHum.Play();

            RuntimeManager.PlayOneShotAttached(eventRef_radarOn, gameObject);
        }
        else
        {
            eventEmitter_batteryHum.Stop();

            RuntimeManager.PlayOneShotAttached(eventRef_radarOff, gameObject);
        }
    }

    #endregion

    #region Antenna

    /// <summary>
    /// Re-evaluates every slot, updates each antenna's placement flags and its panel, and counts
    /// connections that pass HasValidConnection. Empty slots still refresh their panel, with a null
    /// antenna.
    /// </summary>
    public void CheckSignal()
    {
        int validConnections = 0;

        for (int a = 0; a < antennas.Length; a++)
        {
            Reciever_Antenna ant = antennas[a];

            if (ant != null)
            {
                float distToRecieve = Vector3.Distance(ant.transform.position, transform.position);

                ant.toCloseToReciever = distToRecieve < requiredAntennaDistance.minValue;
                ant.toFarAwayFromReciever = distToRecieve > requiredAntennaDistance.maxValue;

                // Altitude is compared on local Y. A difference of up to half a floor height
                // counts as the same level.
                float diffHeight = Mathf.Abs(antennas[a].transform.localPosition.y - transform.localPosition.y);

                ant.onSameAltitudeAsReciever = diffHeight <= BlockCreator.HalfFloorHeight;

                // The too-close flag is rewritten for each other antenna and the loop stops at the
                // first one nearer than minDistanceBetweenAntennas, so the flag ends true only if
                // some other antenna is too close. With no other antenna present the flag is left
                // as it was.
                for (int b = 0; b < antennas.Length; b++)
                {
                    Reciever_Antenna other = antennas[b];

                    if (other == null) {
                        continue;
                    }

                    if (a != b)
                    {
                        float dist = Vector3.Distance(ant.transform.position, other.transform.position);
                        ant.toCloseToOtherAntenna = dist < minDistanceBetweenAntennas;

                        if (ant.toCloseToOtherAntenna)
                        {
                            break;
                        }
                    }
                }
                
                if (ant.HasValidConnection)
                {
                    validConnections++;
                }
            }
            
            antennaPanels[a].RefreshUI(ant);
        }

        // For example, with antennasRequired 3 and two antennas valid and one too far away,
        // validConnections is 2 and hasSignal is false.
        hasSignal = (validConnections == antennasRequired);
    }

    /// <summary>
    /// Puts the antenna in the first empty slot, records that slot as its socketNumber and
    /// refreshes the signal. Returns false, changing nothing, when every slot is taken.
    /// </summary>
    public bool AddAntenna(Reciever_Antenna antenna)
    {
        for (int a = 0; a < antennas.Length; a++)
        {
            if (antennas[a] == null)
            {
                antennas[a] = antenna;

                antenna.socketNumber = a;

                CheckSignal();
                return true;
            }
        }

        return false;
    }

    public void RemoveAntenna(Reciever_Antenna antenna)
    {
        for (int a = 0; a < antennas.Length; a++)
        {
            if (antennas[a] == antenna)
            {
                antennas[a] = null;

                CheckSignal();
                break;
            }
        }
    }

    /// <summary>
    /// True only when no slot is empty; antennas use it to skip full receivers.
    /// </summary>
    public bool HasMaxAntennas()
    {
        for (int a = 0; a < antennas.Length; a++)
        {
            if (antennas[a] == null)
            {
                return false;
            }
        }
        return true;
    }

    #endregion

    #region Radar

    /// <summary>
    /// Computes the target direction in the receiver's own frame on the XZ plane, plus the planar
    /// distance. For example, a receiver with yaw 0 and a target due east gives angleUp 90 and
    /// inversedRot 360, so total 450 and localDir (1, 0). The stored direction is the negation,
    /// (-1, 0).
    /// </summary>
    public void GetRadarToTarget(RadarInfo info, Vector3 targetPos)
    {
        Vector2 origin = new Vector2(transform.position.x, transform.position.z);
        Vector2 target = new Vector2(targetPos.x, targetPos.z);

        Vector2 localDir = Vector2.zero;
        Vector2 dirToTarget = target - origin;

        // Get angle between the up direction on the plane and direction to target
        float angleUp = GetAngle(Vector2.up, dirToTarget);

        // Get rotation
        float inversedRot = 360 - transform.eulerAngles.y;

        // Subtracting the receiver's yaw from the clockwise world angle rotates the direction into
        // the receiver's frame. Sin and cos wrap, so totals above 360 are fine.
        float totalAngles = inversedRot + angleUp;

        // Create local dir using sine and cosine, this will act as a rotated up vector
        localDir = new Vector2(Mathf.Sin(totalAngles * Mathf.Deg2Rad), Mathf.Cos(totalAngles * Mathf.Deg2Rad));

        info.dirToTarget = -localDir.normalized;
        info.lengthToTarget = dirToTarget.magnitude;
    }

    public void SetRadarMaterial(RadarInfo info)
    {
        if (radarMaterial == null)
        {
            // The material is copied on first use, so setting the dot position changes only this
            // receiver's radar image and not the shared material asset.
            radarMaterial = Instantiate(radarImage.material);
            radarImage.material = radarMaterial; 
        }

        Vector2 dirToTarget = info.dirToTarget;

        // Targets inside radarLength are drawn proportionally closer to the centre. For example,
        // 25 units with radarLength 50 halves the unit direction. Farther targets stay at unit
        // length, on the edge.
        if (info.lengthToTarget < radarLength)
        {
            // Normalize target depending on distance, less value means closer
            float distNormalized = info.lengthToTarget / radarLength;
            dirToTarget *= distNormalized;
        }

        radarMaterial.SetFloat("_Dot_U", dirToTarget.x);
        radarMaterial.SetFloat("_Dot_V", dirToTarget.y);
    }

    #endregion

    #region UI

    void HandleUI()
    {
        // Without a powered, switched-on battery, the whole canvas hides and the method returns
        // before updating the battery slider.
        if (battery.BatterySlotIsEmpty || !battery.CanGiveElectricity || !battery.On)
        {
            if (canvasSection.activeInHierarchy) canvasSection.SetActive(false);
            return;
        } else {
            if (!canvasSection.activeInHierarchy) canvasSection.SetActive(true);
        }

        if (!HasCorrectAltitude)
        {
            if (!altitudeSection.activeInHierarchy) altitudeSection.SetActive(true);
            if (antennaSection.activeInHierarchy) antennaSection.SetActive(false);
            if (radarSection.activeInHierarchy) radarSection.SetActive(false);
        }
        else
        {
            if (altitudeSection.activeInHierarchy) altitudeSection.SetActive(false);

            if (hasSignal)
            {
                if (antennaSection.activeInHierarchy) {
                    antennaSection.SetActive(false);
                }
            } else {
                if (!antennaSection.activeInHierarchy) {
                    antennaSection.SetActive(true);
                }
            }

            // Keeps the radar section opposite to the antenna section: whenever both are active or
            // both inactive, the radar flips. As a result the radar shows exactly when the signal
            // is complete.
            if (radarSection.activeInHierarchy == antennaSection.activeInHierarchy)
            {
                radarSection.SetActive(!radarSection.activeInHierarchy);
            }

            // Planar distance to the target, rounded to whole units.
            distanceText.text = radarInfo.lengthToTarget.ToString("F0");
        }

        batterySlider.value = battery.NormalizedBatteryLeft;        
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Picks a point on the ground plane around the receiver. The yaw comes from spawnPointAngle
    /// and is mirrored to 360 minus yaw when Helper.RandomOneMinus is negative, so 30 can become
    /// 330. Sin and cos map yaw 0 to world +Z and 90 to +X.
    /// </summary>
    Vector3 GetRandomRadarPosition()
    {
        float yaw = spawnPointAngle.GetRandomValue();

        if (Helper.RandomOneMinus() < 0)
        {
            yaw = 360f - yaw;
        }

        Vector2 dir = new Vector2(Mathf.Sin(yaw * Mathf.Deg2Rad), Mathf.Cos(yaw * Mathf.Deg2Rad));
        dir.Normalize();

        Vector3 pos = transform.position;
        pos.y = 0;
        // X and Z each draw their own value from spawnPointDistance.
        pos.x += dir.x *  recieverInfo.radarSpawner.spawnPointDistance.GetRandomValue();
        pos.z += dir.y * recieverInfo.radarSpawner.spawnPointDistance.GetRandomValue();
        return pos;
    }

    /// <summary>
    /// Converts Unity's signed counter-clockwise angle into a clockwise angle. For example, from up
    /// to right SignedAngle gives -90, which becomes 270 and then 360 - 270 = 90. Identical
    /// directions give 360.
    /// </summary>
    float GetAngle(Vector2 dirOne, Vector2 dirTwo)
    {
        float angle = Vector2.SignedAngle(dirOne, dirTwo);

        if (angle < 0)
        {
            angle = 360 + angle;
        }

        angle = 360 - angle;
        return angle;
    }

    /// <summary>
    /// Resolves an antenna from the block object index sent over the network; returns null if the
    /// block no longer exists or has no antenna.
    /// </summary>
    Reciever_Antenna GetAntennaFromBlockIndex(uint blockIndex)
    {
        Block block = BlockCreator.GetBlockByObjectIndex(blockIndex);

        if (block == null) {
            return null;
        }

        return block.GetComponent<Reciever_Antenna>();
    }

    #endregion

    #region Behaviour

    public override RGD Serialize_Save()
    {
        if (recieverInfo == null) {
            recieverInfo = ComponentManager<Network_Host>.Value.worldManager.recieverInfo;
        }

        return new RGD_Reciever(RGDType.Block_Reciever, this, recieverInfo);
    }

    public override void Serialize_Create()
    {
        if (recieverInfo == null) {
            recieverInfo = ComponentManager<Network_Host>.Value.worldManager.recieverInfo;
        }

        AddMessage(new Message_Reciever_Create(Messages.Reciever_Create, this, this, recieverInfo));
    }

    /// <summary>
    /// Handles receiver and battery messages, returning the handler's result and false for
    /// unhandled or rejected cases.
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.Reciever_Create:
                {
                    Message_Reciever_Create msgReceiver = msg as Message_Reciever_Create;
                    
                    if (recieverInfo == null) {
                        recieverInfo = ComponentManager<Network_Host>.Value.worldManager.recieverInfo;
                    }

                    // Restores the saved state through a coroutine delayed by one second, rather
                    // than immediately on receipt.
                    StartCoroutine(msgReceiver.rgdReciever.RestoreLate(1f, this, recieverInfo));
                }
                break;

            case Messages.Reciever_Antenna_Connect:
                {
                    Message_Reciever_Antenna msgReciever = msg as Message_Reciever_Antenna;

                    Reciever_Antenna antenna = GetAntennaFromBlockIndex(msgReciever.antennaBlockIndex);

                    if (antenna != null)
                    {
                        return antenna.ConnectToReciever(this);
                    }
                }
                break;
            case Messages.Reciever_SpawnPos:
                {
                    Message_Reciever_SpawnPos msgSpawnPos = msg as Message_Reciever_SpawnPos;

                    if (recieverInfo != null) {
                        recieverInfo.spawnPosition = msgSpawnPos.spawnPos.Value;
                    }
                }
                break;

            #region Battery

            case Messages.Battery_Insert:
                {
                    Message_Battery msgBattery = msg as Message_Battery;
                    Network_Player player = network.GetPlayerFromID(msgBattery.SteamID);

                    if (player != null) {
                        return battery.Insert(player, msgBattery.batteryUsesLeft);
                    }                    
                }
                break;

            case Messages.Battery_Take:
                {
                    Message_Battery msgBattery = msg as Message_Battery;
                    Network_Player player = network.GetPlayerFromID(msgBattery.SteamID);

                    if (player != null) {
                        return battery.Take(player, msgBattery.batteryUsesLeft);
                    }                    
                }
                break;

            case Messages.Battery_Update:
                {
                    Message_Battery msgBattery = msg as Message_Battery;

                    battery.Update(msgBattery.batteryUsesLeft);
                }
                return true;

            case Messages.Battery_OnOff:
                {
                    // On the host, turning on succeeds only if the battery can supply power, while
                    // turning off is always accepted. Clients apply whatever state arrives.
                    // Nothing happens when the battery slot is empty.
                    if (!battery.BatterySlotIsEmpty)
                    {
                        Message_Battery_OnOff msgOnOff = msg as Message_Battery_OnOff;

                        if (Dravelin_Network.IsHost)
                        {
                            if (msgOnOff.on)
                            {
                                if (battery.CanGiveElectricity)
                                {
                                    battery.On = true;
                                    return true;
                                }
                            }
                            else
                            {
                                battery.On = false;
                                return true;
                            }
                        }
                        else
                        {
                            battery.On = msgOnOff.on;
                        }
                    }
                }
                break;

                #endregion

        }

        return false;
    }

    #endregion
}

#region Messages

[Serializable]
public class Message_Reciever_Create : Message_NetworkBehaviour
{
    public RGD_Reciever rgdReciever = null;

    public Message_Reciever_Create(Messages type, MonoBehaviour_Network behaviour, Reciever reciever, RecieverInfo recieverInfo) : base(type, behaviour)
    {
        // Packs the receiver's current state and the shared receiver info with RGDType.None for
        // the network create message.
        this.rgdReciever = new RGD_Reciever(RGDType.None, reciever, recieverInfo);
    }
}

[Serializable]
public class Message_Reciever_Antenna : Message_NetworkBehaviour
{
    public uint antennaBlockIndex = 0;

    public Message_Reciever_Antenna(Messages type, MonoBehaviour_Network behaviour, uint antennaBlockIndex) : base(type, behaviour)
    {
        this.antennaBlockIndex = antennaBlockIndex;
    }
}

[Serializable]
public class Message_Reciever_SpawnPos : Message_NetworkBehaviour
{
    /// <summary>
    /// Stored as SerializableVector3 so it travels inside this [Serializable] message; it is read
    /// back through .Value in Deserialize.
    /// </summary>
    public SerializableVector3 spawnPos;

    public Message_Reciever_SpawnPos(Messages type, MonoBehaviour_Network behaviour, Vector3 spawnPos) : base(type, behaviour)
    {
        this.spawnPos = new SerializableVector3(spawnPos);
    }
}
#endregion

#region Antenna

/// <summary>
/// One antenna block. While unconnected, it searches for a receiver on the host. Once connected, it
/// shows a wire to its socket and a light reporting whether its placement is valid.
/// </summary>
public class Reciever_Antenna : MonoBehaviour
{
    /// <summary>
    /// These flags are written only by Reciever.CheckSignal and combined in HasValidConnection.
    /// </summary>
    [ReadOnly] public bool toCloseToOtherAntenna = false;
    [ReadOnly] public bool toCloseToReciever = false;
    [ReadOnly] public bool toFarAwayFromReciever = false;
    [ReadOnly] public bool onSameAltitudeAsReciever = false;

    /// <summary>
    /// Slot index assigned by Reciever.AddAntenna; it selects the receiver socket the wire ends at.
    /// </summary>
    [ReadOnly] public int socketNumber = 0;

    [SerializeField] Rope wire = null;

    [SerializeField] GameObject light_Off = null;

    [SerializeField] GameObject light_Green = null;

    [SerializeField] GameObject light_Red = null;

    public bool ConnectedToReciever { get { return reciever != null; } }
    /// <summary>
    /// Valid only when connected, on the receiver's level, within the allowed distance band and not
    /// too near another antenna.
    /// </summary>
    public bool HasValidConnection { get { return (!toCloseToOtherAntenna && !toCloseToReciever && !toFarAwayFromReciever && onSameAltitudeAsReciever && ConnectedToReciever); } }

    CanvasHelper canvas = null;
    Block blockScript = null;
    Reciever reciever = null;

    bool hasBeenPlaced = false;
    bool showingText = false;

    void Awake()
    {
        wire.gameObject.SetActive(false);
    }

    public void OnBlockPlaced()
    {
        blockScript = GetComponent<Block>();

        hasBeenPlaced = true;

        canvas = ComponentManager<CanvasHelper>.Value;
    }

    void Update()
    {
        if (!hasBeenPlaced) {
            return;
        }

        if (!ConnectedToReciever)
        {
            SetLight(AntennaLightState.Off);

            Reciever foundReciever = null;
            float closestDistance = float.MaxValue;

            // Each iteration returns from Update unless the receiver's network is set and this
            // peer is the host. Otherwise the loop keeps the nearest receiver that still has a
            // free slot.
            for (int a = 0; a < Reciever.allRecievers.Count; a++)
            {
                Reciever rec = Reciever.allRecievers[a];

                // Need to make sure that scripts aren't uninitialized on clients
                if (rec.network != null && Dravelin_Network.IsHost)
                {
                    if (rec.HasMaxAntennas()) {
                        continue;
                    }

                    float dist = Vector3.Distance(transform.position, rec.transform.position);

                    if (dist < closestDistance)
                    {
                        closestDistance = dist;
                        foundReciever = rec;
                    }
                }
                else
                {
                    return;
                }
            }
            
            if (foundReciever != null)
            {
                Message_Reciever_Antenna msg = new Message_Reciever_Antenna(Messages.Reciever_Antenna_Connect, foundReciever, blockScript.ObjectIndex);

                if (Dravelin_Network.IsHost)
                {
                    // The host connects locally first and broadcasts only if that succeeded, so
                    // peers never learn of a rejected connection.
                    if (ConnectToReciever(foundReciever))
                    {
                        foundReciever.network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
                else
                {
                    foundReciever.network.SendP2P(foundReciever.network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            } 
        }
        else
        {
            // The light is green or red only while the receiver's battery is on; otherwise it
            // stays off.
            if (reciever.battery.On)
            {
                if (HasValidConnection)
                {
                    SetLight(AntennaLightState.Green);
                }
                else
                {
                    SetLight(AntennaLightState.Red);
                }
            }
            else
            {
                SetLight(AntennaLightState.Off);
            }
        }
    }

    void OnDestroy()
    {
        DisconnectFromReciever();
    }

    #region Mouse Events

    void OnMouseOver()
    {
        if (!hasBeenPlaced)
        {
            return;
        }

        if (CanvasHelper.ActiveMenu != MenuType.None || !Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
        {
            // Only hides texts this antenna showed, so another object's prompt is not cleared.
            if (showingText)
            {
                canvas.displayTextManager.HideDisplayTexts();
            }
        }
        else
        {
            if (!ConnectedToReciever)
            {
                canvas.displayTextManager.ShowText(Helper.GetTerm("Radar/AntennaRequiresReciever"), 0);
                showingText = true;
            }
            else
            {
                if (showingText)
                {
                    canvas.displayTextManager.HideDisplayTexts();
                    showingText = false;
                }
            }
        }
    }

    void OnMouseExit()
    {
        if (!hasBeenPlaced)
        {
            return;
        }

        if (showingText)
        {
            canvas.displayTextManager.HideDisplayTexts();
        }
    }

    #endregion

    #region Other

    /// <summary>
    /// Refuses if already connected. The receiver reference is set before AddAntenna because
    /// AddAntenna's CheckSignal reads HasValidConnection, which needs ConnectedToReciever to be
    /// true. On success the wire runs from the antenna to the socket matching the assigned slot.
    /// </summary>
    public bool ConnectToReciever(Reciever reciever)
    {
        if (ConnectedToReciever) {
            return false;
        }

        this.reciever = reciever;

        if (reciever.AddAntenna(this))
        {
            wire.gameObject.SetActive(true);
            wire.SetPosition(0, transform.position);
            wire.SetPosition(1, reciever.sockets[socketNumber].position);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Frees the receiver slot and recomputes its signal before clearing the reference, then hides
    /// the wire. Calling it again while disconnected does nothing.
    /// </summary>
    public void DisconnectFromReciever()
    {
        if (ConnectedToReciever)
        {
            reciever.RemoveAntenna(this);
            reciever = null;
            wire.gameObject.SetActive(false);
        }
    }

    #endregion

    #region Light

    /// <summary>
    /// Toggles only the lights whose state differs from the requested one, leaving exactly one
    /// active without redundant SetActive calls.
    /// </summary>
    void SetLight(AntennaLightState state)
    {
        if (light_Off.activeSelf != (state == AntennaLightState.Off)) {
            light_Off.SetActive(!light_Off.activeSelf);
        }

        if (light_Green.activeSelf != (state == AntennaLightState.Green)) {
            light_Green.SetActive(!light_Green.activeSelf);
        }

        if (light_Red.activeSelf != (state == AntennaLightState.Red)) {
            light_Red.SetActive(!light_Red.activeSelf);
        }
    }

    #endregion

}

#endregion
