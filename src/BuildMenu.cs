/*
 * Creates one button per buildable item in Initialize. Each time the build menu opens, it shows
 * only the buttons whose recipe can be crafted. A click passes the item's unique name to the
 * BlockCreator and closes the menu. Awake registers the instance and subscribes to the static
 * menu-open event, and OnDestroy unsubscribes so the static event keeps no reference to a
 * destroyed menu. Initialize must run before the menu opens or the hammer is deselected, because
 * canvas and blockCreator are only set there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu of building blocks opened with the hammer. It lists every non-placeable buildable item
/// and shows those whose recipe is learned; choosing one sets it as the block to build.
/// </summary>
public class BuildMenu : MonoBehaviour
{
    [SerializeField] private Button blockButtonPrefab;
    [SerializeField] private Transform blockButtonParent;

    private BlockCreator blockCreator;
    private CanvasHelper canvas;
    /// <summary>
    /// Keyed by item, so a second Initialize call skips items that already have a button instead of
    /// creating duplicates.
    /// </summary>
    private readonly Dictionary<Item_Base, Button> blockButtons = new Dictionary<Item_Base, Button>();

    private void Awake()
    {
        ComponentManager<BuildMenu>.Value = this;
        CanvasHelper.MenuOpenEvent += OnMenuOpen;
    }

    private void OnDestroy()
    {
        CanvasHelper.MenuOpenEvent -= OnMenuOpen;
    }

    public void Initialize(BlockCreator blockCreator)
    {
        this.blockCreator = blockCreator;
        canvas = ComponentManager<CanvasHelper>.Value;

        foreach (Item_Base item in ItemManager.GetBuildableItems())
        {
            // Placeable buildables get no button here, so only the other buildables can be chosen
            // from this menu.
            if (item.settings_buildable.Placeable || blockButtons.ContainsKey(item))
                continue;

            Button button = Instantiate(blockButtonPrefab, blockButtonParent);
            button.name = item.UniqueName;
            button.GetComponentInChildren<Text>(true).text = item.settings_Inventory.DisplayName;
            // Since C# 5 the foreach variable is fresh on every pass, so each lambda selects its
            // own item rather than the last one.
            button.onClick.AddListener(() => SelectBlock(item));
            blockButtons.Add(item, button);
        }
    }

    public void OnHammerDeselect()
    {
        canvas.CloseMenu(MenuType.BuildMenu);
    }

    private void OnMenuOpen(MenuType menuType)
    {
        if (menuType != MenuType.BuildMenu)
            return;

        foreach (KeyValuePair<Item_Base, Button> pair in blockButtons)
            pair.Value.gameObject.SetActive(pair.Key.settings_recipe.CanCraft);
    }

    private void SelectBlock(Item_Base item)
    {
        // The block to build is identified by UniqueName, the same string the button was named
        // after.
        blockCreator.SetBlockTypeToBuild(item.UniqueName);
        canvas.CloseMenu(MenuType.BuildMenu);
    }
}
