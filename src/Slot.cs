/*
 * One inventory UI slot that holds an ItemInstance and shows its sprite, stack count and a uses
 * bar. Every change goes through SetItem, AddItem, RemoveItem or the uses methods, and each one
 * ends in RefreshComponents so the UI matches the data. Uses are tracked for the top item of a
 * stack. When they run out, one item is consumed and the next one starts with full uses, or the
 * slot turns into the item's ItemAfterUse. Pointer events are passed to the owning Inventory,
 * which must be set through InitializeEventListeners before any input arrives.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Slot : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler
{
    public ItemInstance itemInstance;

    public Image imageComponent;
    public Text textComponent;

    public Slider sliderComponent;
    public Image sliderFillComponent;

	[HideInInspector]
	public RectTransform rectTransform;

    Inventory inventory;

    public bool IsEmpty
    {
        // A slot counts as empty both when it holds no instance and when its instance reports
        // itself invalid.
        get { return itemInstance == null || !itemInstance.Valid; }
    }

    protected virtual void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    public void InitializeEventListeners(Inventory inventory)
    {
        this.inventory = inventory;
    }

    protected virtual void Start()
    {
        RefreshComponents();
    }

    void OnEnable()
    {
        // Hides a uses bar that is still showing on an empty slot when the slot is re-enabled.
        if (sliderComponent != null && sliderComponent.gameObject.activeInHierarchy && IsEmpty)
        {
            sliderComponent.gameObject.SetActive(false);
        }
    }

    public virtual void SetItem(ItemInstance newInstance)
    {
        itemInstance = newInstance;
        RefreshComponents();
    }

    public virtual void SetItem(Item_Base newItem, int amount)
    {
        if (newItem != null)
        {
            // A new instance made from a base item always starts with its maximum uses.
            itemInstance = new ItemInstance(newItem, amount, newItem.MaxUses);
        }
        else itemInstance = null;

        RefreshComponents();
    }

    public void AddItem(Item_Base newItem, int amount = 1)
    {
        // A different item in the slot is left untouched. Only an empty slot or a matching
        // UniqueIndex changes anything.
        if (!ValidInstance(itemInstance))
        {
            itemInstance = new ItemInstance(newItem, amount, newItem.MaxUses);
        }
        else if (itemInstance.UniqueIndex == newItem.UniqueIndex)
        {
            itemInstance.Amount += amount; // This is potentially unsafe as we should respect stack size limits
        }

        RefreshComponents();
    }

    public void RemoveItem(int amount)
    {
        if (IsEmpty)
            return;

        itemInstance.Amount -= amount;

        if (itemInstance.Amount <= 0) // Remove it completely
        {
            SetItem(null);
        }
        else // Stay there but reduce
        {
            RefreshComponents();
        }
    }

    public void SetUses(int numberOfUses)
    {
        if (IsEmpty)
            return;

        // Converts an absolute target into a delta. Example: a target of 5 with 8 current uses
        // gives -3, and the consume logic then runs on that delta.
        int usesToAdd = numberOfUses - itemInstance.Uses;

        IncrementUses(usesToAdd);
    }

    public void IncrementUses(int amountOfUsesToAdd)
    {
        if (IsEmpty)
            return;

        // Once the instance reports full uses, positive increments are ignored. Decrements always
        // go through.
        if (itemInstance.HasMaxUses && amountOfUsesToAdd > 0)
        {
            return; // Since we're already full, we don't have to go further
        }

        itemInstance.Uses += amountOfUsesToAdd; // Add or reduce uses

        // Check if we need to "eat" a new item (first case), or else remove and set item to null
        if (itemInstance.Uses <= 0 && itemInstance.Amount > 0) // Take new item or something else
        {
            // Example: Amount 2, Uses 1 and a delta of -1 give Uses 0 and Amount 1. The remaining
            // item is then refilled to max uses, and any ItemAfterUse is added to the inventory.
            itemInstance.Amount -= 1;

            // Other items are left: the next one starts fresh. An ItemAfterUse goes to the
            // inventory beside the remaining stack.
            if (itemInstance.Amount >= 1)
            {
                itemInstance.SetUsesToMax(); // Since we "eat" another one, we set uses to max.

                var itemAfterUse = itemInstance.settings_consumeable.ItemAfterUse;
                if (itemAfterUse.item != null)
                {
                    inventory.AddItem(itemAfterUse.item.UniqueName, itemAfterUse.amount);
                }
            }
            else
            {
                var itemAfterUse = itemInstance.settings_consumeable.ItemAfterUse;
                if (itemAfterUse.item != null)
                {
                    SetItem(itemAfterUse.item, itemAfterUse.amount); // Set to eaten or something else
                }
                else
                    SetItem(null);

                // Reselects the current hotbar slot so the player's hotbar reflects the item that
                // just changed or disappeared.
                if (this.inventory is PlayerInventory)
                {
                    (this.inventory as PlayerInventory).hotbar.ReselectCurrentSlot();
                }
            }
        }

        RefreshComponents();
    }

    public int GetMaxStackUses()
    {
        if (IsEmpty)
            return 0;

        // Example: a stack size of 20 with 10 max uses gives 200 total uses for a full stack.
        return (itemInstance.baseItem.settings_Inventory.StackSize * itemInstance.baseItem.MaxUses);
    }

    public int GetCurrentTotalUses()
    {
        if (IsEmpty)
            return 0;

        // Example: Uses 3, Amount 4 and MaxUses 10 give 3 + 3 × 10 = 33.
        return itemInstance.Uses + ((itemInstance.Amount - 1) * itemInstance.baseItem.MaxUses); // new item always has max uses
    }

    public bool StackIsFull()
    {
        if (IsEmpty)
            return false;

        if (GameManager.GameMode == GameMode.Creative)
        {
            // In Creative mode a stack only counts as full above 999, no matter what its
            // configured stack size is.
            if (itemInstance.Amount > 999)
                return true;
            else
                return false;
        }
        else if (itemInstance.Amount == itemInstance.settings_Inventory.StackSize && itemInstance.HasMaxUses)
        {
            return true;
        }

        return false;
    }

    public void RefreshComponents()
    {
        // Image
        if (imageComponent != null)
        {
            if (IsEmpty)
            {
                imageComponent.sprite = null;
            }
            else
            {
                imageComponent.sprite = itemInstance.settings_Inventory.Sprite;
            }

            // The image is hidden whenever there is no sprite, so an empty slot shows no blank
            // image box.
            imageComponent.enabled = imageComponent.sprite != null;
        }

        // The count only appears for stacks of more than one. textComponent has no null check, so
        // it must be assigned.
        if (!IsEmpty && itemInstance.Amount > 1)
            textComponent.text = (itemInstance.Amount).ToString();
        else
            textComponent.text = string.Empty;

        if (sliderComponent != null)
        {
            // Items with at most one use, and empty slots, show no uses bar.
            if (IsEmpty || itemInstance.baseItem.MaxUses <= 1)
            {
                if (sliderComponent.gameObject.activeInHierarchy)
                    sliderComponent.gameObject.SetActive(false);
            }
            else
            {
                if (!sliderComponent.gameObject.activeInHierarchy)
                    sliderComponent.gameObject.SetActive(true);

                sliderComponent.value = itemInstance.NormalizedUses;

                // The bar colour comes from the item's gradient, evaluated at the normalized uses
                // value from 0 to 1.
                sliderFillComponent.color = itemInstance.baseItem.BarGradient.Evaluate(sliderComponent.value);
            }
        }
    }

    public void Reset()
    {
        itemInstance = null;
        RefreshComponents();
    }

    public Item_Base GetItemBase()
    {
        if (!ValidInstance(itemInstance))
            return null;

        return itemInstance.baseItem;
    }

    public bool HasValidItemInstance()
    {
        return ValidInstance(itemInstance);
    }

    protected bool ValidInstance(ItemInstance instance)
    {
        return instance != null && instance.Valid;
    }

    public void OnPointerExit(PointerEventData eventData)
    {	
        inventory.HoverExit(this, eventData);
	}

    public void OnPointerEnter(PointerEventData eventData)
	{
        inventory.HoverEnter(this, eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
	{
        // Holding Left Shift turns a press into a shift-move; a normal press starts a regular
        // move.
        if (!Input.GetKey(KeyCode.LeftShift))
        {
            inventory.MoveItem(this, eventData);
        }
        else
        {
            inventory.ShiftMoveItem(this, eventData);
        }
	}

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!Input.GetKey(KeyCode.LeftShift))
        {
            inventory.MoveItem(this, eventData);
        }
            // ResetMoveSlots runs on every release, whether Shift is held or not.
            inventory.ResetMoveSlots();  
    }
}
