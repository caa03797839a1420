using System.Linq;
using UnityEngine;
using Xunit;

public class StayTests
{
    /// <summary>
    /// Zone indices for the rooms these tests build.
    /// </summary>
    const int GuestRoom = 0, ItemShop = 8, GamblingDen = 9, SharedRoom = 11;

    // A clerk posted at the counter: the guest pays the shop's fee, takes a rune scroll to the counter and pays for it.
    [Fact]
    public void AShopperPaysTheFeeAndBuysAtTheCounterWhereTheClerkServes()
    {
        using var scene = Open(ItemShop);
        scene.level.attLocalGuests[6] = true;
        RoomTests.BuildRoom(scene, ItemShop);
        var clerk = StaffTests.HireAndPlace(3);
        Assert.True(Host.RunUntil(() => clerk.aState == "Stationed at counter", 30f));
        var guest = Arrive(scene);
        // The shop takes its fee plus the rune scroll's price, and that sum goes to shop income,
        // the gold and the guest's total.
        int gold = Global.money.gold, price = Global.policy.itemShopFee + Global.policy.itemShopRuneScrolls;
        Assert.True(Host.RunUntil(() => !guest.wantsBuy, 200f));
        Assert.Equal(price, Global.policy.thisMonth.itemShop);
        Assert.Equal(gold + price, Global.money.gold);
        Assert.Equal(price, guest.totalGoldSpent);
        Assert.Empty(Host.errors);
    }

    // The clerk at the reception desk books the guest a room; the guest sleeps there and pays the room's fee.
    [Fact]
    public void TheReceptionistBooksARoomWhereTheGuestSleepsAndPays()
    {
        using var scene = Open(GuestRoom);
        scene.level.attLocalGuests[0] = true;
        // The stay should lift mood by 15.
        Global.levelHappiness.data.guestRoomHappiness = 15f;
        RoomTests.BuildRoom(scene, GuestRoom);
        var desk = ItemTests.PlaceItem(2, scene.grid[5, 1]).GetComponent<ReceptionDesk>();
        var clerk = StaffTests.HireAndPlace(3);
        Assert.True(Host.RunUntil(() => clerk.aState == "Stationed at reception desk", 30f));
        var guest = Arrive(scene);
        Assert.True(Host.RunUntil(() => guest.bookedRoom, 60f));
        Assert.False(guest.wantsRoom);
        Assert.Contains(desk.GetComponent<Item>(), Global.deskDirector.io_receptionDeskAvail);
        // Read after booking, since the fee is paid only when the stay ends.
        int gold = Global.money.gold, fee = Global.policy.guestRoomFee;
        Assert.True(Host.RunUntil(() => guest.aState == "Sleeping", 60f));
        float happiness = guest.happiness;
        Assert.True(Wait(() => !guest.bookedRoom, 120f));
        Assert.Equal(happiness + 15f, guest.happiness, 1);
        // Income lands some time after the room is given up.
        Assert.True(Host.RunUntil(() => Global.policy.thisMonth.accomodation == fee, 30f));
        Assert.Equal(gold + fee, Global.money.gold);
        Assert.Empty(Host.errors);
    }

    // A room far dearer than a bunk: the guest books the shared room, hangs its key, sleeps in a bunk and pays the bunk's fee as it takes its key.
    [Fact]
    public void AGuestBookedIntoTheSharedRoomSleepsInABunkAndPays()
    {
        using var scene = Open(SharedRoom);
        scene.level.attLocalGuests[0] = true;
        Global.levelHappiness.data.sharedGuestRoomHappiness = 8f;
        (Global.policy.guestRoomFee, Global.policy.sharedRoomFee) = (100000, 40);
        // A guest room priced out of reach steers the guest to the shared room at 40 a bunk.
        var room = RoomTests.BuildRoom(scene, SharedRoom);
        var keys = room.roomFurniture.Single(f => f.CompareTag("KeyHolder")).GetComponent<KeyHolder>();
        ItemTests.PlaceItem(2, scene.grid[5, 1]);
        StaffTests.HireAndPlace(3);
        var guest = Arrive(scene);
        Assert.True(Host.RunUntil(() => guest.wantsSharedRoom, 60f));
        Assert.False(guest.bookedRoom);
        Assert.True(Host.RunUntil(() => guest.aState == "Sleeping", 60f));
        // The guest's key hangs on the holder while it sleeps and is taken on leaving.
        Assert.Equal(1, keys.currentKeys);
        int gold = Global.money.gold, fee = Global.policy.sharedRoomFee;
        Assert.Equal(40, fee);
        float happiness = guest.happiness;
        Assert.True(Wait(() => !guest.wantsSharedRoom, 150f));
        Assert.Equal(happiness + 8f, guest.happiness, 1);
        Assert.Equal(fee, Global.policy.thisMonth.accomodation);
        Assert.Equal(gold + fee, Global.money.gold);
        Assert.Equal(0, keys.currentKeys);
        Assert.Empty(Host.errors);
    }

    // The bartender deals at the gambling table; the guest pays the den's fee, plays the slot machine, then the table until its mood runs out.
    [Fact]
    public void AGamblerPlaysTheSlotMachineThenTheTableTheBartenderDeals()
    {
        using var scene = Open(GamblingDen);
        scene.level.attLocalGuests[8] = true;
        (Global.policy.gamblingDenFee, Global.policy.gamblingDenJackPot, Global.policy.gamblingDenDealerShare) = (20, 5, 2);
        (Global.levelHappiness.data.gamblingDenSlotHappinessLoss, Global.levelHappiness.data.gamblingDenTableHappinessLoss) = (0.2f, 10f);
        // Fee 20, jackpot 5 and dealer share 2 are set above; the table costs 10 mood against 0.2
        // on the slots.
        Global.policy.bartenderSlider.value = 20f;
        RoomTests.BuildRoom(scene, GamblingDen);
        var guest = Arrive(scene);
        Assert.True(Host.RunUntil(() => guest.aState == "Gambling...", 60f));
        // The den's fee is booked as soon as gambling starts, before any dealer is hired.
        Assert.Equal(20, Global.policy.thisMonth.gamblingDen);
        var dealer = StaffTests.HireAndPlace(1);
        // The baseline is gold less the den income so far, so the final check counts den income as
        // the only change.
        float gold = Global.money.gold - Global.policy.thisMonth.gamblingDen;
        Assert.True(Host.RunUntil(() => dealer.aState == "Stationed at gambling table.", 30f));
        // Buying in marks the move to the table the dealer now runs; the long wait runs at the
        // slow frame rate.
        Assert.True(Wait(() => guest.aState == "Buying in", 1200f));
        float happiness = guest.happiness;
        Assert.True(Wait(() => !guest.wantsGamble, 300f));
        Assert.True(guest.happiness < happiness);
        // More than the fee plus 30 jackpots: 20 + 5 × 30 = 170.
        Assert.True(guest.totalGoldSpent > 20 + 5 * 30);
        Assert.Equal(gold + Global.policy.thisMonth.gamblingDen, Global.money.gold);
        Assert.Empty(Host.errors);
    }

    // Bards and locals keep coming until a bard plays the piano: the guests about it are blessed with mood while it plays and log it;
    // the bard is cheered after.
    [Fact]
    public void ABardPlaysThePianoAndBlessesTheGuestsAbout()
    {
        using var scene = Open(GuestRoom);
        (scene.level.probBard, scene.level.probLocalGuest, scene.level.bardMaestroProbability) = (1, 1, 0f);
        (scene.level.guestCritical, scene.level.minSpawn, scene.level.maxSpawn) = (100, 2f, 2f);
        scene.level.attLocalGuests[0] = true;
        var piano = ItemTests.PlaceItem(8, scene.grid[5, 3]).GetComponent<Piano>();
        TavernRoundTests.HoldSignboardUntilOpen(scene);
        Assert.True(Host.RunUntil(() => piano.activePosted, 120f));
        (Global.currentLevel.minSpawn, Global.currentLevel.maxSpawn) = (10000f, 10000f);
        // Spawning was halted just above, so the guests about the piano stay as they are while it
        // plays.
        var bard = piano.posted;
        Assert.Equal(AI_guest.AIClass.bard, bard.GetComponent<AI_guest>().aiClass);
        float happiness = bard.happiness;
        Assert.True(Host.RunUntil(() => Global.guest.guestList.Any(g => g != bard && g.totalMusicHappiness > 0f), 5f));
        var listener = Global.guest.guestList.First(g => g != bard && g.totalMusicHappiness > 0f);
        Assert.True(Wait(() => piano.posted == null && listener.history.Last().type == History.Type.Misc, 60f));
        // The bard is cheered by at least 10.
        Assert.True(bard.happiness >= happiness + 10f);
        // The entry shows the total rounded with a plus, e.g. 7.6 reads "+8".
        Assert.Equal("+" + listener.totalMusicHappiness.ToString("F0"), listener.history.Last().info[0]);
        Assert.Empty(Host.errors);
    }

    // Guests keep coming until one sits at the chess table and waits for an opponent; the next who wants a game joins, and both are
    // cheered by it.
    [Fact]
    public void AChessPlayerWaitsForAnOpponentAndBothEnjoyTheGame()
    {
        using var scene = Open(GuestRoom);
        (scene.level.guestCritical, scene.level.minSpawn, scene.level.maxSpawn) = (100, 2f, 2f);
        var chess = ItemTests.PlaceItem(13, scene.grid[5, 3]).GetComponent<ChessTable>();
        TavernRoundTests.HoldSignboardUntilOpen(scene);
        Assert.True(Host.RunUntil(() => Global.guest.guestList.Any(g => g.aState == "Waiting for opponent"), 120f));
        var first = Global.guest.guestList.Single(g => g.aState == "Waiting for opponent");
        Assert.True(Host.RunUntil(() => first.aState == "Playing a game of chess", 120f));
        (Global.currentLevel.minSpawn, Global.currentLevel.maxSpawn) = (10000f, 10000f);
        // Spawning was halted just above, so only these two are at the table.
        var players = chess.posted.ToArray();
        Assert.Contains(first, players);
        var happiness = players.Select(p => p.happiness).ToArray();
        Assert.True(Wait(() => chess.posted.All(p => p == null), 60f));
        // Each player ends 12 higher, to whole units.
        Assert.All(players.Zip(happiness), p => Assert.Equal(p.Second + 12f, p.First.happiness, 0));
        Assert.Empty(Host.errors);
    }

    // A guest who comes with a bag leaves it on a shelf of the stage's storage room while it stays, and picks it up on its way out.
    [Fact]
    public void AGuestLeavesItsBagOnAStorageShelfAndPicksItUpOnLeaving()
    {
        float[] At(float x, float y, float z) => new[] { x, y, z };
        using var scene = Open(GuestRoom, s =>
        {
            (s.level.bagLocalGuest.bagToSpawn, s.level.bagLocalGuest.spawnProbability) = (BaggageController.bType.BackPack, 1f);
            // A prebuilt storage room whose one piece of furniture gives the stage's only shelf.
            s.FindIn<LevelPrebuiltController>().data.rData.Add(new RoomData
            {
                roomType = (int)Room.RoomType.Storage, centralPos = At(4f, 0.1f, 4f), boxPos = At(4f, 0.1f, 4f), gridCubeScale = At(4f, 1f, 4f), buildCubeScale = At(4f, 1f, 4f),
                boxScale = At(6f, 2f, 6f), doorPos = At(1f, 0f, 4f), roomSize = 9, roomVert = 3, roomHori = 3,
                furnitures = new[] { new FurnitureData { furnitureRef = 0, furniturePos = At(4f, 0f, 4f), furnitureRot = new[] { 0f, 0f, 0f, 1f } } }
            });
        });
        var shelf = Assert.Single(Global.deskDirector.sr_Shelf);
        var guest = Arrive(scene);
        var carrier = guest.GetComponent<AI_guest>();
        var bag = carrier.aiBaggage;
        Assert.Equal(BaggageClass.StoredState.OnGuest, bag.state);
        Assert.True(Host.RunUntil(() => bag.state == BaggageClass.StoredState.Stored, 60f));
        Assert.Same(shelf, bag.shelf);
        Assert.Contains(bag, Global.baggageController.storedBaggage);
        // While stored, the bag shows on the shelf and not on the guest; on pick-up it swaps back.
        Assert.True(Host.RunUntil(() => !carrier.bagObj && shelf.obj.gameObject.activeSelf, 5f));
        Assert.True(Host.RunUntil(() => bag.state == BaggageClass.StoredState.PickedUp, 60f));
        Assert.True(Host.RunUntil(() => carrier.bagObj && !shelf.obj.gameObject.activeSelf, 5f));
        Assert.True(Host.RunUntil(() => guest == null, 60f));
        Assert.Empty(Global.baggageController.storedBaggage);
        // The freed shelf is listed again.
        Assert.Equal(new[] { shelf }, Global.deskDirector.sr_Shelf);
        Assert.Empty(Host.errors);
    }

    // A stage under way with gold for a room, its zone open and a goal far off; clerks and bartenders in each draft.
    static LevelScene Open(int zone, System.Action<LevelScene> setUp = null)
    {
        var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.level.levelStartingGold = 5000;
        scene.level.isWinMoney = true;
        scene.level.winMoney = 1000000;
        scene.level.availableZones[zone] = true;
        (scene.level.minSpawn, scene.level.maxSpawn) = (10000f, 10000f);
        scene.level.bartenderRarityMin = scene.level.clerkRarityMin = 3;
        scene.level.bartenderRarityMax = scene.level.clerkRarityMax = 5;
        // A long spawn gap and month: one guest, and no month ends during a test.
        scene.FindIn<Date>().monthDuration = 10000f;
        // Runs before Start, so the edits reach the stage as it loads.
        setUp?.Invoke(scene);
        scene.Start();
        return scene;
    }

    // The tavern opens and its first guest comes in.
    static AIController Arrive(LevelScene scene)
    {
        TavernRoundTests.HoldSignboardUntilOpen(scene);
        GameScene.Frames(2);
        // The long spawn gap leaves exactly one guest.
        return Global.guest.guestList.Single();
    }

    // Long stays run at a lower frame rate.
    static bool Wait(System.Func<bool> until, float seconds) => Host.RunUntil(until, seconds, 0.25f);
}
