/*
 * Runs the research table window. It builds one row per recipe not learned at the start, plus one
 * entry per distinct ingredient those recipes use, and then tracks which items have been
 * researched. Update shows either the research button or the researched label for the item in the
 * active table's slot. Pressing research runs the research locally and messages the others when on
 * the host; a client only sends the request to the host. Research records the item and either
 * reveals a blueprint row or feeds the item to every row, while LearnItem marks one row learned.
 * Both re-sort the rows, highest SortBingoPercent first.
 */
using FMODUnity;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Inventory_ResearchTable : Inventory, SceneEventInterface
{
    /// <summary>
    /// Within this class it is only ever cleared, when the WorldLoadDone scene event arrives.
    /// </summary>
    public static bool hasBeenSaved;

    [SerializeField] private float menuItemHeight = 60;
    [SerializeField] private ResearchMenuItem menuItemPrefab;

    [SerializeField] private RectTransform content;
    [SerializeField] private RectTransform researchItemContent;
    [SerializeField] private Button researchButton;
    [SerializeField] private Text researchedText;
    [SerializeField] private AvaialableResearchItem availableItemPrefab;

    [SerializeField]
    [Title("FMOD")]
    [EventRef] private string eventRef_Research;
    [EventRef] [SerializeField] private string eventRef_Learn;


    private NotificationManager notificationManager;

    /// <summary>
    /// Since all menu items are instantiated we keep track of them in a list.
    /// </summary>
    private List<ResearchMenuItem> menuItems = new List<ResearchMenuItem>();

    /// <summary>
    /// This list contains all research items that have been unlocked, even if we don't yet know the recipe for it.
    /// </summary>
    private List<Item_Base> researchedItems = new List<Item_Base>();

    /// <summary>
    /// Maps each ingredient to its entry in the available list. It is filled once in
    /// CreateMenuItems with one key per distinct ingredient, so the Add there never meets a
    /// duplicate key.
    /// </summary>
    private Dictionary<Item_Base, AvaialableResearchItem> availableResearchItems = new Dictionary<Item_Base, AvaialableResearchItem>();

    [HideInInspector] public ResearchTable activeTable;

    [HideInInspector] public Dravelin_Network network;

    protected override void Awake()
    {
        base.Awake();

        // In creative mode the late world event learns every recipe. That only reaches rows
        // already built by CreateMenuItems, which runs from Start.
        Dravelin_Network.OnWorldReceivedLate += OnWorldRecievedLate;
    }

    protected override void Start()
    {
        base.Start();

        notificationManager = ComponentManager<NotificationManager>.Value;

        network = ComponentManager<Dravelin_Network>.Value;

        CreateMenuItems(FindObjectOfType<CraftingMenu>());
    }

    private void OnWorldRecievedLate()
    {
        // This is help the player a little bit, when they spawn they should probably have all the recipes unlocked if they are in creative mode.
        // This is because they wont have a research table that matches their inventory, due to not gathering/finding any resources/items.
        if (GameManager.GameMode == GameMode.Creative)
        {
            LearnAllRecipesInstantly();
        }
    }

    protected override void Update()
    {
        base.Update();

        // Nothing is updated until SetTable has supplied a table that has a slot.
        if (activeTable == null)
        {
            return;
        }

        if (activeTable.slot == null)
        {
            return;
        }

        if (activeTable.slot.IsEmpty)
        {
            researchButton.gameObject.SetActive(false);
            researchedText.gameObject.SetActive(false);
        }
        else
        {
            Item_Base theItem = activeTable.slot.itemInstance.baseItem;
            // An already researched item shows the label. Otherwise the button is shown, but it
            // can be clicked only while CanResearchItem passes, so an item that no row's recipe
            // uses gives a disabled button.
            if (HasBeenResearched(theItem))
            {
                researchedText.gameObject.SetActive(true);
                researchButton.gameObject.SetActive(false);
            }
            else
            {
                researchButton.gameObject.SetActive(true);
                researchButton.interactable = CanResearchItem(theItem);
                researchedText.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Left empty so the base Inventory builds no slots here; the item to research is read from
    /// activeTable.slot instead.
    /// </summary>
    protected override void CreateSlots()
    {

    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        if(sceneEvent == SceneEvent.WorldLoadDone)
        {
            hasBeenSaved = false;
        }
    }

    public void LearnAllRecipesInstantly()
    {
        for (int i = 0; i < menuItems.Count; i++)
        {
            menuItems[i].LearnInstantly();
        }
    }

    /// <summary>
    /// Finds the first unlearned row with the same UniqueIndex, plays the learn sound, queues a
    /// notification naming the researcher and learns the row. It returns false when no such row
    /// exists. The rows are re-sorted in both cases.
    /// </summary>
    public bool LearnItem(Item_Base item, Steamworks.CSteamID researcherID)
    {
        var result = false;
        for (int i = 0; i < menuItems.Count; i++)
        {
            if (menuItems[i].Learned)
            {
                continue;
            }

            if (menuItems[i].GetItem().UniqueIndex == item.UniqueIndex)
            {
                RuntimeManager.PlayOneShot(this.eventRef_Learn);

                Notification_Research notification = notificationManager.ShowNotification("Research") as Notification_Research;
                notification.researchInfoQue.Enqueue(new ResearchInfo(item.settings_Inventory.DisplayName, researcherID, item.settings_Inventory.Sprite));

                menuItems[i].Learn();
                result = true;
                break;
            }
        }

        SortMenuItems();

        return result;
    }

    public void ResearchButton()
    {
        if(network == null)
        {
            network = ComponentManager<Dravelin_Network>.Value;
        }

        // Needs an active table with a filled slot; Update shows the button only in that state.
        Item_Base item = activeTable.slot.itemInstance.baseItem;
        Message_ResearchTable_ResearchOrLearn message = new Message_ResearchTable_ResearchOrLearn(Messages.ResearchTable_Research, activeTable, network.GetLocalPlayer().steamID, item.UniqueIndex);

        // The host sends the message to the others, researches and removes one item from the slot.
        // A client changes nothing locally and only asks the host.
        if (Dravelin_Network.IsHost)
        {
            network.RPC(message, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

            Research(item);
            activeTable.slot.RemoveItem(1);
        }
        else
        {
            network.SendP2P(network.HostID, message, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    /// <summary>
    /// Returns false and does nothing when CanResearchItem fails. Because that check rejects items
    /// already in researchedItems, a repeated call never adds a duplicate.
    /// </summary>
    public bool Research(Item_Base item, bool autoLearnRecipe = false)
    {
        if (CanResearchItem(item))
        {
            RuntimeManager.PlayOneShot(this.eventRef_Research);

            researchedItems.Add(item);

            // A blueprint only makes visible the row of the item it unlocks, which CreateMenuItems
            // hid; it is not fed to any other row.
            if (item.settings_recipe.IsBlueprint)
            {
                for (int i = 0; i < menuItems.Count; i++)
                {
                    var menuItem = menuItems[i];
                    if (menuItem.GetItem().UniqueIndex == item.settings_recipe.BlueprintItem.UniqueIndex)
                    {
                        menuItem.gameObject.SetActive(true);
                        break;
                    }
                }
            }
            else
            {
                if (availableResearchItems.ContainsKey(item))
                {
                    availableResearchItems[item].SetResearchedState(true);
                }

                // Counts rows whose SortBingoPercent is exactly 1 or that are already learned. If
                // that equals the number of rows outside creative mode, the researcher achievement
                // unlocks. With autoLearnRecipe, each row reaching 1 is learned at once.
                int learnedItems = 0;
                for (int i = 0; i < menuItems.Count; i++)
                {
                    menuItems[i].Research(item);

                    float bingoPercent = menuItems[i].SortBingoPercent;

                    if (bingoPercent == 1 && autoLearnRecipe)
                    {
                        menuItems[i].LearnInstantly();
                    }

                    if (bingoPercent == 1 || menuItems[i].Learned)
                    {
                        learnedItems++;
                    }
                }

                if (learnedItems == menuItems.Count && GameManager.GameMode != GameMode.Creative)
                {
                    AchievementHandler.UnlockAchievement(AchievementType.ach_researcher);
                }
            }

            SortMenuItems();
            return true;
        }
        return false;
    }

    /// <summary>
    /// The first pass skips recipes learned at the start and blueprints. It creates a row for every
    /// other recipe and one available entry per distinct ingredient across all cost groups. The
    /// second pass hides the row that each blueprint unlocks, until Research receives that
    /// blueprint.
    /// </summary>
    public void CreateMenuItems(CraftingMenu craftingMenu)
    {
        List<Item_Base> allItems = craftingMenu.AllRecipes;
        List<Item_Base> startItems = craftingMenu.RecipesLearnedBeginning;
        List<Item_Base> availableItemsInList = new List<Item_Base>();

        int totalNumberOfItemsCreated = 0;

        for (int i = 0; i < allItems.Count; i++)
        {
            Item_Base item = allItems[i];

            // Don't create menu item for items that we have learned at the beginning.
            if (startItems.Contains(item) || item.settings_recipe.IsBlueprint)
            {
                continue;
            }

            totalNumberOfItemsCreated++;

            ResearchMenuItem menuItem = Instantiate(menuItemPrefab, content);
            RectTransform menuItemTransform = menuItem.transform.GetComponent<RectTransform>();
            menuItemTransform.sizeDelta = new Vector2(menuItemTransform.sizeDelta.x, menuItemHeight);
            menuItem.transform.position = Vector3.zero;
            menuItem.Initialize(craftingMenu, this);
            menuItem.SetItem(item);
            // The counter is already 1 for the first row, so background alphas run 50, 125, 50 and
            // so on, until SortMenuItems reassigns them.
            menuItem.SetBackgroundAlpha(totalNumberOfItemsCreated % 2 == 0 ? 125 : 50);
            // Learning any row re-sorts the whole list.
            menuItem.OnLearnedRecipeEvent += SortMenuItems;
            menuItems.Add(menuItem);

            for (int j = 0; j < item.settings_recipe.NewCost.Length; j++)
            {
                for (int k = 0; k < item.settings_recipe.NewCost[j].items.Length; k++)
                {
                    Item_Base subItem = item.settings_recipe.NewCost[j].items[k];
                    // The list check keeps a single entry per ingredient even when several recipes
                    // share it.
                    if (!availableItemsInList.Contains(subItem))
                    {
                        availableItemsInList.Add(subItem);
                        var listItem = Instantiate(availableItemPrefab, researchItemContent);
                        listItem.SetItem(subItem);
                        listItem.transform.position = Vector3.zero;
                        availableResearchItems.Add(subItem, listItem);
                    }
                }
            }
        }

        for (int i = 0; i < allItems.Count; i++)
        {
            Item_Base item = allItems[i];
            
            if (item.settings_recipe.IsBlueprint)
            {
                for (int j = 0; j < menuItems.Count; j++)
                {
                    var menuItem = menuItems[j];
                    if (menuItem.GetItem().UniqueIndex == item.settings_recipe.BlueprintItem.UniqueIndex)
                    {
                        menuItem.gameObject.SetActive(false);
                        break;
                    }
                }
            }
        }
    }

    public void SetTable(ResearchTable table)
    {
        activeTable = table;
    }

    /// <summary>
    /// Returns the list itself, so changes made by a caller change this inventory's state.
    /// </summary>
    public List<Item_Base> GetResearchedItems()
    {
        return researchedItems;
    }

    public List<ResearchMenuItem> GetMenuItems()
    {
        return menuItems;
    }

    /// <summary>
    /// Refuses items already researched. Otherwise it accepts any blueprint, and accepts any other
    /// item only if at least one row's recipe contains it.
    /// </summary>
    public bool CanResearchItem(Item_Base item)
    {
        if (HasBeenResearched(item))
        {
            return false;
        }

        if (item.settings_recipe.IsBlueprint)
        {
            return true;
        }

        for (int i = 0; i < menuItems.Count; i++)
        {
            ResearchMenuItem menuItem = menuItems[i];
            if (menuItem.ContainsItem(item))
            {
                return true;
            }
        }

        return false;
    }

    public bool HasBeenResearched(Item_Base item)
    {
        return researchedItems.Contains(item);
    }

    public void SortMenuItems()
    {
        // OrderBy is ascending and stable, so reversing gives the highest percent first, with tied
        // rows in reverse of their previous order. For example, 0.2, 1, 0.5 becomes 1, 0.5, 0.2.
        // Sibling order and alternating alpha are then reapplied, so row 0 gets 125.
        menuItems = menuItems.OrderBy(i => i.SortBingoPercent).ToList();
        menuItems.Reverse();
        
        for (int i = 0; i < menuItems.Count; i++)
        {
            menuItems[i].transform.SetSiblingIndex(i);
            menuItems[i].SetBackgroundAlpha(i % 2 == 0 ? 125 : 50);
        }
    }
}
