/*
 * One item icon inside a cost box; its item is set by the parent box's Refresh. On Start it adds
 * pointer enter and exit entries to a child EventTrigger that forward to the nearest parent cost
 * box, so hover behaviour comes from that box's PointerEnterSub and PointerExitSub. Nothing is
 * connected if either component is missing.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class BuildingUI_CostBox_Sub : MonoBehaviour
{
    public Image itemImage;
    public Image backgroundImage;

    [HideInInspector]
    public Item_Base item;

    protected virtual void Start()
    {
        var eventTrigger = GetComponentInChildren<EventTrigger>();
        var costBox = GetComponentInParent<BuildingUI_CostBox>();

        if (eventTrigger != null && costBox != null)
        {
            var pointerEnterTrigger = new EventTrigger.Entry();
            pointerEnterTrigger.eventID = EventTriggerType.PointerEnter;
            pointerEnterTrigger.callback.AddListener((eventData) => { costBox.PointerEnterSub(this);});

            eventTrigger.triggers.Add(pointerEnterTrigger);

            var poitnerExitTrigger = new EventTrigger.Entry();
            poitnerExitTrigger.eventID = EventTriggerType.PointerExit;
            poitnerExitTrigger.callback.AddListener((eventData) => { costBox.PointerExitSub(this); });

            eventTrigger.triggers.Add(poitnerExitTrigger);
        }
    }
}
