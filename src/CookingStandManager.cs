/*
 * Per-player network component that routes cooking stand actions and fast-forwards cooking while
 * time is skipped. The actions are inserting food, adding fuel, collecting results and completing
 * slots. Local calls run the stand's own logic with the owning Network_Player's IsLocalPlayer,
 * then add animation and FMOD sound. Deserialize reaches the same methods when a peer's message
 * arrives, so both sides run one path. Stands are found by ObjectIndex in the static
 * allCookingStands list, and every message carries that index instead of a reference. The
 * Message_CookingStand classes below build those payloads, turning items and slots into indexes
 * that the receiver resolves against its own copy of the stand.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using Sirenix.OdinInspector;

public class CookingStandManager : MonoBehaviour_Network, SceneEventInterface
{
    /// <summary>
    /// FMOD event paths: pour water plays when salt water is inserted, and fill water plays when
    /// something is collected from a purifier.
    /// </summary>
    [SerializeField][Title("FMOD")][EventRef] string eventRef_pourWater;
    [SerializeField][EventRef] string eventRef_fillWater;
    /// <summary>
    /// Static, so every manager and the message constructors share one registry; entries are
    /// matched by ObjectIndex, and the list is emptied on leaving a server so lookups do not find
    /// stands from the previous session.
    /// </summary>
    public static List<CookingStand> allCookingStands = new List<CookingStand>();
    /// <summary>
    /// Owning player, found on a parent object; its IsLocalPlayer tells the stand whether an action
    /// is this machine's own or a replayed remote one.
    /// </summary>
    Network_Player playerNetwork;

    private void Start()
    {
        // Cached once here; IncrementFuel and CollectItem fetch it again if it is still unset when
        // they run.
        playerNetwork = GetComponentInParent<Network_Player>();
    }

    /// <summary>
    /// 世界事件回调函数，用于处理场景事件
    /// </summary>
    /// <param name="sceneEvent">场景事件类型</param>
    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.Leave_Server)
        {
            allCookingStands.Clear();  //离开服务器的时候清空列表
        }
    }


    /// <summary>
    /// 推进时间以更新烹饪炉的状态。
    /// 此方法考虑了每个烹饪槽和燃料源的经过时间，以更新烹饪进度。
    /// </summary>
    /// <param name="secondsToForward">要推进的秒数，表示时间步长。</param>
    public void ForwardTime(float secondsToForward)
    {
        // 遍历所有注册的烹饪炉
        foreach (CookingStand stand in allCookingStands)
        {
            // 只有在炉子正在燃烧时，才更新烹饪进度
            if (stand.fuel.IsBurning())
            {
                float secondsLeftInFuelSource = stand.fuel.GetBurnSecondsLeft(); //取出此炉子拥有的燃料剩余燃烧时间
                // Example: forwarding 100 s with 60 s of fuel left clamps to 60. Slots with 30 s
                // and 45 s left both get 60 s added, and the fuel gets min(60, 45) = 45 s, so fuel
                // is spent only as long as the longest slot still needed it.
                float secondsToForwardToFuelSource = Mathf.Clamp(secondsToForward, 0, secondsLeftInFuelSource); //限制推动时间，如果它大于剩余燃烧时间，则推动时间等于实际有的燃烧时间
                // 跟踪所有烹饪槽最大剩余时间，以确定是否应将燃料源推动到该时间
                float cookingSlotMaxWaitTime = 0.0f;

                // 遍历炉子的所有烹饪槽
                foreach (CookingSlot cookingSlot in stand.cookingSlots)
                {
                    // 只有在此炉子槽里有东西的条件下才应该更新炉子状态
                    if (cookingSlot.IsBusy && !cookingSlot.IsComplete)
                    {
                        // 更新炉子最大剩余时间
                        if (cookingSlot.CookingTimeLeft >= cookingSlotMaxWaitTime)
                        {
                            // CookingTimeLeft is read before this slot's timer is advanced, so the
                            // maximum reflects the time remaining at the start of the skip; if no
                            // slot is active the maximum stays 0 and the fuel is not advanced at
                            // all.
                            cookingSlotMaxWaitTime = cookingSlot.CookingTimeLeft;
                        }

                        // 推动逻辑
                        cookingSlot.IncrementTimer(secondsToForwardToFuelSource);
                    }
                }

                // 驱动燃料来源走这边，这是实际推进逻辑
                stand.fuel.IncrementTimer(secondsToForwardToFuelSource < cookingSlotMaxWaitTime ? secondsToForwardToFuelSource : cookingSlotMaxWaitTime);
            }
        }
    }

    /// <summary>
    /// 尝试插入新的食材到烹饪机，支持所有类型的烹饪机（烤架，切菜板，搅拌机等）
    /// </summary>
    /// <param name="itemToInsert">The item that is to be inserted on the cooking stand</param>
    /// <param name="emptySlots">The empty slots found that have the same type as the item to insert</param>
    /// <param name="stand">The actual cooking stand that is shared between all players</param>
    public bool InsertItem(Item_Base itemToInsert, CookingSlot[] emptySlots, CookingStand stand)
    {
        // Any null argument rejects the insert before the stand, animation or sound is touched; a
        // Deserialize insert whose slot list could not be rebuilt ends here as false.
        if (itemToInsert == null || emptySlots == null || stand == null)
        {
            return false;
        }

        // Let the cooking stand handle the rest
        stand.InsertItem(itemToInsert, emptySlots, playerNetwork.IsLocalPlayer);

        // Set animation & play sound
        playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_Plant, true);
        // Only salt water gets the pour sound. Once past the null check the method reports true
        // whatever the stand did with the item.
        FoodType foodType = itemToInsert.settings_consumeable.FoodType;

        if (foodType == FoodType.SaltWater)
        {
            RuntimeManager.PlayOneShot(eventRef_pourWater, playerNetwork.transform.position);
        }

        // Return true, because the item was able to insert
        return true;
    }

    /// <summary>
    /// 尝试将燃料添加到烹饪机
    /// </summary>
    /// <param name="stand">The actual cooking stand that is shared between all players</param>
    /// <param name="incrementAmount">The amount of fuel to add</param>
    public bool IncrementFuel(CookingStand stand, int incrementAmount)
    {
        // A null stand also covers Deserialize passing on a failed ObjectIndex lookup.
        if (stand == null)
        {
            Debug.Log("NULL, could not increment fuel... stand is null");
            return false;
        }

        // Fetched again in case the cached reference is still unset when this runs, for example
        // before Start.
        if (playerNetwork == null)
        {
            playerNetwork = GetComponentInParent<Network_Player>();
        }

        if (playerNetwork == null)
        {
            Debug.Log("NULL, could not increment fuel... playernetwork is null");
            return false;
        }

        // The animation plays only when the stand accepted the fuel, and that same result is
        // returned to the caller.
        if (stand.IncrementFuel(incrementAmount, playerNetwork.IsLocalPlayer))
        {
            playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_Plant, true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 从烤架中取出食物。
    /// 此函数负责验证传入的食材是否可以被取出，并更新烤架、玩家网络状态及动画。
    /// </summary>
    /// <param name="stand">烤架实例。</param>
    /// <param name="slotToCollect">要收集的烹饪槽。</param>
    /// <returns>如果成功取出，则返回 true；否则返回 false。</returns>
    public bool CollectItem(CookingStand stand, CookingSlot slotToCollect)
    {
        // 确保已获取玩家网络组件
        if (playerNetwork == null)
        {
            playerNetwork = GetComponentInParent<Network_Player>();
        }

        // The stand decides success; for the purifier, a remote call always succeeds while a local
        // one depends on the drink being held.
        if (stand.CollectItem(slotToCollect, playerNetwork.IsLocalPlayer))
        {
            // 在收集过程中设置动画
            playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_GrabItem, false);

            // 如果炉子是水净化机, 则播放相应的采集音效
            if (stand is CookingStand_Purifier)
            {
                RuntimeManager.PlayOneShot(eventRef_fillWater, playerNetwork.transform.position);
            }

            // 返回一个布尔值，因为成功收集了食物
            return true;
        }

        // 根据道具的验证返回一个布尔值
        return false;
    }

    /// <summary>
    /// 根据对象索引查找对应的烹饪台。
    /// </summary>
    /// <param name="objectIndex">对象索引，用于查找特定的烹饪台。</param>
    /// <returns>返回找到的烹饪台对象，如果没有找到则返回null。</returns>
    public CookingStand GetCookingStandByObjectIndex(uint objectIndex)
    {
        // 从所有烹饪炉中查找具有指定对象索引的烹饪炉
        return allCookingStands.Find(s => s.ObjectIndex == objectIndex);
    }


    /// <summary>
    ///-------------------- Networking -----------------------------------
    /// </summary>

    public override void Serialize_Create()
    {
        // Queues one message whose constructor snapshots every registered stand; receivers restore
        // them in the CookingStandManager_Create case.
        AddMessage(new Message_CookingStand_Create(Messages.CookingStandManager_Create, this));
    }

    /// <summary>
    /// Applies a peer's message to the local copy of a stand. Each case resolves the stand by the
    /// ObjectIndex in the message. A failed lookup makes the case break and the method return
    /// false. The insert, fuel and collect cases return what a local call would.
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.CookingStandManager_Create:
                {
                    Message_CookingStand_Create message = msg as Message_CookingStand_Create;

                    for (int j = 0; j < message.rgdCookingStands.Count; j++)
                    {
                        RGD_CookingStand data = message.rgdCookingStands[j];
                        CookingStand stand = GetCookingStandByObjectIndex(data.cookingStandObjectIndex);
                        // RestoreStand receives null when this machine has no stand with that
                        // index.
                        data.RestoreStand(stand);
                    }
                    break;
                }
            case Messages.CookingStandManager_InsertItem:
                {
                    Message_CookingStand_Insert message = msg as Message_CookingStand_Insert;
                    Item_Base item = ItemManager.GetItemByIndex(message.itemToInsertIndex);
                    CookingStand stand = GetCookingStandByObjectIndex(message.cookingstandObjectIndex);

                    if (stand != null)
                    {
                        CookingSlot[] cookingSlots = null;
                        // Three encodings: null lets the stand choose slots for the item itself,
                        // and a non-empty array names slots by index. An empty array is logged as
                        // an error and leaves cookingSlots null, so InsertItem returns false.
                        if (message.emptySlotIndexes == null)
                        {
                            cookingSlots = stand.GetCookingSlotsForItem(item);
                        }

                        else if (message.emptySlotIndexes.Length > 0)
                        {
                            cookingSlots = new CookingSlot[message.emptySlotIndexes.Length];
                            for (int j = 0; j < message.emptySlotIndexes.Length; j++)
                            {
                                int slotIndex = message.emptySlotIndexes[j];
                                // An index outside cookingSlots is skipped and leaves a null entry
                                // at that position; for example, indexes {0, 7} on a 4-slot stand
                                // give {slot 0, null}.
                                if (slotIndex >= 0 && slotIndex < stand.cookingSlots.Length)
                                {
                                    cookingSlots[j] = stand.cookingSlots[message.emptySlotIndexes[j]];
                                }
                            }
                        }
                        else
                        {
                            Debug.LogError("Could not insert item into cookingslot, cookingslotindex was out of range of cookingslot");
                        }

                        return InsertItem(item, cookingSlots, stand);
                    }

                    break;
                }
            case Messages.CookingStandManager_SlotComplete:
                {
                    Message_CookingStand_SlotComplete message = msg as Message_CookingStand_SlotComplete;
                    CookingStand stand = GetCookingStandByObjectIndex(message.cookingstandObjectIndex);
                    // Both the stand and the slot index are checked before OnComplete, so an
                    // unknown stand or an out-of-range index is ignored and the method returns
                    // false.
                    if (stand != null && message.cookingSlotIndex >= 0 && message.cookingSlotIndex < stand.cookingSlots.Length)
                    {
                        CookingSlot slot = stand.cookingSlots[message.cookingSlotIndex];
                        slot.OnComplete();
                    }
                    break;
                }
            case Messages.CookingStandManager_IncrementFuel:
                {
                    Message_CookingStand_IncrementFuel message = msg as Message_CookingStand_IncrementFuel;
                    // IncrementFuel itself handles a null lookup result.
                    return IncrementFuel(GetCookingStandByObjectIndex(message.cookingstandObjectIndex), message.incrementAmount);
                }
            case Messages.CookingStandManager_CollectItem:
                {
                    Message_CookingStand_Collect message = msg as Message_CookingStand_Collect;
                    CookingStand stand = GetCookingStandByObjectIndex(message.cookingstandObjectIndex);
                    if (stand != null)
                    {
                        CookingSlot slotToCollect = stand.cookingSlots[message.slotToCollectIndex];
                        if (slotToCollect != null)
                        {
                            // Goes through the same CollectItem a local press uses, passing this
                            // player's IsLocalPlayer so the stand knows whether the action is this
                            // machine's own.
                            return CollectItem(stand, slotToCollect);
                        }
                    }
                    break;
                }
        }

        // Unknown message types, and cases that found nothing to act on, end here.
        return false;
    }
}

[System.Serializable]
public class Message_CookingStand_Create : Message_NetworkBehaviour
{
    /// <summary>
    /// Filled by the constructor with one RGD_CookingStand per non-null registered stand, in list
    /// order.
    /// </summary>
    public List<RGD_CookingStand> rgdCookingStands = new List<RGD_CookingStand>();

    public Message_CookingStand_Create(Messages type, MonoBehaviour_Network behaviour) : base(type, behaviour)
    {
        for (int j = 0; j < CookingStandManager.allCookingStands.Count; j++)
        {
            CookingStand stand = CookingStandManager.allCookingStands[j];
            // Null entries are skipped, so the snapshot can be shorter than allCookingStands.
            if (stand != null)
            {
                rgdCookingStands.Add(new RGD_CookingStand(RGDType.Block_CookingStand, stand));
            }
        }
    }
}

[System.Serializable]
public class Message_CookingStand : Message_NetworkBehaviour
{
    /// <summary>
    /// The receiver's key for GetCookingStandByObjectIndex; stands cross the network as this index,
    /// not as object references.
    /// </summary>
    public uint cookingstandObjectIndex;

    public Message_CookingStand(Messages type, MonoBehaviour_Network behaviour, CookingStand stand) : base(type, behaviour)
    {
        cookingstandObjectIndex = stand.ObjectIndex;
    }
}

[System.Serializable]
public class Message_CookingStand_Insert : Message_CookingStand
{
    /// <summary>
    /// UniqueIndex of the item, turned back into an Item_Base with ItemManager.GetItemByIndex on
    /// receipt.
    /// </summary>
    public int itemToInsertIndex;
    /// <summary>
    /// Positions of the chosen slots in the stand's cookingSlots, in the same order as emptySlots;
    /// an empty emptySlots gives an empty array, which the receiver rejects.
    /// </summary>
    public int[] emptySlotIndexes;

    public Message_CookingStand_Insert(Messages type, MonoBehaviour_Network behaviour, Item_Base itemToInsert, CookingStand stand, CookingSlot[] emptySlots) : base(type, behaviour, stand)
    {
        itemToInsertIndex = itemToInsert.UniqueIndex;
        emptySlotIndexes = new int[emptySlots.Length];

        for(int j = 0; j < emptySlots.Length; j++)
        {
            emptySlotIndexes[j] = stand.GetIndexOfCookingSlot(emptySlots[j]);
        }
    }
}

[System.Serializable]
public class Message_CookingStand_SlotComplete : Message_CookingStand
{
    /// <summary>
    /// Index into the stand's cookingSlots; the receiver bounds-checks it before calling
    /// OnComplete.
    /// </summary>
    public int cookingSlotIndex;

    public Message_CookingStand_SlotComplete(Messages type, MonoBehaviour_Network behaviour, CookingStand stand, int cookingSlotIndex) : base(type, behaviour, stand)
    {
        this.cookingSlotIndex = cookingSlotIndex;
    }
}

[System.Serializable]
public class Message_CookingStand_Collect : Message_CookingStand
{
    public int slotToCollectIndex;

    public Message_CookingStand_Collect(Messages type, MonoBehaviour_Network behaviour, CookingStand stand, CookingSlot slotToCollect) : base(type, behaviour, stand)
    {
        // Stored as a position from GetIndexOfCookingSlot so the receiver can pick the same slot
        // on its own copy of the stand.
        this.slotToCollectIndex = stand.GetIndexOfCookingSlot(slotToCollect);
    }
}

[System.Serializable]
public class Message_CookingStand_IncrementFuel : Message_CookingStand
{
    /// <summary>
    /// Fuel units to add, passed unchanged to the receiver's IncrementFuel.
    /// </summary>
    public int incrementAmount;

    public Message_CookingStand_IncrementFuel(Messages type, MonoBehaviour_Network behaviour, CookingStand stand, int incrementAmount) : base(type, behaviour, stand)
    {
        this.incrementAmount = incrementAmount;
    }
}
