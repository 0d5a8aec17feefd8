/*
 * Displays one cost line: icons for the items that can pay it, a "have/need" label and an optional
 * radial fill. Callers set the accepted items and the required amount, then supply the held amount
 * through SetAmount, IncrementAmount or SetAmountInInventory. Each of these ends in Refresh, which
 * redraws. Sub icons are made from a prefab when more are needed and are never destroyed; unused
 * ones are hidden. In creative mode the label reads full and the amount is set to int.MaxValue, so
 * MeetsRequirements passes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class BuildingUI_CostBox : MonoBehaviour
{
    [SerializeField]
    private BuildingUI_CostBox_Sub subPrefab;

    [SerializeField]
    private List<BuildingUI_CostBox_Sub> subs;

    [SerializeField]
    private Transform subParent;

    [SerializeField]
    private Image radialImage;

    [SerializeField]
    private Text label;

    [SerializeField]
    protected Text displayName;

    [SerializeField]
    protected List<Item_Base> items;

    private int amount;

    [SerializeField]
    private int requiredAmount = 1;

    private void Awake()
    {
        SetRadial(false);
    }

    public virtual void Refresh()
    {
        // With no items or no label nothing is redrawn, and the previous display stays as it is.
        if(items == null || label == null || items.Count == 0) { return; }

        // Grows the pool of sub icons to match the item count; the pool never shrinks.
        if (subs == null || items.Count > subs.Count)
        {
            SetNewSubLength(items.Count);
        }

        if (displayName != null)
        {
            // The name is shown only when exactly one item is accepted, and only item 0 writes it.
            displayName.gameObject.SetActive(items.Count == 1);
        }

        for (int i = 0; i < subs.Count; i++)
        {
            var sub = subs[i];

            if (i < items.Count)
            {
                var item = items[i];

                //set item
                sub.item = item;

                //set sprite
                if (sub.itemImage != null)
                {
                    sub.itemImage.sprite = item.settings_Inventory.Sprite;
                }

                if(displayName != null && displayName.gameObject.activeSelf && i == 0)
                {
                    displayName.text = item.settings_Inventory.DisplayName;
                }

                sub.gameObject.SetActive(true);
            }
            else
            {
                sub.gameObject.SetActive(false);
            }
        }

        //set amounts
        if (GameManager.GameMode == GameMode.Creative)
        {
            // With requiredAmount 3 the label reads 3/3 whatever the inventory holds.
            label.text = requiredAmount + "/" + requiredAmount;
        }
        else
        {
            label.text = amount + "/" + requiredAmount;
        }
    }

    public virtual void PointerEnterSub(BuildingUI_CostBox_Sub sub)
    {

    }

    public virtual void PointerExitSub(BuildingUI_CostBox_Sub sub)
    {

    }

    public bool RequiresItem(Item_Base item)
    {
        foreach (var subItem in items)
        {
            if (subItem.UniqueIndex == item.UniqueIndex)
            {
                return true;
            }
        }

        return false;
    }

    public bool RequiresItem(string uniqueName)
    {
        foreach (var subItem in items)
        {
            if (subItem.UniqueName == uniqueName)
            {
                return true;
            }
        }

        return false;
    }

    public bool MeetsRequirements()
    {
        return amount >= requiredAmount;
    }

    public void SetAmount(int newAmount)
    {
        amount = newAmount;

        Refresh();
    }

    public void IncrementAmount(int amountToIncrement)
    {
        amount += amountToIncrement;

        // Clamped to the range 0 to requiredAmount. With a requirement of 5 and an amount of 4,
        // adding 3 gives 5, and a negative step cannot go below 0. SetAmount does no clamping.
        amount = Mathf.Clamp(amount, 0, requiredAmount);

        Refresh();
    }

    public void SetAmountInInventory(PlayerInventory inventory)
    {
        if (GameManager.GameMode != GameMode.Creative)
        {
            var totalAmount = 0;

            // Sums the counts of every accepted item, so any mix counts: 2 of one item and 1 of
            // another gives 3.
            for (int i = 0; i < items.Count; i++)
            {
                if(items[i] == null) { continue; }

                totalAmount += inventory.GetItemCount(items[i].UniqueName);
            }

            SetAmount(totalAmount);
        }
        else
        {
            SetAmount(int.MaxValue);
        }
    }

    public void SetRequiredItem(Item_Base item)
    {
        // Replaces only the first accepted item; any other entries stay.
        if (items.Count == 0)
        {
            items.Add(item);
        }
        else
        {
            items[0] = item;
        }

        Refresh();
    }

    public void SetRequiredItem(Item_Base[] items)
    {
        // Copies the array into a new list, while the List overload below keeps the caller's own
        // list.
        this.items = items.ToList();

        Refresh();
    }

    public void SetRequiredItem(List<Item_Base> items)
    {
        this.items = items;

        Refresh();
    }

    public void SetRequiredAmount(int newRequiredAmount)
    {
        requiredAmount = newRequiredAmount;

        Refresh();
    }

    public int GetAmount()
    {
        return amount;
    }

    public void HideText()
    {
        label.gameObject.SetActive(false);
    }

    public void ShowText()
    {
        label.gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void SetRadial(float normal)
    {
        if (radialImage == null) { return; }

        // Setting a fill value also makes the radial image visible.
        if (!radialImage.gameObject.activeSelf)
        {
            SetRadial(true);
        }

        radialImage.fillAmount = normal;
    }

    public void SetRadial(bool visible)
    {
        if (radialImage == null) { return; }

        radialImage.gameObject.SetActive(visible);
    }

    public void SetRadial(Sprite sprite)
    {
        radialImage.sprite = sprite;
    }

    private void SetNewSubLength(int length)
    {
        if (subs == null)
        {
            subs = new List<BuildingUI_CostBox_Sub>();
        }

        while (subs.Count < length)
        {
            var newSub = Instantiate(subPrefab, subParent);
            newSub.GetComponent<RectTransform>().localPosition = Vector3.zero;

            subs.Add(newSub);
        }
    }
}
