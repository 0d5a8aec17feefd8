using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Groups recipes under one sub-category name.
/// </summary>
public class RecipeItem
{
    public string subCategory;
    public List<Item_Base> recipes = new List<Item_Base>();

    public RecipeItem(string subCategory, params Item_Base[] recipes)
    {
        this.subCategory = subCategory;
        this.recipes = recipes.ToList();
    }

    /// <summary>
    /// Sort the recipe item attached to this recipeitem based on sub category
    /// </summary>
    public void Sort()
    {
        // OrderBy is a stable sort, so recipes with equal SubCategoryOrder keep their current
        // order.
        recipes = recipes.OrderBy(r => r.settings_recipe.SubCategoryOrder).ToList();
    }

    /// <summary>
    /// Checks whether or not any of the recipe items in this list has a crafting count of greater than 0
    /// </summary>
    /// <returns></returns>
    public bool HasLearned()
    {
        for (int i = 0; i < recipes.Count; i++)
        {
            var recipe = recipes[i].settings_recipe;
            if (recipe.CanCraft)
            {
                return true;
            }
        }
        return false;
    }
}
