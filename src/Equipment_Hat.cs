/*
 * Hat that shows its model when equipped and hides it when removed. The local player sees it only
 * if showModelLocal is set, and the model is moved under a separate anchor for local and remote
 * players.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class Equipment_Hat : Equipment
{
    [SerializeField]
    [TitleAttribute("Hat settings")]
    private Network_Player playerNetwork;
    [SerializeField]
    private Transform hatModel;
    [SerializeField]
    private Transform localTransform;
    [SerializeField]
    private Transform remoteTransform;
    [SerializeField]
    private bool showModelLocal = true;

    public override void Equip(Slot_Equip equippedSlot)
    {
        base.Equip(equippedSlot);

        if ((playerNetwork.IsLocalPlayer && showModelLocal) || !playerNetwork.IsLocalPlayer)
        {
            hatModel.gameObject.SetActive(true);

            // If the matching anchor is null, the model is shown under its current parent.
            if (localTransform != null && playerNetwork.IsLocalPlayer)
            {
                ParentHat(localTransform);
            }
            else if (remoteTransform != null && !playerNetwork.IsLocalPlayer)
            {
                ParentHat(remoteTransform);
            }
        }
    }

    public override void UnEquip()
    {
        base.UnEquip();

        if (hatModel.gameObject.activeInHierarchy)
        {
            hatModel.gameObject.SetActive(false);
        }
    }

    private void ParentHat(Transform parent)
    {
        hatModel.SetParent(parent);
        // The chained assignment zeroes local position first, then sets rotation from that same
        // zero vector.
        hatModel.localEulerAngles = hatModel.localPosition = Vector3.zero;
        hatModel.localScale = Vector3.one;
    }
}
