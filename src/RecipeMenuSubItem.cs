/*
 * One recipe slot in the crafting list: AttachRecipe stores the item and shows its sprite, and a
 * click passes that item to the CraftingMenu fetched in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecipeMenuSubItem : MonoBehaviour
{
    [SerializeField]
    private Image image_item;

    [HideInInspector]
    public Item_Base recipeItem;

    private CraftingMenu craftingMenu;

    private void Start()
    {
        craftingMenu = ComponentManager<CraftingMenu>.Value;
    }

    public void AttachRecipe(Item_Base recipe)
    {
        recipeItem = recipe;

        image_item.sprite = recipe.settings_Inventory.Sprite;
    }

    public void OnButtonClick()
    {
        craftingMenu.SelectRecipe(recipeItem, false);
    }
}
