/*
 * Extends the base inventory for the local player with a hotbar, equipment slots, an item
 * description panel and pickup popups. Awake only sizes shared UI parts; slots are built when
 * Initialize passes the hotbar in. CreateSlots places the hot slots first in allSlots, so indices
 * 0 to hotslotCount-1 are the hotbar. Adds that fill an empty selected hot slot, and moves,
 * stacks, swaps and slot drops that involve it, call hotbar.ReselectCurrentSlot. Equipment slot
 * contents can be saved to and restored from RGD_Slot arrays by slot position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerInventory : Inventory
{
    #region Fields
    [HideInInspector]
    [Header("Hotbar settings")]
    public Hotbar hotbar;

    public int hotslotCount;
    public float hotbarDistanceFromBottom;

    [Header("Equipment settings")]

    [SerializeField] private Transform equipslotParent;
    [Header("Item description")]
    public Text itemNameText;
    public Text itemDescriptionText;
    public Image itemImage;

    /// <summary>
    /// Found once in Awake; every AddItem overload calls it, so the scene must contain one.
    /// </summary>
    private InventoryPickup inventoryPickup;

    /// <summary>
    /// Filled in CreateSlots from the children of equipslotParent. Clear, ContainsSlot and the RGD
    /// methods read it, so they need Initialize to have run first.
    /// </summary>
    [HideInInspector] public Slot_Equip[] equipSlots;
    #endregion

    #region Operation methods
    /// <summary>
    /// Sizes the hover and darkened visuals to slotSize and the dragging image to three quarters of
    /// it (60 gives 45), and starts with an empty description panel.
    /// </summary>
    protected override void Awake()
    {
        inventoryPickup = FindObjectOfType<InventoryPickup>();

        invRectTransform = GetComponent<RectTransform>();
        hoverTransform.sizeDelta = new Vector2(slotSize, slotSize);
        darkenedTransform.sizeDelta = new Vector2(slotSize, slotSize);
        draggingImage.rectTransform.sizeDelta = new Vector2(slotSize * 0.75f, slotSize * 0.75f);
        itemDescriptionText.text = itemNameText.text = string.Empty;
        itemImage.enabled = false;
    }

    public void Initialize(Hotbar hotbar)
    {
        this.hotbar = hotbar;

        CreateSlots();
    }

    /// <summary>
    /// Items are added by unique name: three tools in creative mode, one hook otherwise.
    /// </summary>
    public void GiveStartingItems()
    {
        if (GameManager.GameMode == GameMode.Creative)
        {
            AddItem("Hammer", 1);
            AddItem("Axe", 1);
            AddItem("PaintBrush", 1);
        }
        else
        {
            AddItem("Hook_Plastic", 1);
        }
    }

    protected override void Update()
    {
        base.Update();

        // hoverSlot comes from the base inventory; pressing Drop over a filled slot drops its
        // whole stack.
        if (hoverSlot != null)
        {
            if (MyInput.GetButtonDown("Drop") && !hoverSlot.IsEmpty)
            {
                DropItem(hoverSlot);
            }
        }
    }
    #endregion

    #region Inventory modification methods
    protected override void CreateSlots()
    {
        base.CreateSlots();

        // The width fits hotslotCount slots, paddingLeft before each one and two more paddings.
        // With 10 slots of 60 and padding 5 it is 600 + 50 + 10 = 660; the height is slotSize plus
        // twice paddingTop.
        float hotBackgroundLength = hotslotCount * slotSize + paddingLeft * hotslotCount + paddingLeft * 2;
        float hotBackgroundHeight = slotSize + paddingTop * 2;
        hotbar.hotslotBackground.sizeDelta = new Vector2(hotBackgroundLength, hotBackgroundHeight);

        hotbar.hotslotBackground.localPosition = new Vector3(0, hotBackgroundHeight/2 - hotbarDistanceFromBottom);

        List<Slot> newHotSlots = new List<Slot>();
        for (int i = 0; i < hotslotCount; i++)
        {
            GameObject newSlot = GameObject.Instantiate(slotPrefab, hotbar.hotslotParent);
            RectTransform slotRect = newSlot.GetComponent<RectTransform>();

            newSlot.name = "HotSlot: " + i;
            newSlot.transform.localScale = slotPrefab.transform.localScale;

            float x = -hotBackgroundLength / 2;
            float y = hotbar.hotslotParent.position.y + slotSize + hotbarDistanceFromBottom + paddingTop;

            // Slot i sits at the left edge plus i*(slotSize+paddingLeft)+paddingLeft. With the
            // numbers above, slot 0 is at -330 + 5 = -325 and slot 1 is at -260.
            slotRect.localPosition = new Vector3(x + (i * slotSize + paddingLeft * i) + paddingLeft, y);
            slotRect.sizeDelta = new Vector2(slotSize, slotSize);

            Slot newSlotComponent = newSlot.GetComponent<Slot>();
            newSlotComponent.InitializeEventListeners(this);

            // Order hotslots here.
            newHotSlots.Add(newSlotComponent);
        }

        // Inserting from last to first at index 0 keeps the hot slots in order 0..hotslotCount-1
        // ahead of the base slots. FindSuitableSlot ranges and ShiftMoveItem depend on this
        // layout.
        for (int i = newHotSlots.Count - 1; i >= 0; i--)
        {
            allSlots.Insert(0, newHotSlots[i]);
        }

        /* Creating equipment slots. */
        equipSlots = equipslotParent.GetComponentsInChildren<Slot_Equip>();
        for (int i = 0; i < equipSlots.Length; i++)
        {
            Slot_Equip equipslot = equipSlots[i];
            equipslot.InitializeEventListeners(this);
            equipslot.name = "EquipSlot: " + i;
        }
    }

    /// <summary>
    /// Records whether the selected hot slot was empty before the base add; if the add fills it,
    /// the hotbar reselects. An amount of 0 returns early with no popup. The popup shows the
    /// requested amount.
    /// </summary>
    public override void AddItem(string uniqueItemName, int amount = 1)
    {
        if (amount == 0)
        {
            return;
        }

        Slot selectedHotSlot = GetSelectedHotbarSlot();
        bool selectedHotSlotEmpty = selectedHotSlot.IsEmpty;

        base.AddItem(uniqueItemName, amount);

        if (selectedHotSlotEmpty && !selectedHotSlot.IsEmpty)
        {
            hotbar.ReselectCurrentSlot();
        }

        inventoryPickup.ShowItem(uniqueItemName, amount);
    }

    /// <summary>
    /// Follows the same pattern as the overload above, for an add aimed at a given slot.
    /// </summary>
    public override void AddItem(string uniqueItemName, Slot slot, int amount)
    {
        if (amount == 0)
        {
            return;
        }

        Slot selectedHotSlot = GetSelectedHotbarSlot();
        bool selectedHotSlotEmpty = selectedHotSlot.IsEmpty;

        base.AddItem(uniqueItemName, slot, amount);

        if (selectedHotSlotEmpty && !selectedHotSlot.IsEmpty)
        {
            hotbar.ReselectCurrentSlot();
        }

        inventoryPickup.ShowItem(uniqueItemName, amount);
    }

    /// <summary>
    /// The amount is saved before the base call, so the popup shows the amount passed in. When
    /// dropIfFull is false, no popup is shown.
    /// </summary>
    public override void AddItem(ItemInstance itemInstance, bool dropIfFull = true)
    {
        Slot selectedHotSlot = GetSelectedHotbarSlot();
        bool selectedHotSlotEmpty = selectedHotSlot.IsEmpty;
        int addItemAmount = itemInstance.Amount;

        base.AddItem(itemInstance, dropIfFull);

        if (selectedHotSlotEmpty && !selectedHotSlot.IsEmpty)
        {
            hotbar.ReselectCurrentSlot();
        }

        if (dropIfFull)
        {
            inventoryPickup.ShowItem(itemInstance.UniqueName, addItemAmount);
        }
    }

    public override void Clear()
    {
        base.Clear();

        foreach (Slot_Equip slot in equipSlots)
        {
            slot.Reset();
        }
    }

    /// <summary>
    /// Scans allSlots from index 0, so hot slots are tried before the main slots; it returns null
    /// when every slot is filled.
    /// </summary>
    protected override Slot FindFirstEmptySlot()
    {
        for (int i = 0; i < allSlots.Count; i++)
        {
            if (allSlots[i].IsEmpty)
            {
                return allSlots[i];
            }
        }

        return null;
    }
    #endregion

    #region Modification methods
    /// <summary>
    /// With no second inventory, shift-clicking a main slot moves its stack to the first matching
    /// hot stack that has room, or else to the first empty hot slot. A hot slot's stack moves into
    /// the main part by the same rules, and nothing happens if no slot fits. With a research table
    /// open, a filled research slot is swapped with the clicked slot. An empty research slot, and
    /// every other case, falls back to the base behaviour.
    /// </summary>
    public override void ShiftMoveItem(Slot slot, PointerEventData eventData)
    {
        if (secondInventory == null && !slot.IsEmpty)
        {
            bool isHot = hotbar.ContainsSlot(slot);
            // If the slot is in the hotslots, find a suitable slot in the inventory.
            Slot suitableSlot = !isHot ? FindSuitableSlot(0, hotslotCount, slot.itemInstance.baseItem) : FindSuitableSlot(hotslotCount, allSlots.Count, slot.itemInstance.baseItem);

            // No suitable slot found.
            if (suitableSlot == null)
            {
                return;
            }

            if (suitableSlot.IsEmpty)
            {
                MoveSlotToEmpty(slot, suitableSlot, slot.itemInstance.Amount);
            }
            else
            {
                if (slot.itemInstance.settings_Inventory.Stackable && slot.itemInstance.UniqueIndex == suitableSlot.itemInstance.UniqueIndex)
                {
                    StackSlots(slot, suitableSlot, slot.itemInstance.Amount);
                }
            }
        }
        else if(!slot.IsEmpty && secondInventory is Inventory_ResearchTable)
        {
            var researchTable = secondInventory as Inventory_ResearchTable;

            Slot researchSlot = researchTable.activeTable.Slot;

            if (researchSlot.IsEmpty)
            {
                base.ShiftMoveItem(slot, eventData);
            }
            else
            {
                SwitchSlots(slot, researchSlot);
            }
        }
        else
        {
            base.ShiftMoveItem(slot, eventData);
        }
    }

    /// <summary>
    /// After the base move, the hotbar reselects if either slot is the selected hot slot, so it
    /// reflects the new contents; StackSlots and SwitchSlots below do the same.
    /// </summary>
    protected override void MoveSlotToEmpty(Slot fromSlot, Slot toSlot, int amount)
    {
        base.MoveSlotToEmpty(fromSlot, toSlot, amount);

        if (hotbar.IsSelectedHotSlot(fromSlot) || hotbar.IsSelectedHotSlot(toSlot))
        {
            hotbar.ReselectCurrentSlot();
        }
    }

    protected override void StackSlots(Slot fromSlot, Slot toSlot, int dragAmount)
    {
        base.StackSlots(fromSlot, toSlot, dragAmount);

        if (hotbar.IsSelectedHotSlot(fromSlot) || hotbar.IsSelectedHotSlot(toSlot))
        {
            hotbar.ReselectCurrentSlot();
        }
    }

    protected override void SwitchSlots(Slot fromSlot, Slot toSlot)
    {
        base.SwitchSlots(fromSlot, toSlot);

        if (hotbar.IsSelectedHotSlot(fromSlot) || hotbar.IsSelectedHotSlot(toSlot))
        {
            hotbar.ReselectCurrentSlot();
        }
    }
    #endregion

    /// <summary>
    /// Equipment slots are checked first because CreateSlots does not add them to allSlots.
    /// </summary>
    protected override bool ContainsSlot(Slot slot)
    {
        for (int i = 0; i < equipSlots.Length; i++)
        {
            if (equipSlots[i] == slot)
            {
                return true;
            }
        }
        return base.ContainsSlot(slot);
    }

    /// <summary>
    /// In creative mode nothing is removed and the method returns false. Otherwise it returns
    /// whether the tool broke.
    /// </summary>
    public bool RemoveDurabillityFromHotSlot(int durabilityStacksToRemove = 1)
    {
        if (GameManager.GameMode != GameMode.Creative)
        {
            return RemoveStacksFromHotSlot(durabilityStacksToRemove);
        }

        return false;
    }

    private bool RemoveStacksFromHotSlot(int stacksToRemove = 1)
    {
        Slot hotSlot = GetSelectedHotbarSlot();
        bool toolBroke = false;

        if (hotSlot != null && !hotSlot.IsEmpty)
        {
            // A break happens only on a single-item stack whose uses reach zero or below. With 3
            // uses, removing 3 breaks it but removing 2 does not. Only tools play the break sound,
            // and only when the sound manager and the local player both exist. Uses are lowered
            // whether or not the item breaks.
            if (hotSlot.itemInstance.Uses - stacksToRemove <= 0 && hotSlot.itemInstance.Amount <= 1)
            {
                toolBroke = true;

                if (hotSlot.itemInstance.baseItem.GetType() == ItemType.Tool)
                {
                    SoundManager soundManager = ComponentManager<SoundManager>.Value;
                    Network_Player localPlayer = ComponentManager<Network_Player>.Value;

                    if (soundManager != null && localPlayer != null)
                    {
                        soundManager.PlayToolBreak(localPlayer.transform);
                    }
                }
            }

            hotSlot.IncrementUses(-stacksToRemove);
        }

        return toolBroke;
    }

    #region Public methods
    public Slot GetSelectedHotbarSlot()
    {
        return GetSlot(hotbar.GetSelectedSlotIndex());
    }

    public ItemInstance GetSelectedHotbarItem()
    {
        return GetSlot(hotbar.GetSelectedSlotIndex()).itemInstance;
    }

    /// <summary>
    /// Saves only filled equipment slots, each tagged with its array index. When none are filled it
    /// returns null rather than an empty array, which SetEquipSlotsFromRGD treats as nothing to
    /// restore.
    /// </summary>
    public RGD_Slot[] GetRGDSlotsEquip()
    {
        List<RGD_Slot> slotsToReturn = new List<RGD_Slot>();

        for (int i = 0; i < equipSlots.Length; i++)
        {
            Slot_Equip slot = equipSlots[i];

            if(slot == null || slot.IsEmpty)
            {
                continue;
            }

            slotsToReturn.Add(new RGD_Slot(slot, i));
        }

        if (slotsToReturn.Count > 0)
        {
            return slotsToReturn.ToArray();
        }

        return null;
    }

    /// <summary>
    /// Each equipment slot takes the first saved entry with its index; when there is no such entry,
    /// the slot is cleared. A save holding one entry for index 2 therefore leaves every other
    /// equipment slot empty. Null entries are skipped, and a null array leaves all slots as they
    /// are.
    /// </summary>
    public void SetEquipSlotsFromRGD(RGD_Slot[] slots)
    {
        if (slots == null)
        {
            return;
        }

        for (int i = 0; i < equipSlots.Length; i++)
        {
            Slot_Equip equipSlot = equipSlots[i];

            if (equipSlot == null)
            {
                continue;
            }

            bool itemSet = false;
            for (int j = 0; j < slots.Length; j++)
            {
                RGD_Slot saveSlot = slots[j];
                if (saveSlot == null)
                {
                    continue;
                }

                if (saveSlot.slotIndex == i)
                {
                    itemSet = true;
                    saveSlot.RestoreSlot(equipSlot);
                    break;
                }
            }

            if (!itemSet)
            {
                equipSlot.SetItem(null);
            }
        }
    }

    public void SetItemDescription(Item_Base item)
    {
        if (item != null)
        {
            itemNameText.text = item.settings_Inventory.DisplayName;
            itemDescriptionText.text = item.settings_Inventory.Description;
            itemImage.enabled = true;
            itemImage.sprite = item.settings_Inventory.Sprite;
        }
        else
        {
            itemDescriptionText.text = itemNameText.text = string.Empty;
            itemImage.enabled = false;
        }
    }

    /// <summary>
    /// The hotbar reselects only when the removal empties the slot.
    /// </summary>
    public void RemoveSelectedHotSlotItem(int amount)
    {
        Slot slot = GetSlot(hotbar.GetSelectedSlotIndex());

        if(slot == null || slot.IsEmpty)
        {
            return;
        }

        slot.RemoveItem(amount);
        if (slot.IsEmpty)
        {
            hotbar.ReselectCurrentSlot();
        }
    }

    /// <summary>
    /// For each cost, takes the needed amount from the item alternatives in order, using up one
    /// before moving to the next. Needing 5 with 3 of the first and 10 of the second removes 3,
    /// then 2. If the alternatives run out, the rest is left unremoved without error.
    /// </summary>
    public void RemoveCostMultiple(CostMultiple[] costMultiple)
    {
        foreach (CostMultiple cm in costMultiple)
        {
            int totalLeftToRemove = cm.amount;

            for (int i = 0; i < cm.items.Length; i++)
            {
                int itemCount = this.GetItemCount(cm.items[i].UniqueName);

                if (itemCount >= totalLeftToRemove)
                {
                    RemoveItem(cm.items[i].UniqueName, totalLeftToRemove);
                    totalLeftToRemove = 0;
                }
                else
                {
                    RemoveItem(cm.items[i].UniqueName, itemCount);
                    totalLeftToRemove -= itemCount;
                }

                if (totalLeftToRemove <= 0)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Drops the whole stack from the player's position toward the camera's forward, passing the
    /// controller's HasRaftAsParent flag, and then empties the slot.
    /// </summary>
    public void DropItem(Slot slot)
    {
        if (slot == null || slot.IsEmpty)
        {
            return;
        }

        Helper.DropItem(slot.itemInstance, hotbar.playerNetwork.transform.position, hotbar.playerNetwork.CameraTransform.forward, hotbar.playerNetwork.Controller.HasRaftAsParent);
        slot.SetItem(null, 0);

        if (hotbar.IsSelectedHotSlot(slot))
        {
            hotbar.ReselectCurrentSlot();
        }
    }

    /// <summary>
    /// Builds a fresh instance at the item's MaxUses, so the dropped item has full uses.
    /// </summary>
    public void DropItem(Item_Base item, int amount)
    {
        Helper.DropItem(new ItemInstance(item, amount, item.MaxUses), hotbar.playerNetwork.transform.position, hotbar.playerNetwork.CameraTransform.forward, hotbar.playerNetwork.Controller.HasRaftAsParent);
    }

    public void DropItem(ItemInstance instance)
    {
        Helper.DropItem(instance, hotbar.playerNetwork.transform.position, hotbar.playerNetwork.CameraTransform.forward, hotbar.playerNetwork.Controller.HasRaftAsParent);
    }

    public void DropCurrentItem()
    {
        Slot slot = GetSelectedHotbarSlot();

        if (slot.IsEmpty)
        {
            return;
        }

        DropItem(slot);
    }
    #endregion

    /// <summary>
    /// Scans indices from start up to but not including end, skipping any outside allSlots. It
    /// returns the first non-full stack of the same stackable item, which wins even over an earlier
    /// empty slot. Otherwise it returns the first empty slot, or null.
    /// </summary>
    private Slot FindSuitableSlot(int startSlotIndex, int endSlotIndex, Item_Base stackableItem = null)
    {
        bool hasItemToStack = stackableItem != null && stackableItem.settings_Inventory.Stackable;
        Slot firstEmptySlot = null;

        // We could be checking the normal inventory or the hot slots, check both in the same loop.
        for (int i = startSlotIndex; i < endSlotIndex; i++)
        {
            if (i >= 0 && i < allSlots.Count)
            {
                Slot slot = allSlots[i];

                if (slot.IsEmpty && firstEmptySlot == null)
                {
                    firstEmptySlot = slot;
                }

                if (hasItemToStack && !slot.StackIsFull() && !slot.IsEmpty && slot.itemInstance.UniqueIndex == stackableItem.UniqueIndex)
                {
                    return slot;
                }
            }
        }

        return firstEmptySlot;
    }
}
