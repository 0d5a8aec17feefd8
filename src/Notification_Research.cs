/*
 * Research notification fed by a queue of ResearchInfo entries, each naming an item, its sprite
 * and the Steam user who researched it.
 */
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResearchInfo
{
    public string itemName;
    public Sprite itemSprite;
    public CSteamID researcher;

    public ResearchInfo(string itemName, CSteamID researcher, Sprite itemSprite)
    {
        this.itemName = itemName;
        this.researcher = researcher;
        this.itemSprite = itemSprite;
    }
}

public class Notification_Research : Notification_Animated
{
    public Queue<ResearchInfo> researchInfoQue = new Queue<ResearchInfo>();

    [SerializeField] Text text_learnedItem;
    [SerializeField] Text text_researchedBy;
    [SerializeField] Image image_item;

    public override void Show()
    {
        // Each Show consumes one entry, so one must be queued per Show; Dequeue throws
        // InvalidOperationException on an empty queue.
        ResearchInfo info = researchInfoQue.Dequeue();
		LocalizationParameters.remoteSteamID = info.researcher;

		text_researchedBy.text = Helper.GetTerm("Game/ResearchedBy", true);
        text_learnedItem.text = info.itemName;
        image_item.sprite = info.itemSprite;

        // Called last so the texts are filled before the animation starts.
        base.Show();
    }
}
