/*
 * Picks up networked pickup items that enter a trigger, as long as they don't require hands. It
 * turns off their floating and colliders, parents them to the collector, and later hands them all
 * to a player or removes them. The host decides both collection and clearing: it broadcasts the
 * message to other peers and applies it locally, while a client only sends the request to the host
 * and leaves its own state unchanged. Collectors that are not player-controlled are saved and sent
 * in creation messages with the indices of their held items, so peers can re-collect those items
 * without sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using Steamworks;

public class ItemCollector : MonoBehaviour_Network
{
    /// <summary>
    /// Invoked after each successful CollectItem, whether a local trigger or a network message
    /// started it.
    /// </summary>
    public Action OnItemCollect;

    public LayerMask collectMask;
    [SerializeField] private Collider collectorCollider;
    [SerializeField, EventRef] string eventRef_collect;

    private Dravelin_Network network;
    public bool playerControlled = true;
    /// <summary>
    /// Items currently held; CollectItem fills it and only ClearCollectedItems empties it.
    /// </summary>
    public List<PickupItem_Networked> collectedItems = new List<PickupItem_Networked>();

    private void Start()
    {
        network = ComponentManager<Dravelin_Network>.Value;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Ignores contacts while the collector's own collider is disabled.
        if (!collectorCollider.enabled) { return; }
        if(Helper.ObjectIsOnLayer(other.transform.gameObject, collectMask))
        {
            // The hit collider may belong to a child of the item, so the item component is
            // searched up the hierarchy.
            PickupItem_Networked item = other.transform.GetComponentInParent<PickupItem_Networked>();
            if (item != null)
            {
                var pickup = item.PickupItem;
                if (pickup.requiresHands == false)
                {
                    Message_ItemCollectorCollect msg = new Message_ItemCollectorCollect(Messages.ItemCollectorCollect, this, item);
                    // A collector that is not player-controlled acts only on the host; on a client
                    // its trigger contacts are ignored.
                    if (playerControlled)
                    { 
                        if (Dravelin_Network.IsHost)
                        {
                            network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                            CollectItem(item);
                        }
                        else
                        {
                            // The client only asks the host; CollectItem runs on this machine only
                            // when a matching message is deserialized.
                            network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                        }
                    }
                    else
                    {
                        if (Dravelin_Network.IsHost)
                        {
                            network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);                            
                            CollectItem(item);
                        }
                    }
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Releases held items with no player, so each is removed through PickupObjectManager
        // without a Steam ID.
        if (collectedItems.Count > 0)
        {
            ClearCollectedItems(null);
        }
    }

    public void AddCollectedItemsToPlayer(Network_Player collectingPlayer)
    {
        if(collectedItems.Count == 0)
        {
            return;
        }

        // The stat counts only for a local player using a player-controlled collector; for
        // example, 3 held items add 3 to the hook count.
        if (collectingPlayer.IsLocalPlayer && playerControlled)
        {
            AchievementHandler.Stat_player_hookCount += collectedItems.Count;

            AchievementHandler.SetStat(StatType.stat_player_hookCount, AchievementHandler.Stat_player_hookCount);
        }

        Message_NetworkBehaviour_SteamID msg = new Message_NetworkBehaviour_SteamID(Messages.ItemCollectorClear, this, collectingPlayer.steamID);
        if (Dravelin_Network.IsHost)
        {
            network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            ClearCollectedItems(collectingPlayer);
        }
        else
        {
            network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    /// <summary>
    /// Returns false for a null item, or one whose WaterFloatDravelin2 is missing or already
    /// disabled. Disabling that component marks the item as taken, so collecting the same item
    /// twice is rejected the second time.
    /// </summary>
    public bool CollectItem(PickupItem_Networked item, bool playSound = true)
    {
        if(item == null) { return false; }

        WaterFloatDravelin2 waterFloat = item.GetComponent<WaterFloatDravelin2>();
        if(waterFloat == null || !waterFloat.enabled)
        {
            return false;
        }
        waterFloat.enabled = false;
        // Removes the item from its spawner's list and notifies the spawner, so it no longer
        // counts among spawned objects.
        if(item.spawner != null && item.spawner.spawnedObjects.Contains(item))
        {
            if(item.spawner.OnRemoveSpawn != null)
            {
                item.spawner.OnRemoveSpawn(item.gameObject);
            }
            item.spawner.spawnedObjects.Remove(item);
        }
        Collider[] itemColliders = item.GetComponentsInChildren<Collider>();
        foreach (var c in itemColliders)
        {
            c.enabled = false;
        }
        // The item then moves with the collector, held at its origin.
        item.transform.SetParent(transform);
        item.transform.localPosition = Vector3.zero;

        collectedItems.Add(item);

        if (playSound)
        {
            if (!string.IsNullOrEmpty(eventRef_collect))
            {
                RuntimeManager.PlayOneShot(eventRef_collect, transform.position);
            }
        }

        if(OnItemCollect != null)
        {
            OnItemCollect();
        }

        return true;
    }

    /// <summary>
    /// Undoes CollectItem's collider and float changes on each held item, then hands it to
    /// PickupObjectManager, passing the player's Steam ID when a player is given. Returns false
    /// when nothing was held.
    /// </summary>
    private bool ClearCollectedItems(Network_Player collectingPlayer)
    {
        if(collectedItems.Count == 0)
        {
            return false;
        }

        foreach(PickupItem_Networked item in collectedItems)
        {
            Collider[] itemColliders = item.GetComponentsInChildren<Collider>();
            foreach (var c in itemColliders)
            {
                c.enabled = true;
            }
            item.GetComponent<WaterFloatDravelin2>().enabled = true;

            if (collectingPlayer == null)
            {
                PickupObjectManager.RemovePickupItem(item);
            }
            else
            {
                PickupObjectManager.RemovePickupItem(item,collectingPlayer.steamID);
            }
        }
        collectedItems.Clear();

        return true;
    }

    /// <summary>
    /// Only collectors that are not player-controlled are saved, tied to their parent Block;
    /// player-controlled ones return null.
    /// </summary>
    public override RGD Serialize_Save()
    {
        if (!playerControlled)
        {
            return new RGD_ItemCollector(RGDType.Block_ItemCollector, GetComponentInParent<Block>(), this);
        }
        return null;
    }

    public override void Serialize_Create()
    {
        if (!playerControlled)
        {
            AddMessage(new Message_ItemCollectorCreate(Messages.ItemCollectorCreate, this));
        }
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        // A message may arrive before Start has set the network reference, so it is fetched here
        // as well.
        if (network == null)
        {
            network = ComponentManager<Dravelin_Network>.Value;
        }

        switch (msg.type)
        {
            case Messages.ItemCollectorCreate:
                if (!playerControlled)
                {
                    Message_ItemCollectorCreate _create = msg as Message_ItemCollectorCreate;

                    foreach (uint itemIndex in _create.collectedItems)
                    {
                        PickupItem_Networked item = PickupObjectManager.GetTrackedItemFromIndex(itemIndex);
                        if(item != null)
                        {
                            // Restores the held state without sound; indices that resolve to no
                            // tracked item are skipped.
                            CollectItem(item, false);
                        }
                    }
                }

                // Returns false even when items were collected.
                return false;
            case Messages.ItemCollectorCollect:
                Message_ItemCollectorCollect _collect = msg as Message_ItemCollectorCollect;

                PickupItem_Networked pickupItem = PickupObjectManager.GetTrackedItemFromIndex(_collect.pickupNetworkObjectIndex);

                if (pickupItem != null)
                {
                    // The result reports whether the item was actually taken.
                    return CollectItem(pickupItem);
                }

                return false;
            case Messages.ItemCollectorClear:
                Message_NetworkBehaviour_SteamID _clear = msg as Message_NetworkBehaviour_SteamID;
                if (network != null)
                {
                    return ClearCollectedItems(network.GetPlayerFromID(_clear.SteamID));
                }

                return false;
           
            default:
                return false;
        }
    }
}
[Serializable]
public class Message_ItemCollectorCreate : Message_NetworkBehaviour
{
    /// <summary>
    /// Object indices of the held items in list order; receivers resolve them with
    /// PickupObjectManager.GetTrackedItemFromIndex.
    /// </summary>
    public uint[] collectedItems;

    public Message_ItemCollectorCreate(Messages type, ItemCollector itemCollector) : base(type, itemCollector)
    {
        List<uint> cItems = new List<uint>();
        foreach(PickupItem_Networked item in itemCollector.collectedItems)
        {
            cItems.Add(item.ObjectIndex);
        }

        collectedItems = cItems.ToArray();
    }
}

[Serializable]
public class Message_ItemCollectorCollect : Message_NetworkBehaviour
{
    /// <summary>
    /// The network object index lets each receiver resolve its own instance of the item.
    /// </summary>
    public uint pickupNetworkObjectIndex;

    public Message_ItemCollectorCollect(Messages type, MonoBehaviour_Network behaviour, PickupItem_Networked pickupNetworked) : base(type, behaviour)
    {
        pickupNetworkObjectIndex = pickupNetworked.ObjectIndex;
    }
}
