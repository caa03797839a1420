/*
 * Tests of room building. They drive the build flow through simulated mouse input: a zone button,
 * a drag over grid panels, a door on a wall, furniture and a confirm. They then check money, grid
 * flags, desk director lists and quick panels. The helpers rely on a fixed order: StartZone, then
 * the drag and door in StartRoom, then Place until the minimum furniture is in, then Confirm.
 * BuildRoom is shared with other test classes for any zone index.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoomTests
{
    /// <summary>
    /// Indices into availableZones and zone.zoneConfigs.
    /// </summary>
    const int GuestRoom = 0, Gym = 5, ItemShop = 8, GamblingDen = 9;
    /// <summary>
    /// Walls cost 50 for each of the nine panels of the 3×3 room. A bed costs 100, so a guest room
    /// costs 550.
    /// </summary>
    const int WallPrice = 9 * 50, BedPrice = 100;

    [Fact]
    public void ABuiltRoomIsChargedRoomedAndListed()
    {
        using var scene = Open();
        int gold = Global.money.gold;
        int value = Global.tavern.tavernValue;
        var room = BuildRoom(scene, GuestRoom);
        Assert.Equal(Global.zone.roomRoot, room.transform.parent);
        Assert.Equal(9, room.roomGrid.Count);
        Assert.All(room.roomGrid, g => Assert.True(g.roomed && g.room == room));
        Assert.Equal(gold - WallPrice - BedPrice, Global.money.gold);
        Assert.Equal(WallPrice + BedPrice, Global.policy.thisMonth.construction);
        // A guest room needs a single bed, so only one panel is furnished.
        Assert.Single(room.roomGrid, g => g.furnitured);
        Assert.Equal(room.roomFurniture[0].GetComponent<RoomInt>(), Assert.Single(Global.deskDirector.gr_Bed));
        Assert.Equal(room.roomBox, Assert.Single(Global.deskDirector.roombox));
        Assert.True(Global.tavern.tavernValue > value);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void CancellingARoomUnderConstructionRefundsItAndFreesTheGrid()
    {
        using var scene = Open();
        int gold = Global.money.gold;
        var room = StartRoom(scene, GuestRoom);
        Place(scene, room, scene.grid[2, 2]);
        Global.blueprint.CancelZone();
        GameScene.Frames(5);
        Assert.Equal(gold, Global.money.gold);
        // A destroyed Unity object only equals null through UnityEngine.Object's overloaded ==, so
        // Assert.Null would not see it.
        Assert.True(room == null);
        Assert.All(scene.grid.Cast<GridPanel>(), g => Assert.False(g.roomed || g.furnitured || g.doored || g.occupied));
        Assert.Empty(Host.errors);
    }

    // Refurnish, move and remove furniture in edit mode, and put the door on another wall, before the room is done.
    [Fact]
    public void FurnitureAndDoorCanBeRedoneWhileBuilding()
    {
        using var scene = Open();
        var room = StartRoom(scene, GuestRoom);
        Place(scene, room, scene.grid[2, 2]);
        int gold = Global.money.gold;
        Global.blueprint.Refurnish();
        GameScene.Frames(2);
        // Refurnish refunds the 100 bed and clears the furniture from the grid.
        Assert.Equal(gold + BedPrice, Global.money.gold);
        Assert.Empty(room.roomFurniture);
        Assert.False(scene.grid[2, 2].furnitured);

        Place(scene, room, scene.grid[2, 2]);
        Global.blueprint.EditFurniture();
        // Clicking half a unit above the bed picks it up. Hovering over (3, 3) and clicking again
        // sets it down there.
        Point(scene, room.roomFurniture[0].transform.position + Vector3.up * 0.5f);
        Click();
        Hover(scene, scene.grid[3, 3]);
        GameScene.Frames(20);
        Click();
        Assert.True(Host.RunUntil(() => Global.blueprint.spawnedForMove == null, 2f));
        Assert.True(scene.grid[3, 3].furnitured && !scene.grid[2, 2].furnitured);
        Point(scene, room.roomFurniture[0].transform.position + Vector3.up * 0.5f);
        // A right click on the bed removes it and leaves edit mode.
        Click(1);
        Assert.True(Host.RunUntil(() => !Global.blueprint.editFurniture, 2f));
        Assert.Empty(room.roomFurniture);
        Assert.False(scene.grid[3, 3].furnitured);

        Global.blueprint.ReDoor();
        Assert.True(Host.RunUntil(() => room.GetComponentsInChildren<DetectionCube>().Any(d => d.isDoorSetting), 2f));
        // Moving the door to the wall at (4, 0, 7) frees panel (1, 2) and marks (2, 3) as doored.
        PlaceDoor(scene, room, new Vector3(4f, 0f, 7f));
        Assert.False(scene.grid[1, 2].doored);
        Assert.True(scene.grid[2, 3].doored);
        Assert.Equal(new Vector3(4f, 0f, 7f), room.door.transform.position);
        // The room needs its minimum furniture again before Confirm can finish it.
        Place(scene, room, scene.grid[2, 2]);
        Confirm();
        Assert.Same(room.roomFurniture[0].GetComponent<RoomInt>(), Assert.Single(Global.deskDirector.gr_Bed));
        Assert.Empty(Host.errors);
    }

    // Relocating a finished room from its quick panel takes its furniture out of service, lets the player add more, and
    // puts it all back in service when done.
    [Fact]
    public void ARelocatedRoomTakesAdditionalFurniture()
    {
        using var scene = Open();
        var room = BuildRoom(scene, GuestRoom);
        OpenRoomPanel(scene, room);
        Global.quickPanelController.RelocateRoom();
        Assert.True(Host.RunUntil(() => Global.blueprint.placeFurnitureCoRunning && room.relocating, 5f));
        // While relocating, the room's bed is out of the desk director's list.
        Assert.Empty(Global.deskDirector.gr_Bed);
        int gold = Global.money.gold;
        Global.blueprint.AdditionalFurniture();
        Global.blueprint.SelectFurnitureFromUIButton(0);
        Place(scene, room, scene.grid[3, 3]);
        Confirm();
        Assert.False(room.relocating);
        // Only the added bed is charged, and after Confirm both beds are back in service.
        Assert.Equal(gold - BedPrice, Global.money.gold);
        Assert.Equal(2, Global.deskDirector.gr_Bed.Count);
        Assert.Equal(Global.zone.roomRoot, room.transform.parent);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ADemolishedRoomReturnsPartOfItsCostAndLeavesDeskDirector()
    {
        using var scene = Open();
        var room = BuildRoom(scene, GuestRoom);
        int gold = Global.money.gold;
        OpenRoomPanel(scene, room);
        Global.quickPanelController.DemolishRoom();
        Assert.True(Host.RunUntil(() => room == null && !Global.quickPanelController.waitingForV, 5f));
        // The refund truncates each share: (int)70 for the bed plus (int)270 for the walls gives
        // 340.
        Assert.Equal(gold + (int)(BedPrice * 0.7f) + (int)(WallPrice * 0.6f), Global.money.gold);
        Assert.Empty(Global.deskDirector.roombox);
        Assert.Empty(Global.deskDirector.gr_Bed);
        Assert.All(scene.grid.Cast<GridPanel>(), g => Assert.False(g.roomed || g.furnitured || g.doored));
        Assert.Empty(Host.errors);
    }

    // The room panel of an item shop: its entry-fee box takes the shop's own limits and sets the shop's fee.
    [Fact]
    public void TheRoomPanelsFeeBoxSetsTheRoomsFee()
    {
        using var scene = Open(ItemShop);
        var policy = Global.policy;
        (policy._itemShop.stepValue, policy._itemShop.maxVal, policy._itemShop.descText.text) = (5, 200, "Shop entry fee");
        (policy._gym.stepValue, policy._gym.maxVal, policy._gym.descText.text) = (1, 100, "Gym fee");
        // The item shop's box on the policy panel was given a step of 5, a maximum of 200 and its
        // own label. The room panel's fee box picks these up.
        var room = BuildRoom(scene, ItemShop);
        int fee = Global.policy.itemShopFee;
        OpenRoomPanel(scene, room);
        Assert.Equal("Item Shop", Global.quickPanelController.rName.text);
        var feeBox = Global.quickPanelController.clickBoxController[0];
        Assert.Equal("Shop entry fee", feeBox.descText.text);
        feeBox.Inc();
        Assert.Equal(fee + 5, Global.policy.itemShopFee);
        Assert.Equal((fee + 5) + "G", feeBox.showText.text);
        Assert.Empty(Host.errors);
    }

    // The den's odds box on the policy panel and its twin on the den's room panel set the odds the den plays: 80, 90 or 70 numbers for odds of 3, 2 or 4.
    [Fact]
    public void TheOddsBoxesSetTheNumbersTheDenPlays()
    {
        using var scene = Open(GamblingDen);
        var room = BuildRoom(scene, GamblingDen);
        // Seeding the RNG makes the den's draws repeatable. The first CheckIfWon takes the first
        // draw at the old odds.
        Random.InitState(1);
        Global.gamblingController.CheckIfWon();
        Global.policy.SelectPanel(0);
        // Three steps up give odds of 3 and 80 numbers, and one step down gives 2 and 90. In
        // general the range is 110 minus ten times the odds.
        for (int i = 0; i < 3; i++) Global.policy._gamblingDenWin.Inc();
        Assert.Equal((3, 80), (Global.policy.gamblingDenWinProbability, Global.gamblingController.probMax));
        Global.policy._gamblingDenWin.Dec();
        Assert.Equal((2, 90), (Global.policy.gamblingDenWinProbability, Global.gamblingController.probMax));
        OpenRoomPanel(scene, room);
        var odds = Global.quickPanelController.clickBoxController[2];
        // The room panel's third box changes the same policy value: two steps from 2 give odds of
        // 4 and 70 numbers.
        odds.Inc();
        odds.Inc();
        Assert.Equal((4, 70), (Global.policy.gamblingDenWinProbability, Global.gamblingController.probMax));
        // The number drawn at the start (59 of 100) is drawn again once the odds shrink the range below it.
        for (int i = 0; i < 3; i++) odds.Inc();
        // Forty draws give the repeated number many chances to come up as a win.
        Assert.Contains(true, Enumerable.Range(0, 40).Select(_ => Global.gamblingController.CheckIfWon()).ToArray());
        Assert.Empty(Host.errors);
    }

    // A zone dragged from (5, 2) to two tiles past the last column, level with row 4 (on its near half), stops at the lot's edge.
    [Fact]
    public void AZoneDraggedPastTheLotsEdgeStopsThere()
    {
        using var scene = Open(Gym);
        StartZone(Gym);
        var room = Global.zone.currentRoom.GetComponent<Room>();
        Hover(scene, scene.grid[5, 2]);
        Input.SetMouseButton(0, true);
        GameScene.Frames(2);
        Point(scene, new Vector3(18f, 0f, 7.5f));
        // With the pointer off the lot, no grid panel is current. The drag still clamps to the
        // edge, giving columns 5 to 7 and rows 2 to 4.
        Assert.Null(Global.grid.currentGrid);
        Host.Run(0.5f);
        Input.SetMouseButton(0, false);
        GameScene.Frames(2);
        var edge = from x in Enumerable.Range(5, 3) from z in Enumerable.Range(2, 3) select scene.grid[x, z];
        Assert.True(edge.ToHashSet().SetEquals(room.roomGrid));
        Assert.Empty(Host.errors);
    }

    // Each build step shows its hint, also after an earlier build put its hint away.
    [Fact]
    public void BuildHintsShowAgainAfterBeingHidden()
    {
        using var scene = Open();
        StartZone(GuestRoom);
        // Sixty frames give the hint time to fade in. Cancelling hides it at once, and the next
        // build must bring it back.
        GameScene.Frames(60);
        Assert.True(Global.tooltip.cgSH.alpha > 0f);
        Global.blueprint.CancelZone();
        Assert.Equal(0f, Global.tooltip.cgSH.alpha);
        StartZone(GuestRoom);
        GameScene.Frames(60);
        Assert.Equal("Set zone size by dragging over an area", Global.tooltip.shText.text);
        Assert.True(Global.tooltip.cgSH.alpha > 0f);
        Assert.Empty(Host.errors);
    }

    static LevelScene Open(int zone = GuestRoom)
    {
        var scene = new LevelScene();
        scene.level.levelStartingGold = 5000;
        scene.level.levelStartingReputation = 100;
        scene.level.availableZones[zone] = true;
        scene.Start();
        return scene;
    }

    // The player builds a room from its zone button over grid panels (1, 1) to (3, 3), the door on the wall left of
    // (1, 2) and its furniture from (2, 2) on, then confirms it.
    internal static Room BuildRoom(LevelScene scene, int zone)
    {
        var room = StartRoom(scene, zone);
        // Free panels are tried with (2, 2) first, skipping doored ones. Pieces go down until the
        // blueprint reports the minimum furniture, so a room needing more pieces uses more panels.
        var free = room.roomGrid.Where(g => !g.doored).OrderBy(g => g == scene.grid[2, 2] ? 0 : 1).GetEnumerator();
        while (!Global.blueprint.minimumFurniturePlaced && free.MoveNext()) Place(scene, room, free.Current);
        Confirm();
        return room;
    }

    static void StartZone(int zone)
    {
        Global.panel.ShowPanel(0);
        // The zone buttons are clicked only once the build panel is interactable.
        Assert.True(Host.RunUntil(() => Global.panel.panels[0].interactable, 2f));
        GameScene.Click(Global.zone.zoneConfigs[zone].GetComponent<Button>());
        Assert.True(Host.RunUntil(() => Global.zone.currentRoom != null, 2f));
        GameScene.Frames(3);
    }

    // The zone dragged, the walls up and the door placed: the furniture comes next.
    static Room StartRoom(LevelScene scene, int zone)
    {
        StartZone(zone);
        var room = Global.zone.currentRoom.GetComponent<Room>();
        Hover(scene, scene.grid[1, 1]);
        Input.SetMouseButton(0, true);
        GameScene.Frames(2);
        Hover(scene, scene.grid[3, 3]);
        // Dragging from (1, 1) to (3, 3) covers nine panels. Zone.Next then raises the walls and
        // offers the door spots.
        Assert.True(Host.RunUntil(() => room.roomGrid.Count == 9, 2f));
        Input.SetMouseButton(0, false);
        GameScene.Frames(2);
        Global.zone.Next();
        Assert.True(Host.RunUntil(() => room.GetComponentsInChildren<DetectionCube>().Any(d => d.isDoorSetting), 2f));
        // The wall at (1, 0, 4) is the one left of panel (1, 2), which becomes the door panel.
        PlaceDoor(scene, room, new Vector3(1f, 0f, 4f));
        return room;
    }

    static void PlaceDoor(LevelScene scene, Room room, Vector3 wallPosition)
    {
        // Unity's Vector3 == compares with a small tolerance, so it can match the wall by its
        // position.
        var wall = room.GetComponentsInChildren<DetectionCube>().Single(d => d.transform.position == wallPosition);
        Point(scene, wall.transform.position + Vector3.up * 1.9f);
        Assert.True(Host.RunUntil(() => Global.zone.previewDoor != null, 2f));
        Click();
        // The door is set once doorSet is true and the furniture-placement coroutine has started,
        // which is where Place takes over.
        Assert.True(Host.RunUntil(() => Global.zone.doorSet && Global.blueprint.placeFurnitureCoRunning, 2f));
    }

    // The furniture to place follows the mouse to the panel; a click sets it down.
    static void Place(LevelScene scene, Room room, GridPanel panel)
    {
        Hover(scene, panel);
        GameScene.Frames(20);
        // The furniture count before the click lets the wait spot the new piece. The spawned
        // preview must also be gone.
        int placed = room.roomFurniture.Count;
        Click();
        Assert.True(Host.RunUntil(() => room.roomFurniture.Count > placed && Global.blueprint.spawnedForPlacement == null, 2f));
        GameScene.Frames(2);
    }

    static void Confirm()
    {
        Global.zone.Next();
        // The room is finished once the zone no longer holds a current room.
        Assert.True(Host.RunUntil(() => Global.zone.currentRoom == null, 5f));
    }

    static void OpenRoomPanel(LevelScene scene, Room room)
    {
        Point(scene, room.centralPos);
        Click();
        // The panel counts as open once its CanvasGroup is fully visible, and it must show this
        // room's box.
        Assert.True(Host.RunUntil(() => Global.quickPanelController.itemCG.alpha == 1f, 2f));
        Assert.Same(room.roomBox, Global.quickPanelController.currentRoombox);
    }

    static void Point(LevelScene scene, Vector3 world)
    {
        // The world point is turned into a screen position for the mouse. The two frames let the
        // game pick it up.
        Input.mousePosition = scene.cam.WorldToScreenPoint(world);
        GameScene.Frames(2);
    }

    static void Hover(LevelScene scene, GridPanel panel)
    {
        Point(scene, panel.transform.position);
        // Pointing is only assumed to land once the grid reports this panel as current.
        Assert.True(Host.RunUntil(() => Global.grid.currentGrid == panel, 1f));
    }

    static void Click(int button = 0)
    {
        // Press and release each get two frames, so the game sees the button down and then up.
        Input.SetMouseButton(button, true);
        GameScene.Frames(2);
        Input.SetMouseButton(button, false);
        GameScene.Frames(2);
    }
}
