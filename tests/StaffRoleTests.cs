/*
 * Checks how handymen and clerks take and release shared work. Dirt and dry plants go back to
 * their queues when a handyman is picked up mid-task, and the next trip finishes them. A player's
 * repair call brings a broken bench back to full hp, and three clerks each take a different post.
 * PickUp right-clicks a staff member's body and confirms the mouse holds it. A left click after a
 * second drops it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StaffRoleTests
{
    [Fact]
    public void AHandymanPickedUpMidCleaningLeavesTheDirtForTheNextWhoCleansIt()
    {
        using var scene = StaffTests.OpenStage();
        var handyman = StaffTests.HireAndPlace(2);
        Assert.True(Host.RunUntil(() => handyman.aState == "Cleaning dirt", 60f));
        var dirt = handyman.GetComponent<AI_handyman>().currentTargetDirt;
        // While the dirt is assigned it is out of Global.dirt.dirts.
        Assert.DoesNotContain(dirt.gameObject, Global.dirt.dirts);
        PickUp(handyman);
        // Picking up clears the assignment and puts the dirt back in the list.
        Assert.Null(dirt.assigned);
        Assert.Contains(dirt.gameObject, Global.dirt.dirts);
        Host.Run(1f);
        LevelScene.ClickMouse(0);
        Assert.True(Host.RunUntil(() => !dirt.gameObject.activeSelf, 60f));
        // Cleaned dirt is deactivated and returned to dirtPool, and the list ends up empty.
        Assert.Contains(dirt.gameObject, Global.dirt.dirtPool);
        Assert.Empty(Global.dirt.dirts);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AHandymanRepairsAnItemThePlayerCallsRepairsFor()
    {
        using var scene = StaffTests.OpenStage();
        StaffTests.HireAndPlace(2);
        var bench = ItemTests.PlaceItem(3, scene.grid[3, 3]);
        // Damages the bench, selects it by clicking its top, and calls for repairs from the quick
        // panel.
        bench.hp = 30f;
        LevelScene.Point(bench.transform.position + new Vector3(0f, 0.5f, 0f));
        LevelScene.ClickMouse(0);
        Global.quickPanelController.CallForRepairsItem();
        GameScene.Frames(2);
        // Right after the call the bench is Broken. The repair returns it to Active at hpMax.
        Assert.Equal(Item.State.Broken, bench.itemState);
        Assert.True(Host.RunUntil(() => bench.itemState == Item.State.Active, 30f));
        Assert.Equal(bench.hpMax, bench.hp);
        // The repair is counted once, the bench is back in io_bench, and the repair list is empty.
        Assert.Equal(1, bench.GetComponent<RepairController>().numRepairs);
        Assert.Contains(bench, Global.deskDirector.io_bench);
        Assert.Empty(Global.repair.repairList);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AHandymanPickedUpMidWateringLeavesTheDryPotForTheNextWhoWatersIt()
    {
        using var scene = StaffTests.OpenStage();
        var pot = ItemTests.PlaceItem(7, scene.grid[3, 3]).GetComponent<PotPlant>();
        // Dries in steps too small to pass over Dry.
        Global.currentLevel.drySpeed = 3f;
        Assert.True(Host.RunUntil(() => pot.state == PotPlant.PlantState.Dry, 60f));
        // Drying stops at 0, so the plant stays Dry until it is watered.
        Global.currentLevel.drySpeed = 0f;
        var handyman = StaffTests.HireAndPlace(2);
        Assert.True(Host.RunUntil(() => handyman.aState == "Watering plant", 30f));
        // The pot leaves the queue while a handyman is watering it. Picking the handyman up clears
        // posted and requeues the pot.
        Assert.DoesNotContain(pot, Global.objectNavigation.potPlantQueue);
        PickUp(handyman);
        Assert.Null(pot.posted);
        Assert.Contains(pot, Global.objectNavigation.potPlantQueue);
        Host.Run(1f);
        LevelScene.ClickMouse(0);
        Assert.True(Host.RunUntil(() => pot.state == PotPlant.PlantState.Fresh, 40f));
        Assert.Empty(Global.objectNavigation.potPlantQueue);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ReceptionistsArePostedAtTheReceptionDeskTheInfoDeskAndTheShopCounter()
    {
        using var scene = new LevelScene();
        (scene.level.levelStartingGold, scene.level.levelStartingReputation, scene.level.availableZones[8]) = (5000, 100, true);
        // Enough draws that all four clerk profiles are drafted and three can be hired.
        (scene.level.clerkRarityMin, scene.level.clerkRarityMax) = (60, 61);
        scene.Start();
        var reception = ItemTests.PlaceItem(2, scene.grid[5, 1]).GetComponent<ReceptionDesk>();
        var info = ItemTests.PlaceItem(14, scene.grid[5, 3]).GetComponent<InfoDesk>();
        var counter = RoomTests.BuildRoom(scene, 8).roomFurniture.Single(f => f.CompareTag("ShopCounter")).GetComponent<ShopCounter>();
        // Clerks are hired one at a time, and each must reach the post in the order reception
        // desk, information desk, counter before the next is hired.
        var staff = new[] { "Stationed at reception desk", "Stationed at information desk", "Stationed at counter" }.Select(state =>
        {
            var clerk = StaffTests.HireAndPlace(3);
            Assert.True(Host.RunUntil(() => clerk.aState == state, 30f));
            return clerk;
        }).ToArray();
        Assert.True(reception.glowObj.activeSelf);
        Assert.Contains(reception.GetComponent<Item>(), Global.deskDirector.io_receptionDeskAvail);
        Assert.True(info.glowObj.activeSelf);
        Assert.Contains(info.GetComponent<Item>(), Global.deskDirector.io_infoDeskAvail);
        // Only the third clerk is inside the counter, and the counter's door animation is closed.
        Assert.Equal(new[] { staff[2] }, counter.aiInsideCounter);
        Assert.False(counter.anim.GetBool("DoorOpen"));
        // The first clerk is still at reception after the other two are posted.
        Assert.Equal("Stationed at reception desk", staff[0].aState);
        Assert.Empty(Host.errors);
    }

    // The player right-clicks a staff member and holds it on the mouse.
    static void PickUp(AIController staff)
    {
        LevelScene.Point(staff.transform.position + new Vector3(0f, 0.9f, 0f));
        LevelScene.ClickMouse(1);
        Assert.NotNull(Global.staff.currentAI);
    }
}
