/*
 * Checks that hired staff take up their work in a running stage and that the work has its effect.
 * Each test hires one staff member with StaffTests.HireAndPlace, waits with Host.RunUntil for that
 * member's state text, and then checks the furniture or global state the job changes. The two
 * research tests open a stage through OpenWithRoom and build the zone-6 room to reach its research
 * furniture. The other two place an item on grid cell [5,1] of a stage from StaffTests.OpenStage.
 * Every test ends by asserting that Host.errors is empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StaffWorkTests
{
    /// <summary>
    /// Zone index passed to both OpenWithRoom and RoomTests.BuildRoom; the two calls must use the
    /// same value.
    /// </summary>
    const int Workshop = 6;

    [Fact]
    public void AMaidenWorksTheResearchOvenTowardNewRecipes()
    {
        using var scene = OpenWithRoom(Workshop);
        var room = RoomTests.BuildRoom(scene, Workshop);
        // Unity objects convert to bool, so First picks the first furniture piece that has a
        // ResearchOven; First throws if the room has none.
        var oven = room.roomFurniture.Select(f => f.GetComponent<ResearchOven>()).First(o => o);
        var maiden = StaffTests.HireAndPlace(0);
        Assert.True(Host.RunUntil(() => maiden.aState == "Researching recipes.", 30f));
        Assert.True(oven.operate);
        // A fill above zero shows that the oven's work has started to advance the new-recipe bar.
        Assert.True(Host.RunUntil(() => Global.research.newRecipeBar.fillAmount > 0f, 20f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AMaidenClearsTheDishesOffATableForTheNextDiners()
    {
        using var scene = StaffTests.OpenStage();
        var table = ItemTests.PlaceItem(0, scene.grid[5, 1]);
        var dish = new GameObject("Dish").AddComponent<FoodPlate>();
        // Puts a plate in the table's first slot so the table has dishes for the maiden to clear.
        table.GetComponent<Table>().plate[0] = dish;
        var maiden = StaffTests.HireAndPlace(0);
        Assert.True(Host.RunUntil(() => maiden.aState == "Wiping a table clean.", 30f));
        Assert.True(Host.RunUntil(() => Global.deskDirector.io_tableAvail.Contains(table), 20f));
        // Unity's bool conversion is false for a destroyed object, so this checks that clearing
        // the table destroyed the plate.
        Assert.False(dish);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ABartenderTakesUpHisPostAtTheBar()
    {
        using var scene = StaffTests.OpenStage();
        var bar = ItemTests.PlaceItem(1, scene.grid[5, 1]);
        var bartender = StaffTests.HireAndPlace(1);
        Assert.True(Host.RunUntil(() => bartender.aState == "Bartending...", 30f));
        Assert.Same(bartender, bar.GetComponent<Bar>().posted);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ABartenderPickedUpAtTheResearchBarrelStopsIt()
    {
        using var scene = OpenWithRoom(Workshop);
        var room = RoomTests.BuildRoom(scene, Workshop);
        var barrel = room.roomFurniture.Select(f => f.GetComponent<ResearchBarrel>()).First(b => b);
        var bartender = StaffTests.HireAndPlace(1);
        Assert.True(Host.RunUntil(() => bartender.aState == "Working on improving mead quality.", 30f));
        Assert.True(barrel.operate);
        Assert.True(Host.RunUntil(() => Global.research.meadQuality > 0f, 20f));
        // Aims 0.9 units above the bartender's position so the pointer lands on his body rather
        // than his feet.
        LevelScene.Point(bartender.transform.position + new Vector3(0f, 0.9f, 0f));
        // Clicks mouse button 1, which picks the bartender up; the barrel must then stop and hold
        // no one posted.
        LevelScene.ClickMouse(1);
        Assert.False(barrel.operate);
        Assert.Null(barrel.posted);
        Assert.Empty(Host.errors);
    }

    // A stage under way, as StaffTests opens it, with gold for a room and the room's zone open to build.
    static LevelScene OpenWithRoom(int zone)
    {
        var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.level.levelStartingGold = 5000;
        scene.level.isWinMoney = true;
        scene.level.winMoney = 1000000;
        scene.level.availableZones[zone] = true;
        // Sets a 3–5 rarity range for all four staff kinds in the hiring draft.
        scene.level.maidenRarityMin = scene.level.bartenderRarityMin = scene.level.handymanRarityMin = scene.level.clerkRarityMin = 3;
        scene.level.maidenRarityMax = scene.level.bartenderRarityMax = scene.level.handymanRarityMax = scene.level.clerkRarityMax = 5;
        scene.FindIn<Date>().monthDuration = 110f;
        scene.Start();
        return scene;
    }
}
