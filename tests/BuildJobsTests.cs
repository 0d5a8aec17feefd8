/*
 * Drives the game through the text commands that Play.Do accepts (press, click, enter, look, key
 * down and up, wait, frames, type, find, show), then checks the results by inventory counts, block
 * fields and the active menu. The areas covered are crafting, hammer building, placing, removing,
 * repairing, painting, signs, reinforcement and research. Every test first calls NewWorld, which
 * returns the player, and fills its inventory with Give or Hold. The two blocks Foundation(0) and
 * Foundation(1) are the surfaces aimed at. A command that takes a path names its UI or scene
 * object by hierarchy path, built from the constants below or from PathOf.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class BuildJobsTests
{
    /// <summary>
    /// Path prefixes end in a slash so that a child name can be appended directly.
    /// </summary>
    const string Craft = "Canvas/CraftingMenu/Panel/";
    /// <summary>
    /// Points to the rope cost box of the selected recipe once the axe is chosen. Where the box
    /// itself is entered, the trailing slash is trimmed off, so hovering reaches the box before its
    /// QuickCraft child is clicked.
    /// </summary>
    const string AxeRopeCost = Craft + "SelectedRecipeBox/Costs/BuildingUI_CostBox_Crafting[2]/Subs/BuildingUI_CostBox_Sub_Crafting/";

    const string Research = "Canvas/InventoryParent/Inventory_ResearchTable/";

    /// <summary>
    /// Indexes the list of placed blocks. In a new world the tests treat blocks 0 and 1 as
    /// foundations, where block 0's Quad_Side already has a neighbour and block 1's Quad_Side is
    /// free.
    /// </summary>
    static Block Foundation(int i) => BlockCreator.GetPlacedBlocks()[i];

    /// <summary>
    /// Adds each (item, amount) pair with AddItem and returns the inventory, so a test can keep it
    /// for the counts it checks later.
    /// </summary>
    static PlayerInventory Give(Network_Player player, params (string item, int amount)[] items)
    {
        foreach ((string item, int amount) in items) player.Inventory.AddItem(item, amount);
        return player.Inventory;
    }

    [Fact]
    public void CraftingPaysTheCostAndQuickCraftMakesAMissingIngredient()
    {
        // These amounts give the costs: the hammer takes 2 planks and 1 scrap (planks 5 to 3,
        // scrap 1 to 0), and rope takes 2 thatch (3 to 1).
        PlayerInventory inventory = Give(NewWorld(), ("Plank", 5), ("Scrap", 1), ("Thatch", 3));
        Do("press Tab");
        Do("click " + Craft + "Categories/Tools");
        Assert.Contains("children: SubCategory SubItems", Do("find " + Craft + "Recipes/RecipeMenuItem[1]")); // the heading first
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
        // This second Tab closes the crafting menu that the first Tab opened.
        Do("press Tab");
    }

    [Fact]
    public void CraftingIsRefusedWithoutTheCostAndFreeInCreative()
    {
        // This is too little for either recipe: there is no scrap for the hammer, and only one
        // thatch where rope takes two. So the craft button is disabled, and neither the click on
        // it nor the quick craft may change any count.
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

        // The creative world is given no materials, so a hammer can only be made if crafting
        // charges nothing.
        inventory = NewWorld("CreativeButton").Inventory;
        Do("press Tab");
        Do("click " + Craft + "Categories/Tools");
        Do("click " + Craft + "Recipes/RecipeMenuItem[1]/SubItems/RecipeMenuSubItem");
        Do("click " + Craft + "SelectedRecipeBox/CraftButton");
        Assert.Equal(2, inventory.GetItemCount("Hammer")); // one among the starting items
        Do("press Tab");
    }

    [Fact]
    public void HammerBuildsAWallFromTheBuildMenuRotatedWhereTheGhostIsAndAFloorOnItsTop()
    {
        Network_Player player = NewWorld();
        player.Inventory.AddItem("Plank", 5);
        Hold(player, "Hammer", 1);
        BuildMenu("Block_Wall");
        Transform top = Foundation(1).transform.Find("Quad_Top");
        Do("look " + PathOf(top));
        // One frame lets the ghost follow the new aim before its position and material are read:
        // it should sit on Quad_Top and show green.
        Do("frames 1");
        Block ghost = player.BlockCreator.selectedBlock;
        Assert.True(ghost.gameObject.activeSelf);
        Assert.Equal(top.position, ghost.transform.position);
        Assert.Equal("Ghost_Green", ghost.occupyingComponent.renderers[0].sharedMaterial.name);
        float yaw = ghost.transform.eulerAngles.y;
        Do("press R");
        Do("frames 1");
        // The % 360 wraps the expected yaw, so a yaw of 270 plus 90 expects 0. Precision 1
        // compares to one decimal place.
        Assert.Equal((yaw + 90f) % 360f, ghost.transform.eulerAngles.y, 1);

        Block wall = PlaceOn(top);
        Assert.Equal("Block_Wall", wall.buildableItem.UniqueName);
        // The wall takes the foundation's cell, so the two share a local position.
        Assert.Equal(Foundation(1).transform.localPosition, wall.transform.localPosition);
        Assert.Equal((yaw + 90f) % 360f, wall.transform.localEulerAngles.y, 1);
        // Planks go from 5 to 3, so a wall costs 2.
        Assert.Equal(3, player.Inventory.GetItemCount("Plank"));

        // A floor goes on the wall's top, a full floor up.
        BuildMenu("Block_Floor");
        Block floor = PlaceOn(wall.transform.Find("Quad_Floor"));
        Assert.Equal("Block_Floor", floor.buildableItem.UniqueName);
        // The floor sits exactly one FullFloorHeight above the wall's local position.
        Assert.Equal(wall.transform.localPosition + Vector3.up * BlockCreator.FullFloorHeight, floor.transform.localPosition);
        // Planks go from 3 to 1, so the floor also costs 2.
        Assert.Equal(1, player.Inventory.GetItemCount("Plank"));
    }

    [Fact]
    public void BuildingIsRefusedWhereABlockIsAndWithoutTheCost()
    {
        Network_Player player = NewWorld();
        Hold(player, "Hammer", 1);
        // Aimed where a foundation already is: no ghost, nothing built.
        Assert.Null(PlaceOn(Foundation(0).transform.Find("Quad_Side")));
        Assert.False(player.BlockCreator.selectedBlock.gameObject.activeSelf);
        // A free side without planks and plastic: a red ghost, nothing built.
        Assert.Null(PlaceOn(Foundation(1).transform.Find("Quad_Side")));
        Assert.Equal("Ghost_Red", player.BlockCreator.selectedBlock.occupyingComponent.renderers[0].sharedMaterial.name);
        Give(player, ("Plank", 2), ("Plastic", 2));
        Block foundation = PlaceOn(Foundation(1).transform.Find("Quad_Side"));
        Assert.Equal("Block_Foundation", foundation.buildableItem.UniqueName);
        // A foundation takes both materials given, and the 2 plastic are all spent.
        Assert.Equal(0, player.Inventory.GetItemCount("Plastic"));
    }

    [Fact]
    public void APlaceableIsPaidFromTheSlotInHand()
    {
        Network_Player player = NewWorld();
        Hold(player, "Placeable_Chair", 2); // one a slot: the first is in hand
        Assert.NotNull(PlaceOn(Foundation(1).transform.Find("Quad_Top")));
        // The show output must list slot 1 as empty and slot 2 with one chair, so the chair was
        // paid from slot 1.
        Assert.Contains("*1:- 2:Placeable_Chairx1 ", Do("show"));
    }

    [Fact]
    public void HoldingRemoveOnAPlaceableGivesBackHalfItsCost()
    {
        Network_Player player = NewWorld();
        Hold(player, "Placeable_Chair", 1);
        Block chair = PlaceOn(Foundation(1).transform.Find("Quad_Top"));
        Assert.Equal(0, player.Inventory.GetItemCount("Placeable_Chair"));
        Do("look " + PathOf(chair.transform));
        // X is held for 3.2 seconds of game time before release, while the chair is aimed at.
        Do("key down X");
        Do("wait 3.2");
        Do("key up X");
        // The test uses == rather than Assert.Null, so a destroyed Unity object compares equal to
        // null even though the C# reference is still set.
        Assert.True(chair == null);
        Assert.Equal(2, player.Inventory.GetItemCount("Plank"));
        Assert.Equal(1, player.Inventory.GetItemCount("Nail"));
    }

    [Fact]
    public void HammerRepairsADamagedFoundationForItsCost()
    {
        Network_Player player = NewWorld();
        Hold(player, "Hammer", 1);
        Block foundation = Foundation(1);
        // Damage(50) leaves 50 health. The first press, with nothing to pay with, must leave the
        // health there.
        foundation.Damage(50);
        Do("look " + PathOf(foundation.transform));
        Do("press Mouse0");
        Assert.Equal(50, foundation.Health);
        Give(player, ("Plank", 2), ("Plastic", 2));
        Do("frames 1");
        Do("press Mouse0");
        // With 2 planks and 2 plastic, one press adds 25 health and uses up both planks.
        Assert.Equal(75, foundation.Health);
        Assert.Equal(0, player.Inventory.GetItemCount("Plank"));
    }

    [Fact]
    public void PaintBrushPaintsABlockInTheChosenColourForItsCost()
    {
        Network_Player player = NewWorld();
        player.Inventory.AddItem("Color_Red", 2);
        Hold(player, "PaintBrush", 1);
        // Holding the right button opens the colour choice. Hovering the red button and then
        // releasing the button picks red.
        Do("key down Mouse1");
        Do("frames 1");
        ColorButton red = Object.FindObjectsOfType<ColorButton>().Single(b => b.colorValues.name == "Paint_Red");
        Do("enter " + PathOf(red.transform));
        Do("key up Mouse1");
        Block foundation = Foundation(1);
        Do("look " + PathOf(foundation.transform));
        Do("press Mouse0");
        Assert.True(foundation.HasColor(red.colorValues));
        // The first stroke costs one Color_Red, taking the count from 2 to 1.
        Assert.Equal(1, player.Inventory.GetItemCount("Color_Red"));
        Do("frames 15");
        Do("press Mouse0");
        Assert.Equal(1, player.Inventory.GetItemCount("Color_Red")); // the same colour again is not paid for
    }

    [Fact]
    public void APlacedSignTakesTheWrittenTextCutToItsLineLength()
    {
        Network_Player player = NewWorld();
        Hold(player, "Placeable_Sign", 1);
        TextWriterObject sign = PlaceOn(Foundation(1).transform.Find("Quad_Top")).GetComponent<TextWriterObject>();
        Assert.Equal(MenuType.TextWriter, CanvasHelper.ActiveMenu);
        Do("type Canvas/TextWriterMenu/InputField Welcome aboard the raft");
        Do("click Canvas/TextWriterMenu/DoneButton");
        Assert.Equal(MenuType.None, CanvasHelper.ActiveMenu);
        // The first line of the sign keeps the first 16 characters of the typed text: "Welcome
        // aboard t".
        Assert.Equal("Welcome aboard t", sign.GetText().Split('\n')[0]);
        // Closing the writer must give control back to the player's controller.
        Assert.True(player.Controller.enabled);
    }

    [Fact]
    public void ArmourReinforcesAFoundationOnce()
    {
        Network_Player player = NewWorld();
        Give(player, ("Scrap", 4), ("Nail", 4));
        Hold(player, "Hammer", 1);
        BuildMenu("Block_Reinforcement");
        Block foundation = Foundation(1);
        Assert.NotNull(PlaceOn(foundation.transform.Find("Quad_Top")));
        Assert.Equal(400, foundation.MaxHealth);
        Assert.Equal(400, foundation.Health);
        // A second reinforcement of the same top is refused. Scrap stays at 2 from the 4 given, so
        // only one payment of 2 scrap was taken.
        Assert.Null(PlaceOn(foundation.transform.Find("Quad_Top")));
        Assert.Equal(2, player.Inventory.GetItemCount("Scrap"));
    }

    [Fact]
    public void ResearchingEveryIngredientLetsTheRecipeBeLearned()
    {
        Network_Player player = NewWorld();
        Give(player, ("Scrap", 2), ("MetalIngot", 1));
        Hold(player, "Placeable_ResearchTable", 1);
        Block table = PlaceOn(Foundation(1).transform.Find("Quad_Top"));
        Do("look " + PathOf(table.transform));
        Do("press E");
        Assert.Equal(MenuType.Inventory, CanvasHelper.ActiveMenu);
        // Wraps a click in LeftShift down and up, which these tests use to move a slot's stack
        // between the inventory and the open table.
        void ShiftClick(Slot slot)
        {
            Do("key down LeftShift");
            Do("click " + PathOf(slot.transform));
            Do("key up LeftShift");
        }
        ShiftClick(player.Inventory.allSlots.First(s => s.GetItemBase()?.UniqueName == "Scrap"));
        Do("click " + Research + "ResearchButton");
        // One scrap is used up; the other is already researched: no button, the text instead.
        Assert.Equal(1, table.GetComponent<ResearchTable>().Slot.itemInstance.Amount);
        Assert.True(Find<UnityEngine.UI.Text>(Research + "Researched").gameObject.activeSelf);
        Assert.Null(GameObject.Find(Research + "ResearchButton"));
        // The leftover scrap is moved back out of the table before the ingot goes in to be
        // researched.
        ShiftClick(table.GetComponent<ResearchTable>().Slot);
        ShiftClick(player.Inventory.allSlots.First(s => s.GetItemBase()?.UniqueName == "MetalIngot"));
        Do("click " + Research + "ResearchButton");
        // Battery is found among the table's menu items. It stays uncraftable after its
        // ingredients are researched, until its LearnButton is clicked.
        ResearchMenuItem battery = ComponentManager<Inventory_ResearchTable>.Value.GetMenuItems().Single(m => m.GetItem().UniqueName == "Battery");
        Assert.False(battery.GetItem().settings_recipe.CanCraft);
        Do("click " + PathOf(battery.transform) + "/LearnButton");
        Assert.True(battery.GetItem().settings_recipe.CanCraft);
        Assert.Contains("Battery", Do("show"));
        Do("press E");
        // Tab at once after opening closes the table with the inventory; Escape opens the pause menu after.
        Do("look " + PathOf(table.transform));
        Do("press E");
        Do("press Tab");
        Do("press Escape");
        Assert.Equal(MenuType.PauseMenu, CanvasHelper.ActiveMenu);

        // A creative world must start with every research item learned. A normal world made after
        // it must not keep Battery learned from earlier in this test.
        NewWorld("CreativeButton");
        Assert.All(ComponentManager<Inventory_ResearchTable>.Value.GetMenuItems(), m => Assert.True(m.Learned));
        NewWorld();
        Assert.False(ItemManager.GetItemByName("Battery").settings_recipe.CanCraft);
    }
}
