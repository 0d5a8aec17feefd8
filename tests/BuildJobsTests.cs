using Xunit;
using static Play;

public class BuildJobsTests
{
    const string Craft = "Canvas/CraftingMenu/Panel/";
    const string AxeRopeCost = Craft + "SelectedRecipeBox/Costs/BuildingUI_CostBox_Crafting[2]/Subs/BuildingUI_CostBox_Sub_Crafting/";

    static PlayerInventory Give(Network_Player player, params (string item, int amount)[] items)
    {
        foreach ((string item, int amount) in items) player.Inventory.AddItem(item, amount);
        return player.Inventory;
    }

    [Fact]
    public void CraftingPaysTheCostAndQuickCraftMakesAMissingIngredient()
    {
        PlayerInventory inventory = Give(NewWorld(), ("Plank", 5), ("Scrap", 1), ("Thatch", 3));
        Do("press Tab");
        Do("click " + Craft + "Categories/Tools");
        Do("click " + Craft + "Recipes/RecipeMenuItem[1]/SubItems/RecipeMenuSubItem");
        Assert.Equal("Hammer", Find<UnityEngine.UI.Text>(Craft + "SelectedRecipeBox/Label").text);
        Do("click " + Craft + "SelectedRecipeBox/CraftButton");
        Assert.Equal(1, inventory.GetItemCount("Hammer"));
        Assert.Equal(3, inventory.GetItemCount("Plank"));
        Assert.Equal(0, inventory.GetItemCount("Scrap"));

        // The axe needs rope: hovering its rope cost offers a quick craft of rope from thatch.
        Do("click " + Craft + "Recipes/RecipeMenuItem[0]/SubCategory");
        Do("enter " + AxeRopeCost.TrimEnd('/'));
        Do("click " + AxeRopeCost + "QuickCraft");
        Assert.Equal(1, inventory.GetItemCount("Rope"));
        Assert.Equal(1, inventory.GetItemCount("Thatch"));
        Do("press Tab");
    }

    [Fact]
    public void CraftingIsRefusedWithoutTheCostAndFreeInCreative()
    {
        PlayerInventory inventory = Give(NewWorld(), ("Plank", 2), ("Thatch", 1));
        Do("press Tab");
        Do("click " + Craft + "Categories/Tools");
        Do("click " + Craft + "Recipes/RecipeMenuItem[1]/SubItems/RecipeMenuSubItem");
        Assert.False(Find<UnityEngine.UI.Button>(Craft + "SelectedRecipeBox/CraftButton").interactable);
        Do("click " + Craft + "SelectedRecipeBox/CraftButton");
        Do("click " + Craft + "Recipes/RecipeMenuItem[0]/SubCategory");
        Do("enter " + AxeRopeCost.TrimEnd('/'));
        Do("click " + AxeRopeCost + "QuickCraft");
        Assert.Equal(0, inventory.GetItemCount("Hammer"));
        Assert.Equal(0, inventory.GetItemCount("Rope"));
        Assert.Equal(2, inventory.GetItemCount("Plank"));
        Do("press Tab");

        inventory = NewWorld("CreativeButton").Inventory;
        Do("press Tab");
        Do("click " + Craft + "Categories/Tools");
        Do("click " + Craft + "Recipes/RecipeMenuItem[1]/SubItems/RecipeMenuSubItem");
        Do("click " + Craft + "SelectedRecipeBox/CraftButton");
        Assert.Equal(2, inventory.GetItemCount("Hammer")); // one among the starting items
        Do("press Tab");
    }
}
