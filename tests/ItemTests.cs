/*
 * Plays buying, placing, moving, selling and repairing items, buying property and laying heat
 * pipes, all through the stage's own input. Each fact starts a stage with OpenStage and acts
 * through simulated mouse pointing and clicks. It checks gold, the month's spending, grid tile
 * flags and the desk director's item lists. PlaceItem buys one item and sets it on a tile, and
 * PlaceOn and ClickTile supply the tile clicks. These helpers are internal where GuestTests and
 * InvasionTests use them too.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ItemTests
{
    [Fact]
    public void BoughtItemsArePlacedOnTheGridPaidForAndListedAndACancelRefundsThem()
    {
        using var scene = OpenStage();
        int gold = Global.money.gold;
        var bench = PlaceItem(3, scene.grid[1, 1]);
        // The kind 3 item, a bench, costs 400, taken from gold and booked to the month's furniture
        // construction.
        Assert.Equal(gold - 400, Global.money.gold);
        Assert.Equal(400f, Global.policy.thisMonth.furnitureConstruction);
        Assert.Same(Global.itemPlacer.itemRoot, bench.transform.parent);
        Assert.True(scene.grid[1, 1].itemed);
        Assert.Contains(bench, Global.deskDirector.io_bench);
        Assert.Contains(bench, Global.deskDirector.io_benchObj);

        var itemPanel = Global.panel.panels[1].GetComponent<ItemPanel>();
        // Two kind 0 items are bought together, and only one is placed before the rest of the
        // purchase is cancelled.
        itemPanel.AddItem(0);
        itemPanel.AddItem(0);
        itemPanel.ClickPurchaseItems();
        PlaceOn(scene.grid[2, 1]);
        GameScene.Frames(2);
        // Cancelling refunds the whole purchase and removes the table already placed, so gold and
        // spending are back to their values after the bench alone.
        Global.itemPlacer.CancelItemPlace();
        GameScene.Frames(3);
        Assert.Equal(gold - 400, Global.money.gold);
        Assert.Equal(400f, Global.policy.thisMonth.furnitureConstruction);
        Assert.False(scene.grid[2, 1].itemed);
        Assert.Empty(Global.deskDirector.io_tableObj);
        // Only the bench is left under the item root.
        Assert.Equal(new[] { bench.transform }, Global.itemPlacer.itemRoot.Cast<Transform>());
        Assert.Empty(Object.FindObjectsOfType<Table>());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ChangingTheItemInHandKeepsTheCountsOfWhatIsLeftToPlace()
    {
        using var scene = OpenStage();
        int gold = Global.money.gold;
        var itemPanel = Global.panel.panels[1].GetComponent<ItemPanel>();
        itemPanel.AddItem(0);
        itemPanel.AddItem(3);
        itemPanel.ClickPurchaseItems();
        // Switching to the second item and back shows that changing the item in hand does not use
        // up either one.
        Global.itemPlacer.ChangeCurrentItem(1);
        Global.itemPlacer.ChangeCurrentItem(0);
        PlaceOn(scene.grid[1, 1]);
        GameScene.Frames(2);
        PlaceOn(scene.grid[2, 1]);
        Assert.True(Host.RunUntil(() => !Global.panel.itemPlacerPanelOn, 2f));
        Assert.Single(Global.deskDirector.io_tableObj);
        Assert.Single(Global.deskDirector.io_benchObj);
        // Both items are paid for, 100 for the table and 400 for the bench.
        Assert.Equal(gold - 100 - 400, Global.money.gold);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheItemPanelMovesReplacesSendsForRepairAndSellsAnItem()
    {
        using var scene = OpenStage();
        var bench = PlaceItem(3, scene.grid[1, 1]);
        var quick = Global.quickPanelController;

        ClickItem(bench);
        quick.MoveItem();
        // A move click lands on a different tile, and the old tile's item flag is cleared when it
        // does.
        ClickTile(scene.grid[2, 2]);
        Assert.True(Host.RunUntil(() => !quick.miditemMove, 3f));
        Assert.False(scene.grid[1, 1].itemed);
        Assert.True(scene.grid[2, 2].itemed);
        Assert.Contains(bench, Global.deskDirector.io_bench);

        // Worn down by repairs to 60%: a new one costs the full price and the old one sells by its wear.
        bench.hp = bench.hpMax = 60f;
        // Gold is read after hp and hpMax were lowered to 60, since the sale value below depends
        // on them.
        int gold = Global.money.gold;
        ClickItem(bench);
        quick.ReplaceWithNewItem();
        GameScene.Frames(60);
        // Replacing costs 400 and sells the old bench for (int)(400 × 0.7 × 0.6) = 168, a net cost
        // of 232; hp and its maximum go back to 100.
        Assert.Equal(gold - 400 + (int)(400 * 0.7f * 0.6f), Global.money.gold);
        Assert.Equal(100f, bench.hpMax);
        Assert.Equal(100f, bench.hp);
        Assert.Contains(bench, Global.deskDirector.io_bench);

        ClickItem(bench);
        // Sending the bench for repair adds it to the repair list and takes it out of the usable
        // bench list.
        quick.CallForRepairsItem();
        GameScene.Frames(2);
        Assert.Contains(bench.GetComponent<RepairController>(), Global.repair.repairList);
        Assert.DoesNotContain(bench, Global.deskDirector.io_bench);

        gold = Global.money.gold;
        ClickItem(bench);
        quick.DemolishItem();
        GameScene.Frames(2);
        // With hp at its maximum the bench sells for 400 × 0.7 = 280.
        Assert.Equal(gold + 280, Global.money.gold);
        Assert.True(bench == null);
        Assert.False(scene.grid[2, 2].itemed);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void APotPlantMovedOrSoldLeavesThePotList()
    {
        using var scene = OpenStage();
        var pot = PlaceItem(7, scene.grid[1, 1]);
        Assert.Contains(pot, Global.deskDirector.io_pot);
        ClickItem(pot);
        // While the pot is being moved it is out of both pot lists, and it rejoins the first list
        // only once it is set down.
        Global.quickPanelController.MoveItem();
        Assert.DoesNotContain(pot, Global.deskDirector.io_pot);
        Assert.DoesNotContain(pot, Global.deskDirector.io_potObj);
        ClickTile(scene.grid[2, 2]);
        Assert.True(Host.RunUntil(() => !Global.quickPanelController.miditemMove, 3f));
        Assert.Contains(pot, Global.deskDirector.io_pot);

        ClickItem(pot);
        Global.quickPanelController.DemolishItem();
        GameScene.Frames(2);
        Assert.Empty(Global.deskDirector.io_pot);
        Assert.Empty(Global.deskDirector.io_potObj);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheRelocateToolHandsTheClickedItemToTheItemPlacer()
    {
        using var scene = OpenStage();
        var bench = PlaceItem(3, scene.grid[1, 1]);
        int gold = Global.money.gold;
        // The relocate tool is on, so the next item clicked is picked up into the item placer
        // instead of opening the quick panel.
        Global.relocate.ClickRelocate();
        GameScene.Frames(2);
        ClickItem(bench);
        Assert.True(Host.RunUntil(() => Global.panel.itemPlacerPanelOn, 1f));
        Assert.Same(bench.gameObject, Global.itemPlacer.currentItem);
        Global.itemPlacer.RelocateCurrentItem();
        PlaceOn(scene.grid[2, 2]);
        Assert.True(Host.RunUntil(() => !Global.panel.itemPlacerPanelOn, 2f));
        Assert.False(scene.grid[1, 1].itemed);
        Assert.True(scene.grid[2, 2].itemed);
        // Relocating moves the bench without costing anything.
        Assert.Equal(gold, Global.money.gold);
        Assert.Contains(bench, Global.deskDirector.io_bench);
        Assert.False(Global.relocate.isRelocating);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void APropertyIsBoughtOnlyWithGoldEnoughForIt()
    {
        using var scene = OpenStage();
        var property = Global.currentLevel.properties[0];
        // The price is set one gold above the player's gold, so the first purchase must fail.
        property.price = Global.money.gold + 1;
        LevelScene.Point(property.transform.position);
        LevelScene.ClickMouse(0);
        Assert.True(Host.RunUntil(() => Global.panel.panels[7].interactable, 3f));
        Global.propertyController.BuyProperty();
        // After a failed purchase the panel stays open and nothing of the property's grid panels
        // is shown.
        GameScene.Frames(30);
        Assert.False(property.purchased);
        Assert.True(Global.panel.panels[7].interactable);
        Assert.Equal(property.price - 1, Global.money.gold);
        Assert.All(property.gp, g => Assert.False(g.gameObject.activeSelf));

        Global.money.AddGold(1);
        Global.propertyController.BuyProperty();
        Assert.True(Host.RunUntil(() => property.purchased, 3f));
        // After one gold is added the price exactly matches the gold, so buying leaves 0 and books
        // the whole price to construction.
        Assert.Equal(0, Global.money.gold);
        Assert.Equal(property.price, Global.policy.thisMonth.construction);
        Assert.All(property.gp, g => Assert.True(g.gameObject.activeSelf));
        Assert.True(property.subGates[0].GetComponent<Animator>().GetBool("Open"));
        Assert.False(Global.panel.panels[7].interactable);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void HeatPipesAreLaidAndTakenUpWithTheMouseAndTheirNeighboursTakeTheirShape()
    {
        using var scene = OpenStage();
        var infrastructure = Object.FindObjectOfType<Infrastructure>();
        int gold = Global.money.gold;
        // In build mode each tile clicked lays a pipe, or takes one up if a pipe is already there.
        infrastructure.StartInfrastructure();
        foreach (var tile in new[] { scene.grid[1, 1], scene.grid[1, 2], scene.grid[2, 1] })
        {
            ClickTile(tile);
            GameScene.Frames(1);
        }
        // Three pipes cost 750, which is 250 each.
        Assert.Equal(gold - 750, Global.money.gold);
        // With neighbours at (1, 2) and (2, 1), the pipe at (1, 1) is a corner, type 2.
        Assert.Equal(2, scene.grid[1, 1].heatPipe.pipeType);
        Assert.StartsWith("PipeCorner", scene.grid[1, 1].heatPipe.pipeObj.name);
        Assert.StartsWith("PipeStraight", scene.grid[1, 2].heatPipe.pipeObj.name);

        // Clicking a laid pipe again takes it up, and its neighbour at (1, 1) becomes a straight
        // pipe, type 1.
        ClickTile(scene.grid[1, 2]);
        GameScene.Frames(1);
        Assert.True(scene.grid[1, 2].heatPipe == null);
        Assert.Equal(1, scene.grid[1, 1].heatPipe.pipeType);
        Assert.StartsWith("PipeStraight", scene.grid[1, 1].heatPipe.pipeObj.name);
        Assert.Equal(new[] { scene.grid[1, 1], scene.grid[2, 1] }, infrastructure.heatPipeGrid);

        // A right click leaves build mode and hides the placement quad.
        LevelScene.ClickMouse(1);
        Assert.False(infrastructure.infraBuilding);
        Assert.False(infrastructure.infraQuad.gameObject.activeSelf);
        Assert.Empty(Host.errors);
    }

    // A stage under way: a good name and a goal far off, so that spending and refunds neither end nor clear it.
    static LevelScene OpenStage()
    {
        // Reputation 100 and a far-off money goal keep the stage running however much the facts
        // spend or get back.
        var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.level.isWinMoney = true;
        scene.level.winMoney = 1000000;
        scene.Start();
        return scene;
    }

    // The player buys one item of a kind in the item panel, places it on the tile and the item placer closes.
    internal static Item PlaceItem(int kind, GridPanel tile)
    {
        var itemPanel = Global.panel.panels[1].GetComponent<ItemPanel>();
        itemPanel.AddItem(kind);
        itemPanel.ClickPurchaseItems();
        PlaceOn(tile);
        Assert.True(Host.RunUntil(() => !Global.panel.itemPlacerPanelOn, 2f));
        // The item just placed is the last one in the tile's itemsRelated list.
        return tile.itemsRelated.Last();
    }

    // The item in the placer's hand goes down on the tile.
    static void PlaceOn(GridPanel tile)
    {
        var placing = Global.itemPlacer.currentItem;
        ClickTile(tile);
        // The placement counts as done once the placer's current item is a different object,
        // either the next item or nothing.
        Assert.True(Host.RunUntil(() => !ReferenceEquals(Global.itemPlacer.currentItem, placing), 5f));
    }

    // The mouse comes onto the tile from off the grid and clicks it.
    static void ClickTile(GridPanel tile)
    {
        // The mouse first moves off the grid so that pointing at the tile registers a change of
        // tile, even when it was already over that tile.
        LevelScene.Point(new Vector3(8f, 0f, -12f));
        LevelScene.Point(tile.transform.position);
        Assert.Same(tile, Global.grid.currentGrid);
        LevelScene.ClickMouse(0);
    }

    internal static void ClickItem(Item item)
    {
        // The mouse aims half a unit above the item's position before clicking it, and two frames
        // let the quick panel respond.
        LevelScene.Point(item.transform.position + new Vector3(0f, 0.5f, 0f));
        LevelScene.ClickMouse(0);
        GameScene.Frames(2);
    }
}
