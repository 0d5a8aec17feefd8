/*
 * Panel showing the recipe chosen in the crafting menu: name, description, sprite, craft amount
 * and ingredient costs. DisplayRecipe fills it, hides it when given null, and resizes it to the
 * number of cost rows. The first DisplayRecipe call also caches the starting and row heights and
 * subscribes to the menu-open event, so the current recipe is redrawn whenever a menu opens. While
 * the inventory menu is active, Update redraws the costs every frame and enables the craft button
 * only when costCollection.MeetsRequirements holds.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class SelectedRecipeBox : MonoBehaviour
{
    public Text recipeLabel;
    public Text recipeDescription;
    public Text craftAmountText;
    public Image recipeImage;
    public Button craftButton;

    [SerializeField]
    private RectTransform itemDescriptionRect;
    [SerializeField]
    private RectTransform costBoxParent;
    [SerializeField]
    private CostCollection costCollection;
    [SerializeField]
    private ContentSizeFitter contentSizeFitter;
    [SerializeField]
    private float backgroundOffset = 110f;

    [HideInInspector]
    public Item_Base selectedRecipeItem;

    private PlayerInventory playerInventory;
    private RectTransform rect;
    private float startRectHeight;
    private float costboxHeight;
    /// <summary>
    /// Set by the first DisplayRecipe call; rect, startRectHeight and costboxHeight have no values
    /// until then.
    /// </summary>
    private bool initialized;

    private void Initialize()
    {
        initialized = true;
        playerInventory = ComponentManager<PlayerInventory>.Value;
        rect = GetComponent<RectTransform>();
        startRectHeight = rect.sizeDelta.y;
        // Height of one cost row plus the spacing of the first VerticalLayoutGroup found among the
        // children.
        costboxHeight = costCollection.prefabSizeDelta.y + GetComponentInChildren<VerticalLayoutGroup>().spacing;
        CanvasHelper.MenuOpenEvent += OnMenuOpen;
    }

    private void OnDestroy()
    {
        CanvasHelper.MenuOpenEvent -= OnMenuOpen;
    }

    void Update()
    {
        if (selectedRecipeItem == null)
        {
            return;
        }
        if (CanvasHelper.ActiveMenu != MenuType.Inventory)
        {
            return;
        }
        costCollection.ShowCost(selectedRecipeItem.settings_recipe.NewCost);
        craftButton.interactable = costCollection.MeetsRequirements();

        // With cheats enabled, Left Ctrl plus C adds one of the selected item to the inventory.
        if (GameManager.UseCheats && Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.C))
        {
            playerInventory.AddItem(selectedRecipeItem.UniqueName, 1);
        }
    }

    private void OnMenuOpen(MenuType menuType)
    {
        if (selectedRecipeItem != null)
        {
            DisplayRecipe(selectedRecipeItem);
        }
    }

    public void DisplayRecipe(Item_Base recipeItem)
    {
        if (!initialized)
        {
            Initialize();
        }

        // Compared before anything changes, so selecting the recipe already shown skips the text
        // updates but still resizes the panel below.
        bool displayingTheSameRecipe = selectedRecipeItem == recipeItem;

        // Recipe item is null (IE all items are deselected)
        if (recipeItem == null)
        {
            selectedRecipeItem = null;
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
            return;
        }

        CostMultiple[] newCost = recipeItem.settings_recipe.NewCost;

        if (!displayingTheSameRecipe)
        {
            selectedRecipeItem = recipeItem;

            if (selectedRecipeItem == null)
            {
                if (gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                }
                return;
            }
            else
            {
                // Display does not match selected item, update with new info
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }
            }

            recipeLabel.text = recipeItem.settings_Inventory.DisplayName;
            recipeDescription.text = recipeItem.settings_Inventory.Description;
            recipeImage.sprite = recipeItem.settings_Inventory.Sprite;

            costCollection.ShowCost(newCost);

            // Only show the craft amount if it is "craftable", like arrows
            bool useCraftAmount = recipeItem.settings_recipe.AmountToCraft > 1;
            craftAmountText.gameObject.SetActive(useCraftAmount);
            if (useCraftAmount)
            {
                craftAmountText.text = "x" + recipeItem.settings_recipe.AmountToCraft.ToString();
            }
        }

        // Applies the vertical layout before itemDescriptionRect's height is read for the size
        // calculation.
        contentSizeFitter.SetLayoutVertical();

        // Counts cost rows beyond the first. For example, 3 costs with backgroundOffset 110 give
        // recipeCount 2 and newSizeDelta 90. The panel then grows by 90 plus two row heights plus
        // the description height, and the cost box is three rows tall.
        int recipeCount = newCost.Length - 1;
        float newSizeDelta = backgroundOffset - (recipeCount * 10);
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, startRectHeight + newSizeDelta + recipeCount * costboxHeight + itemDescriptionRect.sizeDelta.y);
        costBoxParent.sizeDelta = new Vector2(costBoxParent.sizeDelta.x, costboxHeight + recipeCount * costboxHeight);
    }
}
