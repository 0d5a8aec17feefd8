/*
 * Creates and tracks the networked creatures, seagulls and sharks, on both host and clients. The
 * host creates each creature with fresh entity, object and behaviour indices and broadcasts a
 * create message. Clients rebuild the creatures in Deserialize by calling the same Create methods
 * with the received indices, so both sides hold matching numbers. A static list of Network_Entity
 * lets damage messages find their target by object index; it is emptied on disconnect. The host
 * also makes sure a shark exists after a new game starts or a loaded world arrives.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;

public class Network_Host_Entities : MonoBehaviour_Network, SceneEventInterface
{
    [SerializeField]
    Seagull seagullPrefab;
    [SerializeField]
    Shark sharkPrefab;

    Dravelin_Network network;

    [SerializeField]
    bool spawnShark = true;
    public bool spawnSeagulls = true;
    /// <summary>
    /// Static, so the list is shared and outlives this component. Entities enter through
    /// AddNetworkEntity and leave through RemoveNetworkEntity or the disconnect clear.
    /// </summary>
    static List<Network_Entity> networkEntities = new List<Network_Entity>();

    void Awake()
    {
        ComponentManager<Network_Host_Entities>.Value = this;

        // When a host loads a save, the shark check is not run here; CheckSharkRespawn is hooked
        // to OnWorldReceivedLate instead.
        if (Dravelin_Network.IsHost && !GameManager.IsInNewGame)
        {
            Dravelin_Network.OnWorldReceivedLate += CheckSharkRespawn;
        }
    }

    void Start()
    {
        network = ComponentManager<Dravelin_Network>.Value;

        // Clients never register or spawn here; their creatures arrive only through Deserialize.
        if (!Dravelin_Network.IsHost)
        {
            return;
        }
        if (GameManager.IsInNewGame)
        {
            NetworkUpdateManager.SetIndexForBehaviour(this);
            NetworkUpdateManager.AddBehaviour(this);
        }
        // A shark is spawned on a new game, or on a quick start that does not load a save. The
        // index arguments are, in order: entity index, object index, behaviour index.
        if (GameManager.IsInNewGame || (GameManager.QuickStartGame && !SingletonGeneric<GameManager>.Singleton.loadGameQuickStart))
        {
            if (this.spawnShark)
            {
                CreateShark(GetSharkSpawnPosition(), SaveAndLoad.GetUniqueObjectIndex(), SaveAndLoad.GetUniqueObjectIndex(), NetworkUpdateManager.GetUniqueBehaviourIndex());
            }
        }
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        switch (sceneEvent)
        {
            case SceneEvent.DisconnectFromServer:
                networkEntities.Clear();
                break;

            default:
                break;
        }
    }

    public static void AddNetworkEntity(Network_Entity entity)
    {
        networkEntities.Add(entity);
    }

    public static void RemoveNetworkEntity(Network_Entity entity)
    {
        networkEntities.Remove(entity);
    }

    public static Network_Entity GetEntityFromIndex(uint objectIndex)
    {
        // Linear search; returns null when no registered entity has that index.
        return networkEntities.Find(e => e.ObjectIndex == objectIndex);
    }

    /// <summary>
    /// Called by the host to spawn and by clients replaying Seagull_Create. Only the host
    /// broadcasts, so a client's call sends nothing. The pickup's network ID reuses the entity
    /// index, so pickup tracking and damage lookups refer to the same number.
    /// </summary>
    public Seagull CreateSeagull(Vector3 position, uint entityObjectIndex, uint objectIndex, uint behaviourIndex)
    {
        if (network == null)
        {
            network = ComponentManager<Dravelin_Network>.Value;
        }

        Seagull seagull = Instantiate(seagullPrefab, position, Quaternion.identity);
        seagull.ObjectIndex = objectIndex;
        seagull.BehaviourIndex = behaviourIndex;
        NetworkUpdateManager.AddBehaviour(seagull);
        seagull.entityComponent.ObjectIndex = entityObjectIndex;
        seagull.pickupItem.networkID.ObjectIndex = entityObjectIndex;
        PickupObjectManager.StartTrackingPickup(seagull.pickupItem.networkID);
        AddNetworkEntity(seagull.entityComponent);

        if (Dravelin_Network.IsHost)
        {
            network.RPC(new Message_Seagull_Create(Messages.Seagull_Create, this, seagull), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }

        return seagull;
    }

    /// <summary>
    /// Delayed form for StartCoroutine: waits timeDelay seconds, then creates the shark and
    /// discards the returned instance.
    /// </summary>
    public System.Collections.IEnumerator CreateShark(float timeDelay, Vector3 position, uint entityObjectIndex, uint objectIndex, uint behaviourIndex)
    {
        yield return new WaitForSeconds(timeDelay);

        CreateShark(position, entityObjectIndex, objectIndex, behaviourIndex);
    }

    public Shark CreateShark(Vector3 position, uint entityObjectIndex, uint objectIndex, uint behaviourIndex)
    {
        // Vector3.zero stands for "no position" and is replaced by a random spawn point.
        // CheckSharkRespawn relies on this.
        if (position == Vector3.zero)
        {
            position = GetSharkSpawnPosition();
        }

        if (network == null)
        {
            network = ComponentManager<Dravelin_Network>.Value;
        }

        GameObject go = Instantiate(sharkPrefab.gameObject, position, Quaternion.identity);
        Shark shark = go.GetComponent<Shark>();
        shark.ObjectIndex = objectIndex;
        shark.BehaviourIndex = behaviourIndex;
        NetworkUpdateManager.AddBehaviour(shark);
        shark.entityComponent.ObjectIndex = entityObjectIndex;
        AddNetworkEntity(shark.entityComponent);

        if (Dravelin_Network.IsHost)
        {
            network.RPC(new Message_Shark_Create(Messages.Shark_Create, this, shark), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }

        return shark;
    }

    /// <summary>
    /// Creates one shark with fresh indices, but only when FindObjectOfType finds no shark in the
    /// scene.
    /// </summary>
    private void CheckSharkRespawn()
    {
        Shark shark = FindObjectOfType<Shark>();
        if (shark == null)
        {
            CreateShark(Vector3.zero, SaveAndLoad.GetUniqueObjectIndex(), SaveAndLoad.GetUniqueObjectIndex(), NetworkUpdateManager.GetUniqueBehaviourIndex());
        }
    }

    private Vector3 GetSharkSpawnPosition()
    {
        // Ten units below the locked pivot, offset horizontally by up to 10 units on each axis.
        // The x and z offsets come from two separate insideUnitCircle samples. Example: a pivot at
        // (0, 0, 0) gives y = -10, with x and z each between -10 and 10.
        return SingletonGeneric<GameManager>.Singleton.lockedPivot.position + (Vector3.down * 10f) + (new Vector3(Random.insideUnitCircle.x, 0f, Random.insideUnitCircle.y)) * 10f;
    }

    public override RGD Serialize_Save()
    {
        return new RGD_NetworkBehaviour(RGDType.NetworkBehaviour_NetworkEntities, this);
    }

    /// <summary>
    /// The joiner's snapshot begins with the CreateHostNetworkEntities message, then one create
    /// message per seagull and shark found in the scene. It searches the scene rather than reading
    /// the static list.
    /// </summary>
    public override void Serialize_Create()
    {
        AddMessage(new Message_NetworkBehaviour(Messages.CreateHostNetworkEntities, this));

        Seagull[] seagulls = FindObjectsOfType<Seagull>();
        foreach (Seagull seagull in seagulls)
        {
            AddMessage(new Message_Seagull_Create(Messages.Seagull_Create, this, seagull));
        }

        Shark[] sharks = FindObjectsOfType<Shark>();
        foreach (Shark shark in sharks)
        {
            AddMessage(new Message_Shark_Create(Messages.Shark_Create, this, shark));
        }
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.Seagull_Create:
                Message_Seagull_Create seagullCreate = msg as Message_Seagull_Create;

                CreateSeagull(seagullCreate.Position, seagullCreate.seagullEntityObjectIndex, seagullCreate.seagullObjectIndex, seagullCreate.seagullBehaviourIndex);
                break;

            case Messages.Shark_Create:
                Message_Shark_Create sharkCreate = msg as Message_Shark_Create;

                // The shark is built at the sent position with the sent indices; RestoreShark then
                // applies the rest of the saved shark state to it.
                Shark shark = CreateShark(sharkCreate.rgdShark.Position.Value, sharkCreate.rgdShark.entityObjectIndex, sharkCreate.rgdShark.objectIndex, sharkCreate.rgdShark.behaviourIndex);
                sharkCreate.rgdShark.RestoreShark(shark);
                break;

            case Messages.DamageEntity:
                Message_NetworkEntity_Damage entityDamage = msg as Message_NetworkEntity_Damage;

                Network_Entity entity = GetEntityFromIndex(entityDamage.entityObjectIndex);
                // Damage for an index not in the list is ignored and falls through to return
                // false. True is returned only when the damage was applied.
                if (entity != null)
                {
                    entity.Damage(entityDamage.damage, entityDamage.HitPosition, entityDamage.HitNormal, entityDamage.damageType);
                    return true;
                }
                break;

            default:
                break;
        }

        return false;
    }
}
