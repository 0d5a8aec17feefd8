/*
 * One recipe entry in the research table UI. SetItem creates a BingoMenuItem tile for each recipe
 * cost entry. Research marks matching tiles, and once all are marked, Bingo reveals the item and
 * the learn button. LearnButton sends the learn request over the network, and Learn applies the
 * learned state locally, dimming the entry and refreshing the crafting menu when the inventory is
 * open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ResearchMenuItem : MonoBehaviour
{
	[SerializeField]
	private Sprite questionmarkSprite;
	[SerializeField]
	private Image lockImage;
    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private BingoMenuItem bingoItemPrefab;
    [SerializeField]
    private RectTransform bingoParent;
    [SerializeField]
    private Button learnButton;
    [SerializeField]
    private Text learnedText;
    [SerializeField]
    private CanvasGroup canvasgroup;

    [HideInInspector]
    public Network_Player localPlayer;

    private CraftingMenu craftingMenu;
    private Item_Base item;
    private bool learned;

    private Inventory_ResearchTable inventoryRef;

    private List<BingoMenuItem> bingoMenuItems = new List<BingoMenuItem>();
    public bool Learned => learned;
    /// <summary>
    /// Share of tiles researched, used for sorting: learned entries return -1, and null tiles count
    /// as researched. With 3 tiles and 2 marked, the result is 2/3, about 0.667.
    /// </summary>
    public float SortBingoPercent
    {
        get
        {
            if (learned)
                return -1;

			float totalPercent = 0;

			for (int i = 0; i < bingoMenuItems.Count; i++)
			{
				if(bingoMenuItems[i] == null)
				{
					totalPercent++;
				}
				else if(bingoMenuItems[i].BingoState)
				{
					totalPercent++;
				}
			}

			return totalPercent / bingoMenuItems.Count;
        }
    }


    public delegate void OnLearnedRecipe();
    public event OnLearnedRecipe OnLearnedRecipeEvent;

    private void Start()
    {
        localPlayer = ComponentManager<Network_Player>.Value;
    }

    /// <summary>
    /// Both the learned text and the learn button start hidden; Bingo shows the button and Learn
    /// shows the text.
    /// </summary>
    public void Initialize(CraftingMenu craftingMenu, Inventory_ResearchTable inventoryRef)
    {
        this.inventoryRef = inventoryRef;
        this.craftingMenu = craftingMenu;

        learnedText.gameObject.SetActive(false);
        learnButton.gameObject.SetActive(false);
    }

    public void LearnInstantly()
    {
        //set the bingo items
        for (int i = 0; i < bingoMenuItems.Count; i++)
        {
            // Researching each tile reaches Bingo, which shows the learn button; Learn must come
            // after it so the button ends up hidden again.
            Research(bingoMenuItems[i].BingoItem);
        }

        Learn();
        //set the craftitem
        itemImage.sprite = item.settings_Inventory.Sprite;
    }

    public void LearnButton()
    {
        // Already learned recipes send nothing.
        if (item.settings_recipe.Learned)
            return;

        if (localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }

        //send to other players that you have learned a recipe
        Message_ResearchTable_ResearchOrLearn msg = new Message_ResearchTable_ResearchOrLearn(
            Messages.ResearchTable_Learn,
            inventoryRef.activeTable,
            localPlayer.steamID,
            item.UniqueIndex);

        // The host broadcasts to the other players, applies the learn itself and raises
        // OnLearnedRecipeEvent; a client only sends the message to the host and changes nothing
        // locally here.
        if (Dravelin_Network.IsHost)
        {
            inventoryRef.network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            
            inventoryRef.LearnItem(item, localPlayer.steamID);
            OnLearnedRecipeEvent?.Invoke();
        }
        else
        {
            inventoryRef.network.SendP2P(inventoryRef.network.HostID, msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    public void Learn()
    {
		learned = true;

        canvasgroup.alpha = 0.5f;
        item.settings_recipe.Learned = true;
        learnButton.gameObject.SetActive(false);
        learnedText.gameObject.SetActive(true);

        //Rebuild crafting menu
        //if this is the active menu, we must rebuild the crafting list
        if (CanvasHelper.ActiveMenu == MenuType.Inventory)
        {
            craftingMenu.ReselectCategory();
        }
    }

	public void Research(Item_Base item)
	{
        // Stops once every tile is already researched, so Bingo is not repeated; a learned entry
        // reports -1 and passes this check.
        if (SortBingoPercent == 1)
            return;

		int count = 0;

		//Set the research state of the recipe
		foreach (var bingo in bingoMenuItems)
		{
			// Items are compared by reference, so every tile holding the same item is marked.
			if(bingo.BingoItem == item)
			{
				bingo.SetBingoState(true);
			}

			if (bingo.BingoState)
				count++;
		}

		//check if all research items are researched
		if(count == bingoMenuItems.Count)
		{
			Bingo();
		}
	}

    public void SetBackgroundAlpha(float alpha)
    {
        var col = backgroundImage.color;
        // alpha is given on a 0 to 255 scale; 128 becomes about 0.5.
        col.a = alpha / 255;
        backgroundImage.color = col;
    }

    public void SetItem(Item_Base item)
    {
        this.item = item;
        itemImage.sprite = item.settings_Inventory.Sprite;
        itemImage.color = new Color(1, 1, 1, 0.5f);

        // Each cost entry yields one tile showing only the first item of that entry; the main
        // image stays half transparent until Bingo.
        CostMultiple[] cost = item.settings_recipe.NewCost;

        for (int i = 0; i < cost.Length; i++)
        {
            BingoMenuItem bingoItem = Instantiate(bingoItemPrefab, bingoParent);
            bingoItem.transform.position = Vector3.zero;
            bingoItem.SetSprite(cost[i].items[0].settings_Inventory.Sprite);
            bingoItem.BingoItem = cost[i].items[0];
            bingoItem.researchMenuItem = this;
            bingoMenuItems.Add(bingoItem);
        }
    }

    public Item_Base GetItem()
    {
        return item;
    }

    public void Bingo()
    {
        // A learned entry keeps its learned display.
        if (learned)
            return;

        //Display the item image
        learnButton.interactable = true;
        itemImage.sprite = item.settings_Inventory.Sprite;
        learnButton.gameObject.SetActive(true);
        itemImage.color = Color.white;
    }

    public bool ContainsItem(Item_Base item)
    {
        // Reference match against the tile items, as in Research.
        for (int i = 0; i < bingoMenuItems.Count; i++)
        {
            if(bingoMenuItems[i].BingoItem == item)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Hover handlers for the main recipe image, resolving the local player on demand like
    /// BingoMenuItem does.
    /// </summary>
    public void PointerEnter()
    {
        if (localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }
        localPlayer.Inventory.SetItemDescription(item);
    }
    public void PointerExit()
    {
        if (localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }
        localPlayer.Inventory.SetItemDescription(null);
    }
}
