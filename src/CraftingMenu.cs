using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The crafting side of the inventory menu: one row (RecipeMenuItem) per recipe, or per sub
/// category of recipes, of the selected category; selecting a recipe shows it in the
/// SelectedRecipeBox, whose craft button pays the cost and adds the item.
/// </summary>
public class CraftingMenu : MonoBehaviour
{
    [SerializeField] private RecipeMenuItem recipeMenuItemPrefab;
    [SerializeField] private Transform recipeMenuItemParent;
    [SerializeField] private SelectedRecipeBox selectedRecipeBox;
    [SerializeField] private CraftingCategory selectedCategory = CraftingCategory.Tools;

    private List<Item_Base> allRecipes = new List<Item_Base>();
    private List<Item_Base> recipesLearnedBeginning = new List<Item_Base>();
    private List<RecipeMenuItem> menuItems = new List<RecipeMenuItem>();

    public List<Item_Base> AllRecipes => allRecipes;
    public List<Item_Base> RecipesLearnedBeginning => recipesLearnedBeginning;

    private void Awake()
    {
        ComponentManager<CraftingMenu>.Value = this;

        foreach (Item_Base item in ItemManager.GetAllItems())
        {
            if (item.settings_recipe.CraftingCategory == CraftingCategory.Nothing && !item.settings_recipe.IsBlueprint)
            {
                continue;
            }

            // Item assets outlive a world: a recipe learned in the last one is unlearned again
            // until this world's research restores it.
            if (!item.settings_recipe.LearnedFromBeginning)
            {
                item.settings_recipe.Learned = false;
            }

            allRecipes.Add(item);
            if (item.settings_recipe.LearnedFromBeginning)
            {
                recipesLearnedBeginning.Add(item);
            }
        }
    }

    private void Start()
    {
        selectedRecipeBox.craftButton.onClick.AddListener(CraftSelectedRecipe);
        CanvasHelper.MenuOpenEvent += OnMenuOpen;
        ReselectCategory();
    }

    private void OnDestroy()
    {
        CanvasHelper.MenuOpenEvent -= OnMenuOpen;
    }

    private void OnMenuOpen(MenuType menuType)
    {
        if (menuType == MenuType.Inventory)
        {
            ReselectCategory();
        }
    }

    /// <summary>
    /// For the category buttons; the number is a CraftingCategory.
    /// </summary>
    public void SelectCategory(int category)
    {
        selectedCategory = (CraftingCategory)category;
        ReselectCategory();
    }

    /// <summary>
    /// Rebuilds the rows of the selected category, for example after a recipe was learned.
    /// Recipes sharing a sub category share a row; rows with nothing learned are left out.
    /// </summary>
    public void ReselectCategory()
    {
        List<RecipeItem> rows = new List<RecipeItem>();
        foreach (Item_Base recipe in allRecipes)
        {
            ItemInstance_Recipe settings = recipe.settings_recipe;
            if (settings.CraftingCategory != selectedCategory || settings.IsBlueprint)
            {
                continue;
            }

            RecipeItem row = settings.HasSubCategory ? rows.Find(r => r.subCategory == settings.SubCategory) : null;
            if (row != null)
            {
                row.recipes.Add(recipe);
            }
            else
            {
                rows.Add(new RecipeItem(settings.SubCategory, recipe));
            }
        }

        rows.RemoveAll(r => !r.HasLearned());

        while (menuItems.Count < rows.Count)
        {
            RecipeMenuItem newItem = Instantiate(recipeMenuItemPrefab, recipeMenuItemParent);
            newItem.transform.localScale = recipeMenuItemPrefab.transform.localScale;
            menuItems.Add(newItem);
        }

        for (int i = 0; i < menuItems.Count; i++)
        {
            menuItems[i].gameObject.SetActive(i < rows.Count);
            if (i < rows.Count)
            {
                rows[i].Sort();
                menuItems[i].AttachRecipes(rows[i].recipes);
            }
        }
    }

    /// <summary>
    /// With toggle set, selecting the shown recipe again clears the selection.
    /// </summary>
    public void SelectRecipe(Item_Base recipe, bool toggle)
    {
        if (toggle && recipe == selectedRecipeBox.selectedRecipeItem)
        {
            recipe = null;
        }

        selectedRecipeBox.DisplayRecipe(recipe);
    }

    /// <summary>
    /// Creative crafts without paying.
    /// </summary>
    private void CraftSelectedRecipe()
    {
        Item_Base recipe = selectedRecipeBox.selectedRecipeItem;
        PlayerInventory inventory = ComponentManager<PlayerInventory>.Value;
        if (recipe == null || !recipe.settings_recipe.CanCraft)
        {
            return;
        }

        if (GameManager.GameMode != GameMode.Creative)
        {
            if (!recipe.settings_recipe.HasEnoughResourcesToCraft(inventory))
            {
                return;
            }

            inventory.RemoveCostMultiple(recipe.settings_recipe.NewCost);
        }

        inventory.AddItem(recipe.UniqueName, recipe.settings_recipe.AmountToCraft);
    }
}
