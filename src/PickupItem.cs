/*
 * World item that can be picked up. It holds what it gives (an item instance, or yields, a random
 * dropper and a specific pickup) and works out a localized display name.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using System;

public class PickupItem : MonoBehaviour
{
    public string pickupTerm;
    [ReadOnly]
    [SerializeField]
    private string displayName;

    [HideInInspector]
    public ItemInstance itemInstance;

    public List<Cost> @yield = new List<Cost>();
    public PickupItem_Networked networkID;

    public bool requiresHands;

    public bool canBePickedUp = true;

    [TitleAttribute("Use random dropper?")]
    public RandomDropper dropper;
    [TitleAttribute("Specific pickup")]
    public Pickup_Specific specificPickup;

    [TitleAttribute("Drop settings")]
    public bool isDropped;

    private string languageCode;

    public string PickupName
    {
        get
        {
            // Name order: a valid instance's name, then the term-based name, then the first yield
            // item's name, then a generic term.
            if (itemInstance.Valid)
                return itemInstance.settings_Inventory.DisplayName;

            // After Start, displayName is empty unless pickupTerm is set, because
            // SetDisplayNameFromTerm overwrites whatever OnValidate stored. The refresh then
            // re-reads the term if the language has changed.
            if (!string.IsNullOrEmpty(displayName))
            {
                SetDisplayNameFromTerm();
                return displayName;
            }

            if (yield.Count > 0 && yield[0] != null)
                return yield[0].item.settings_Inventory.DisplayName;

            return Helper.GetTerm("Item/Item");
        }
    }

    public virtual void Start()
    {
        SetDisplayNameFromTerm();
    }

    private void SetDisplayNameFromTerm()
    {
        // The last language code is cached, so the term is looked up again only after a language
        // change.
        if (languageCode == I2.Loc.LocalizationManager.CurrentLanguageCode)
            return;

        languageCode = I2.Loc.LocalizationManager.CurrentLanguageCode;

        if (!string.IsNullOrEmpty(pickupTerm))
        {
            displayName = Helper.GetTerm(pickupTerm);
        }
        else
            displayName = String.Empty;
    }

    /// <summary>
    /// Fills displayName in the editor, using the same order as PickupName.
    /// </summary>
    private void OnValidate()
    {
        if(itemInstance != null && itemInstance.Valid)
        {
            displayName = itemInstance.settings_Inventory.DisplayName;
        }
        else if (!string.IsNullOrEmpty(pickupTerm))
            displayName = Helper.GetTerm(pickupTerm);
        else if (yield.Count > 0 && yield[0] != null)
            displayName = yield[0].item.settings_Inventory.DisplayName;
        else
            displayName = Helper.GetTerm("Item/Item");
    }
}
