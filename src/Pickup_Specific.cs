using UnityEngine;

/// <summary>
/// Base hook run after a pickup has filled the inventory. It does nothing itself, and overrides
/// call it first.
/// </summary>
public class Pickup_Specific : MonoBehaviour
{
    // this will be overridden in different custom pickup types
    public virtual void PickupSpecific(PlayerInventory inventory)
    {
        if(inventory == null)
        {
            return;
        }
    }

}
