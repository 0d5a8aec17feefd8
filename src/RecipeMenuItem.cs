using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One menu row: a heading button followed by one icon per recipe.
/// </summary>
public class RecipeMenuItem : MonoBehaviour
{
    [SerializeField]
    private Button textTransform;
    [SerializeField]
    private Text text_subCategory;
    [SerializeField]
    private RecipeMenuSubItem subItemPrefab;
    [SerializeField]
    private RectTransform subItemParent;

    private CraftingMenu craftingMenu;

    private float subItemDeltaSize;

    List<RecipeMenuSubItem> subItems = new List<RecipeMenuSubItem>();

    void Awake()
    {
        // Sub-items already placed in the hierarchy are reused before any new ones are
        // instantiated.
        subItems = GetComponentsInChildren<RecipeMenuSubItem>().ToList();
        subItemDeltaSize = subItemPrefab.GetComponent<RectTransform>().sizeDelta.x;
    }

    void Start()
    {
        craftingMenu = ComponentManager<CraftingMenu>.Value;
    }

    /// <summary>
    /// Attaches crafting recipes to this recipe menu item
    /// Instantiates as many new RecipeMenuSubItems as the amount of recipes
    /// Deactivates subitems if the player has no crafting count
    /// </summary>
    /// <param name="recipes"></param>
    public void AttachRecipes(List<Item_Base> recipes)
    {
        // An empty list leaves the row as it was. recipes[0] below needs at least one entry.
        if (recipes.Count == 0)
        {
            return;
        }

        // The pool only grows. Slots beyond recipes.Count are hidden, not destroyed.
        while (subItems.Count < recipes.Count)
        {
            var newItem = Instantiate(subItemPrefab, subItemParent);
            newItem.transform.localScale = subItemPrefab.transform.localScale;
            subItems.Add(newItem);

            // The heading highlights through the first sub-item's graphic. This is wired only when
            // that first sub-item is created here.
            if (subItems.Count == 1)
            {
                textTransform.targetGraphic = subItems[0].GetComponent<Button>().targetGraphic;
            }
        }

        int learnedRecipesCount = 0; // Is used to determine whether to display the sub category or the item name IF more than 1 recipe is available
        bool hasHiddenSubCategory = false; // Hide the sub category if one of the shown recipes has a hidden sub category
        for (int i = 0; i < subItems.Count; i++)
        {
            var subItem = subItems[i];
            // Slots stay index-aligned with recipes. An unlearned recipe hides its own slot
            // instead of shifting later recipes forward.
            if (i < recipes.Count && recipes[i].settings_recipe.CanCraft)
            {
                learnedRecipesCount++;

                subItem.gameObject.SetActive(true);
                subItem.AttachRecipe(recipes[i]);

                if (subItem.recipeItem.settings_recipe.HasHiddenSubCategory)
                {
                    hasHiddenSubCategory = true;
                }
            }
            else
            {
                subItem.gameObject.SetActive(false);
            }
        }

        if (hasHiddenSubCategory)
        {
            textTransform.gameObject.SetActive(false);
        }
        else
        {
            textTransform.gameObject.SetActive(true);
        }

        var recipe = recipes.Find(r => r.settings_recipe.CanCraft) ?? recipes[0];

        // The heading describes the first learned recipe (recipes[0] when none is). Its item name
        // is shown unless it has a sub category and at least two recipes are learned.
        if (string.IsNullOrEmpty(recipe.settings_recipe.SubCategory) || learnedRecipesCount < 2)
        {
            text_subCategory.text = recipe.settings_Inventory.DisplayName;
        }
        else
        {
            text_subCategory.text = Helper.GetTerm("CraftingSub/" + recipe.settings_recipe.SubCategory, false);
        }

        // Keeps the heading before the sub-items in sibling order.
        textTransform.transform.SetAsFirstSibling();
    }

    public void OnClickItemText()
    {
        if (craftingMenu == null)
        {
            // Fetched here too, because a click can come before Start has run.
            craftingMenu = ComponentManager<CraftingMenu>.Value;
        }

        // The first shown sub-item: an unlearned recipe's slot is hidden.
        var shownItem = subItems.Find(s => s != null && s.gameObject.activeSelf);
        if (shownItem != null)
        {
            craftingMenu.SelectRecipe(shownItem.recipeItem, false);
        }
    }
}
