/*
 * Collects the active Equipment components on the player and its children and keeps their equipped
 * state in step over the network. Equip and UnEquip find the component matching an item, change it
 * and, when sendNetworkInfo is set, send its array index over the network. The receiving side
 * applies that index through EquipItemNetwork or UnEquipItemNetwork. A joining peer gets all
 * equipped indexes at once through Message_Equipment_Create and HandleCreateMessage. Update ticks
 * equipped items only for the local player.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerEquipment : MonoBehaviour
{
    [SerializeField]
    private Network_Player playerNetwork;

    private Equipment[] equipment;

    void Awake()
    {
        // The order of this array is the index sent in messages, so every copy of the player must
        // list its active Equipment children in the same order.
        equipment = GetComponentsInChildren<Equipment>();
    }

    void Start()
    {
        if (playerNetwork.IsLocalPlayer)
            ComponentManager<PlayerEquipment>.Value = this;
    }

    void Update()
    {
        if (playerNetwork.IsLocalPlayer)
        {
            for (int i = 0; i < equipment.Length; i++)
            {
                if(equipment[i].Equipped)
                {
                    equipment[i].UpdateEquipment();
                }
            }
        } 
    }

    public void Equip(ItemInstance item, Slot_Equip slot)
    {
        int equipmentIndex = -1;
        var equipmentToEquip = GetEquipmentFromBaseItem(item.baseItem, ref equipmentIndex);

        if (equipmentToEquip != null)
        {
            equipmentToEquip.Equip(slot);

            if (equipmentToEquip.sendNetworkInfo)
            {
                Message_Equipment equipMsg = new Message_Equipment(Messages.Equipment_Equip, playerNetwork, equipmentIndex);

                // A host sends the message to all other players by RPC; a client sends it
                // peer-to-peer. Both go reliably on the game channel.
                if (Dravelin_Network.IsHost)
                    playerNetwork.Network.RPC(equipMsg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                else
                    playerNetwork.SendP2P(equipMsg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }

    public void UnEquip(ItemInstance item)
    {
        int equipmentIndex = -1;
        var equipmentToUnEquip = GetEquipmentFromBaseItem(item.baseItem, ref equipmentIndex);

        if (equipmentToUnEquip != null)
        {
            equipmentToUnEquip.UnEquip();

            if (equipmentToUnEquip.sendNetworkInfo)
            {
                Message_Equipment equipMsg = new Message_Equipment(Messages.Equipment_UnEquip, playerNetwork, equipmentIndex);

                if (Dravelin_Network.IsHost)
                    playerNetwork.Network.RPC(equipMsg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                else
                    playerNetwork.SendP2P(equipMsg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }

    public bool EquipItemNetwork(int equipmentIndex)
    {
        // Out-of-range indexes and items already equipped return false, so duplicate or stale
        // messages change nothing.
        if (equipmentIndex < 0 || equipmentIndex >= equipment.Length)
        {
            return false;
        }

        var equipmentToEquip = equipment[equipmentIndex];

        if (equipmentToEquip == null || equipmentToEquip.Equipped)
        {
            return false;
        }

        // Remote equips have no slot, so equippedSlot stays null for them.
        equipmentToEquip.Equip(null);
        return true;
    }

    public bool UnEquipItemNetwork(int equipmentIndex)
    {
        if (equipmentIndex < 0 || equipmentIndex >= equipment.Length)
        {
            return false;
        }

        var equipmentToUnEquip = equipment[equipmentIndex];

        // Unequipping an item that is not equipped likewise returns false without any change.
        if (equipmentToUnEquip == null || !equipmentToUnEquip.Equipped)
        {
            return false;
        }

        equipmentToUnEquip.UnEquip();
        return true;
    }

    public List<int> GetEquipedIndexes()
    {
        var list = new List<int>();
        for (int i = 0; i < equipment.Length; i++)
        {
            if (equipment[i].Equipped)
            {
                list.Add(i);
            }
        }

        return list;
    }

    public void HandleCreateMessage(Message_Equipment_Create msg)
    {
        // Each index is applied in turn; for example, [0, 2] equips the first and third
        // components. Invalid indexes are skipped by EquipItemNetwork.
        for (int i = 0; i < msg.equipedIndexes.Length; i++)
        {
            EquipItemNetwork(msg.equipedIndexes[i]);
        }
    }

    private Equipment GetEquipmentFromBaseItem(Item_Base item, ref int index)
    {
        for (int i = 0; i < equipment.Length; i++)
        {
            // Matches on UniqueIndex and returns the first hit. With no match, index is set to -1
            // and null is returned, which makes Equip and UnEquip do nothing.
            if (equipment[i].equipableItem.UniqueIndex == item.UniqueIndex)
            {
                index = i;
                return equipment[i];
            }
        }

        index = -1;
        return null;
    }
}

[System.Serializable]
public class Message_Equipment_Create : Message_NetworkBehaviour
{
    public int[] equipedIndexes;

    public Message_Equipment_Create(Messages type, MonoBehaviour_Network behaviour, PlayerEquipment playerEquipment) : base(type, behaviour)
    {
        // Takes a snapshot of the indexes equipped at construction time.
        equipedIndexes = playerEquipment.GetEquipedIndexes().ToArray();
    }
}

[System.Serializable]
public class Message_Equipment : Message_NetworkBehaviour
{
    public int equipmentIndex;

    public Message_Equipment(Messages type, MonoBehaviour_Network behaviour, int equipmentIndex) : base(type, behaviour)
    {
        this.equipmentIndex = equipmentIndex;
    }
}
