/*
 * Use settings for a held item: the input button and its cooldown, how many uses each activation
 * consumes, the animations on select and on use, and the trigger and lock flags. The class exposes
 * all of them as read-only.
 */
using UnityEngine;

[System.Serializable]
public class ItemInstance_Usable
{
    [SerializeField] private bool isUsable;
    [SerializeField] private bool allowHoldButton;
    [SerializeField] private bool forceAnimationIndex;
    [SerializeField] private bool setTriggering;
    [SerializeField] private bool lockItemDuringCooldown;
    [SerializeField] private int consumeUseAmount;
    /// <summary>
    /// The constructor assigns every field, so these initial values are overwritten whenever it
    /// runs.
    /// </summary>
    [SerializeField] private string useButtonName = "LeftClick";
    [SerializeField] private float useButtonCooldown = 0.2f;
    [SerializeField] private PlayerAnimation animationOnSelect = PlayerAnimation.None;
    [SerializeField] private PlayerAnimation animationOnUse = PlayerAnimation.None;
    [SerializeField] private string resetTriggerOnDeselect = string.Empty;


    /// <summary>
    /// Parameter order differs from field order: lockDuringCooldown feeds lockItemDuringCooldown
    /// and resetTrigger feeds resetTriggerOnDeselect, so callers passing arguments by position must
    /// match this order.
    /// </summary>
    public ItemInstance_Usable(string useButtonName, float useButtonCooldown, int consumeUseAmount, bool isUsable, bool allowHoldButton, PlayerAnimation animationOnSelect, PlayerAnimation animationOnUse, bool forceAnimationIndex, bool setTriggering, bool lockDuringCooldown, string resetTrigger)
    {
        this.animationOnSelect = animationOnSelect;
        this.animationOnUse = animationOnUse;
        this.useButtonName = useButtonName;
        this.consumeUseAmount = consumeUseAmount;
        this.useButtonCooldown = useButtonCooldown;
        this.isUsable = isUsable;
        this.allowHoldButton = allowHoldButton;
        this.forceAnimationIndex = forceAnimationIndex;
        this.setTriggering = setTriggering;
        this.lockItemDuringCooldown = lockDuringCooldown;
        this.resetTriggerOnDeselect = resetTrigger;
    }

    public float UseButtonCooldown { get { return useButtonCooldown; } }
    public PlayerAnimation AnimationOnSelect { get { return animationOnSelect; } }
    public PlayerAnimation AnimationOnUse { get { return animationOnUse; } }
    public bool ForceAnimationIndex { get { return forceAnimationIndex; } }
    public bool SetTriggering { get { return setTriggering; } }
    public bool LockItemDuringCooldown { get { return lockItemDuringCooldown; } }
    public string ResetTriggerOnDeselect { get { return resetTriggerOnDeselect; } }
    public int ConsumeUseAmount { get { return consumeUseAmount; } }

    public ItemInstance_Usable Clone()
    {
        // This is a shallow copy; the bool, number and string fields still end up independent,
        // because strings are immutable.
        return (ItemInstance_Usable)this.MemberwiseClone();
    }

    /// <summary>
    /// Button name, usability and hold permission are read through methods; the other settings are
    /// read through properties.
    /// </summary>
    public string GetUseButtonName()
    {
        return useButtonName;
    }

    public bool IsUsable()
    {
        return isUsable;
    }

    public bool AllowHoldButton()
    {
        return allowHoldButton;
    }
}
