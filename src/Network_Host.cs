/*
 * Runs the host's world-level sync: water and sky time, raft pose, landmarks, weather, written
 * texts and entity damage. On the host, Update drives UpdateNetworkTick, which sends what
 * Serialize_Update collects. Serialize_Create collects the full snapshot that a joining client
 * receives. On the receiving side, Deserialize switches on the message type and applies each
 * payload to the referenced managers. The Message_ classes below copy their values in their
 * constructors, so each message is a snapshot of the moment it is built.
 */
using Sirenix.OdinInspector;
using Steamworks;
using System;
using UnityEngine;

public class Network_Host : MonoBehaviour_NetworkTick
{
    public Network_Water water;
    public Raft raft;
    public RaftCollisionManager raftCollisionManager;
    [HideInInspector]
    public AzureSkyController skyController;

    [Header("References")]
    [Space(20f)]
    public ObjectSpawnerManager spawnerManager;
    public WorldManager worldManager;
    public TextWriterManager textWriterManager;
    [SerializeField, ReadOnly]
    Network_Host_Entities entities;

    [ReadOnly]
    public WeatherManager weatherManager;

    Dravelin_Network network;

    /// <summary>
    /// Registered in Awake, so other components can look it up in their own Start.
    /// </summary>
    void Awake()
    {
        ComponentManager<Network_Host>.Value = this;
    }

    void Start()
    {
        // The inspector reference wins; the scene search runs only when none was assigned.
        if (water == null)
        {
            water = FindObjectOfType<Network_Water>();
        }

        this.skyController = ComponentManager<AzureSkyController>.Value;
        this.network = ComponentManager<Dravelin_Network>.Value;
        this.weatherManager = ComponentManager<WeatherManager>.Value;

        // Lets the network object reach this host behaviour through its hostNetwork field.
        network.hostNetwork = this;

        // Only a host starting a new game assigns a behaviour index and registers with the update
        // manager here. In every other case, this Start leaves the update manager untouched.
        if (Dravelin_Network.IsHost && GameManager.IsInNewGame)
        {
            NetworkUpdateManager.SetIndexForBehaviour(this);
            NetworkUpdateManager.AddBehaviour(this);
        }
    }

    void Update()
    {
        // Only the host produces ticks. On clients this component only consumes messages through
        // Deserialize.
        if (Dravelin_Network.IsHost)
        {
            UpdateNetworkTick();
        }
    }

    public void DamageEntity(Network_Entity entity, Transform hitTransform, float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        // Damage is scaled by the tag of the transform that was hit. Example: 10 damage to
        // Entity_Head becomes 30, and to Entity_Chest becomes 20. Any other tag, or a null
        // hitTransform, leaves it at 10.
        float headshotMultiplier = 3f;
        float chestMultiplier = 2f;
        float damageToDeal = damage;
        if (hitTransform != null)
        {
            if (hitTransform.tag == "Entity_Head")
            {
                damageToDeal *= headshotMultiplier;
            }
            else if (hitTransform.tag == "Entity_Chest")
            {
                damageToDeal *= chestMultiplier;
            }
        }

        // The message carries the already multiplied damage, so receivers apply it as is. It names
        // entities as its behaviour; DamageEntity is handled in Network_Host_Entities.Deserialize.
        Message_NetworkEntity_Damage msg = new Message_NetworkEntity_Damage(Messages.DamageEntity, entities, entity.ObjectIndex, damageToDeal, hitPoint, hitNormal, damageType);

        // Returns only when all three hold: friendly fire is off, the target is a Player, and the
        // damage source is a Player. If any of the three differs, the hit goes through.
        if (!(GameManager.FriendlyFire || entity.entityType != EntityType.Player || damageType != EntityType.Player))
        {
            return;
        }

        // The host applies the damage locally and relays it to all other peers. A client does not
        // change the entity itself and sends the message to the host only.
        if (Dravelin_Network.IsHost)
        {
            entity.Damage(damageToDeal, hitPoint, hitNormal, damageType);
            network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        else
        {
            network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    public override RGD Serialize_Save()
    {
        return new RGD_NetworkBehaviour(RGDType.NetworkBehaviour_NetworkHost, this);
    }

    /// <summary>
    /// The snapshot starts with the CreateHostNetwork message, followed by world, raft, landmark,
    /// weather and text state. Weather is sent with instant set to true, so the joiner starts in
    /// the current weather rather than blending into it.
    /// </summary>
    public override void Serialize_Create()
    {
        AddMessage(new Message_NetworkBehaviour(Messages.CreateHostNetwork, this));
        AddMessage(new Message_WorldInfo_Create(Messages.WorldInfo_Create, this, water, skyController, worldManager.shiftCounter));
        AddMessage(new Message_Raft(Messages.Raft_Create, this, raft, raftCollisionManager));
        AddMessage(new Message_WorldManager_CreateLandmarks(Messages.WorldManager_CreateLandmarks, this));
        AddMessage(new Message_WeatherManager_SetWeather(Messages.WeatherManager_SetWeather, this, weatherManager.GetCurrentWeatherIndex(), true));
        AddMessage(new Message_TextWriter_Create(Messages.TextWriter_Create, this, textWriterManager));
    }

    /// <summary>
    /// Per-tick updates carry only the values that keep changing: water and sky time, plus the
    /// raft's pose and speed.
    /// </summary>
    public override void Serialize_Update()
    {
        AddMessage(new Message_WorldInfo_Update(Messages.WorldInfo_Update, this, water, skyController));
        AddMessage(new Message_Raft(Messages.Raft_Update, this, raft, raftCollisionManager));
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.WorldInfo_Create:
                Message_WorldInfo_Create worldInfoCreate = msg as Message_WorldInfo_Create;
                // The water is placed at height 0; only its horizontal position travels in the
                // message.
                water.transform.position = new Vector3(worldInfoCreate.waterXpos, 0f, worldInfoCreate.waterZpos);
                water.SetWaterTime(worldInfoCreate.waterTime);
                skyController.AzureSetTime(worldInfoCreate.timeOfDay, skyController.Azure_DayCycle);
                WorldManager.DayCounter = worldInfoCreate.dayCounter;
                GameManager.TimePlayed = worldInfoCreate.timePlayedSeconds;

                // Only clients store the sender's shift count, and they store it in
                // recievedShiftCount rather than in shiftCount.
                if (!Dravelin_Network.IsHost)
                {
                    worldManager.recievedShiftCount = worldInfoCreate.shiftCount;
                }
                break;

            case Messages.WorldInfo_Update:
                Message_WorldInfo_Update worldInfoUpdate = msg as Message_WorldInfo_Update;
                // Ongoing updates go through SetNetworkWaterTime, while the create path uses
                // SetWaterTime.
                water.SetNetworkWaterTime(worldInfoUpdate.waterTime);
                skyController.AzureSetTime(worldInfoUpdate.timeOfDay, skyController.Azure_DayCycle);
                break;

            case Messages.Raft_Create:
                Message_Raft raftCreate = msg as Message_Raft;
                Transform raftRenderer = raft.transform;
                Vector3 raftCreatePos = new Vector3(raftCreate.xPos, 0f, raftCreate.zPos);

                // The collision manager and the raft transform are both moved to the same point,
                // but the yaw is applied only to the collision manager.
                raftCollisionManager.transform.position = raftCreatePos;
                raftRenderer.position = raftCreatePos;
                raftCollisionManager.transform.eulerAngles = new Vector3(0f, raftCreate.yRot, 0f);
                break;

            case Messages.Raft_Update:
                Message_Raft raftUpdate = msg as Message_Raft;
                if (raft != null)
                {
                    raft.SetNetworkProperties(raftUpdate);
                }
                break;

            case Messages.WorldManager_ResetWorldToCenter:
                Message_WorldManager_Shift shiftReciept = (Message_WorldManager_Shift)msg;

                // The shift is applied on every receiver, the host included, but only clients take
                // over the sent shift count.
                worldManager.ResetToCenter(shiftReciept.offsetX, shiftReciept.offsetZ);

                if (!Dravelin_Network.IsHost)
                {
                    worldManager.shiftCounter = shiftReciept.newShiftCount;
                }
                break;

            case Messages.WorldManager_CreateLandmarks:
                Message_WorldManager_CreateLandmarks createLandmarksMsg = (Message_WorldManager_CreateLandmarks)msg;

                worldManager.RestoreLandmarks(createLandmarksMsg);
                break;

            case Messages.WeatherManager_SetWeather:
                Message_WeatherManager_SetWeather setWeatherMsg = msg as Message_WeatherManager_SetWeather;

                weatherManager.SetWeather(setWeatherMsg.weatherIndex, setWeatherMsg.instant);
                break;

            case Messages.TextWriter_Create:
                Message_TextWriter_Create textWriterMsg = msg as Message_TextWriter_Create;
                textWriterManager.RestoreTexts(textWriterMsg);
                break;

            default:
                break;
        }

        return false;
    }
}

/// <summary>
/// Captures water position and time, sky timeline, shift count, day counter and time played, all at
/// construction.
/// </summary>
[System.Serializable]
public class Message_WorldInfo_Create : Message_NetworkBehaviour
{
    public float waterXpos;
    public float waterZpos;
    public float waterTime;
    public float timeOfDay;
    public int shiftCount;
    public int dayCounter;
    public float timePlayedSeconds;

    public Message_WorldInfo_Create(Messages type, MonoBehaviour_Network behaviour, Network_Water water, AzureSkyController skyController, int shiftCount) : base(type, behaviour)
    {
        waterXpos = water.transform.position.x;
        waterZpos = water.transform.position.z;
        waterTime = water.WaterTime;
        timeOfDay = skyController.Azure_Timeline;
        this.shiftCount = shiftCount;
        this.dayCounter = WorldManager.DayCounter;
        this.timePlayedSeconds = GameManager.TimePlayed;
    }
}

[System.Serializable]
public class Message_WorldInfo_Update : Message_NetworkBehaviour
{
    public float waterTime;
    public float timeOfDay;

    public Message_WorldInfo_Update(Messages type, MonoBehaviour_Network behaviour, Network_Water water, AzureSkyController skyController) : base(type, behaviour)
    {
        waterTime = water.WaterTime;
        timeOfDay = skyController.Azure_Timeline;
    }
}

[System.Serializable]
public class Message_Raft : Message_NetworkBehaviour
{
    public float xPos;
    public float zPos;
    public float yRot;
    /// <summary>
    /// Holds the squared speed from Velocity.sqrMagnitude, not a vector and not the plain speed. A
    /// velocity of (3, 0, 4) is sent as 25.
    /// </summary>
    public float velocity;

    public Message_Raft(Messages type, MonoBehaviour_Network behaviour, Raft raft, RaftCollisionManager raftCollisionManager) : base(type, behaviour)
    {
        // Position and yaw are read from the collision manager's transform, which is also where
        // Raft_Create writes them back.
        xPos = raftCollisionManager.transform.position.x;
        zPos = raftCollisionManager.transform.position.z;
        yRot = raftCollisionManager.transform.eulerAngles.y;
        velocity = raft.Velocity.sqrMagnitude;
    }
}

[System.Serializable]
public class Message_NetworkEntity_Damage : Message_NetworkBehaviour
{
    public EntityType damageType;
    public uint entityObjectIndex;
    public float damage;

    /// <summary>
    /// Hit position and normal are stored as separate private floats. The HitPosition and HitNormal
    /// properties rebuild Vector3 values from them, and only the constructor can set them.
    /// </summary>
    float posX;
    float posY;
    float posZ;

    float hitNormalX;
    float hitNormalY;
    float hitNormalZ;

    public Message_NetworkEntity_Damage(Messages type, MonoBehaviour_Network behaviour, uint entityObjectIndex, float damage, Vector3 hitPosition, Vector3 hitNormal, EntityType damageType) : base(type, behaviour)
    {
        this.entityObjectIndex = entityObjectIndex;
        this.damage = damage;
        this.HitPosition = hitPosition;
        this.HitNormal = hitNormal;
        this.damageType = damageType;
    }

    public Vector3 HitPosition
    {
        get
        {
            return new Vector3(posX, posY, posZ);
        }
        private set
        {
            posX = value.x;
            posY = value.y;
            posZ = value.z;
        }
    }

    public Vector3 HitNormal
    {
        get
        {
            return new Vector3(hitNormalX, hitNormalY, hitNormalZ);
        }
        private set
        {
            hitNormalX = value.x;
            hitNormalY = value.y;
            hitNormalZ = value.z;
        }
    }
}
