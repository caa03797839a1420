using System.Linq;
using UnityEngine;
using Xunit;

public class VisitTests
{
    /// <summary>
    /// Zone indices, used both for availableZones and for BuildRoom.
    /// </summary>
    const int Restroom = 1, Kitchen = 2, Study = 4, Gym = 5, Spa = 7, Range = 10;
    /// <summary>
    /// Each mead round costs the liquor fee plus this tip, so the guest's spending is a whole
    /// multiple of the two.
    /// </summary>
    const int Tip = 5 + 1;

    // The bartender pours a mug for each round at the guest's seat; the guest pays for it and tips (the bartender's tip perk), gets
    // drunk and throws up, and is pleased by mead better than expected (10 against 5).
    [Fact]
    public void AGuestDrinksWhatTheBartenderServesPaysTipsGetsDrunkAndThrowsUp()
    {
        using var scene = Open();
        scene.level.attLocalGuests[1] = true;
        var bar = ItemTests.PlaceItem(1, scene.grid[5, 1]).GetComponent<Bar>();
        var bartender = StaffTests.HireAndPlace(1);
        Assert.True(Host.RunUntil(() => bartender.aState == "Bartending...", 30f));
        var (guest, gold, happiness) = Arrive(scene);
        // Drunkenness is set high so that the rounds make the guest drunk within the wait.
        guest.drunk = 55f;
        Assert.True(Host.RunUntil(() => guest.history.Any(h => h.type == History.Type.MeadResponse), 200f));
        Assert.NotEmpty(bar.mugs);
        int spent = guest.totalGoldSpent;
        // Mead is the only thing on sale here, so every gold spent is in whole rounds.
        Assert.True(spent > 0 && spent % (Global.policy.liquorFee + Tip) == 0);
        Assert.Equal((gold + spent, (float)spent), (Global.money.gold, Global.policy.thisMonth.drink));
        Assert.Equal(happiness + 5f, guest.happiness, 3);
        Assert.Equal("+5", guest.history.Last().info[0]);
        Assert.True(guest.isDrunk);
        Assert.True(Host.RunUntil(() => Global.dirt.dirts.Any(d => d.name.StartsWith("Vomit")), 60f));
        Assert.Empty(Host.errors);
    }

    // The maiden takes the diner's order, cooks it in the kitchen and brings the dish to the table; the diner eats, pays and tips.
    [Fact]
    public void AGuestDinesOnWhatTheMaidenTakesOrderForAndServes()
    {
        using var scene = Open(Kitchen);
        scene.level.attLocalGuests[2] = true;
        RoomTests.BuildRoom(scene, Kitchen);
        var table = ItemTests.PlaceItem(0, scene.grid[5, 1]).GetComponent<Table>();
        StaffTests.HireAndPlace(0);
        var (guest, gold, happiness) = Arrive(scene);
        Assert.True(Host.RunUntil(() => guest.history.Any(h => h.type == History.Type.FoodResponse), 200f));
        Assert.NotNull(table.plate[table.dominant]);
        // The diner pays the food fee plus 8 gold more.
        Paid(guest, gold, Global.policy.foodFee + 5 + 3, Global.policy.thisMonth.food);
        Assert.Equal(happiness + 5f, guest.happiness, 3);
        Assert.Equal(new[] { "Salad", "+5" }, guest.history.Last().info);
        Assert.Empty(Host.errors);
    }

    // A guest with a full bladder uses the restroom and pays; refused it at a fee no guest pays, it leaves its mess on the floor.
    [Fact]
    public void AGuestWithAFullBladderUsesTheRestroomAndPaysOrLeavesItsMess()
    {
        // The scene is disposed at the end of each pass, including after continue, so the two fees
        // never share a stage.
        foreach (int fee in new[] { 5, 1000 })
        {
            using var scene = Open(Restroom);
            Global.policy.restRoomFee = fee;
            RoomTests.BuildRoom(scene, Restroom);
            var (guest, gold, happiness) = Arrive(scene);
            // A bladder of 80 sends the guest to the restroom at once.
            guest.bladder = 80f;
            if (fee == 1000)
            {
                Assert.True(Host.RunUntil(() => Global.dirt.dirts.Any(d => d.GetComponent<DirtController>().type == DirtController.Type.Mess), 100f));
                Paid(guest, gold, 0, Global.policy.thisMonth.restRoom);
                // Refused at 1000, the guest pays nothing, loses 5 happiness and records
                // TooExpensive.
                Assert.Equal((History.Type.TooExpensive, happiness - 5f), (guest.history.Last().type, guest.happiness));
                Assert.Empty(Host.errors);
                continue;
            }
            Assert.True(Host.RunUntil(() => Global.policy.thisMonth.restRoom > 0, 100f));
            Paid(guest, gold, 5, Global.policy.thisMonth.restRoom);
            Assert.Equal(happiness + 3f, guest.happiness, 3);
            Assert.Equal(0f, guest.bladder);
            Assert.Empty(Host.errors);
        }
    }

    [Fact]
    public void AGuestChangesBathesAndChangesBackAtTheSpa()
    {
        using var scene = Open(Spa);
        scene.level.attLocalGuests[4] = true;
        RoomTests.BuildRoom(scene, Spa);
        var (guest, gold, happiness) = Visit(scene, History.Type.SpaResponse);
        Paid(guest, gold, Global.policy.spaFee, Global.policy.thisMonth.spa);
        Assert.Equal(happiness + 12f, guest.happiness, 3);
        Assert.Equal((1, "+12"), (guest.history.Last().refNum, guest.history.Last().info[0]));
        Assert.Empty(Host.errors);
    }

    // The dummy is priced by its own fee: the exercise mat's, far too high here, does not turn the barbarian away. The workout pumps
    // its body up, and it leaves the gym.
    [Fact]
    public void ABarbarianTrainsAtTheDummyForTheDummysPrice()
    {
        using var scene = Open(Gym);
        (scene.level.probLocalGuest, scene.level.probBarbarian, scene.level.attBarbarians[5]) = (0, 100, true);
        (Global.policy.gymFee, Global.policy.gymTrainingDummy, Global.policy.gymExerciseMat) = (10, 20, 300);
        var room = RoomTests.BuildRoom(scene, Gym);
        // The bench press and the mat are in use.
        Global.deskDirector.wg_Gear.RemoveAll(g => !g.CompareTag("TrainingDummy"));
        var (guest, gold, happiness) = Visit(scene, History.Type.GymResponse);
        // Gym fee 10 plus the dummy's 20; the mat's 300 is never charged.
        Paid(guest, gold, 10 + 20, Global.policy.thisMonth.gym);
        Assert.Equal(happiness + 7f, guest.happiness, 3);
        Assert.Equal("+7", guest.history.Last().info[0]);
        Assert.True(Host.RunUntil(() => !room.relatedAIC.Contains(guest), 60f));
        var body = guest.GetComponent<AI_guest>();
        Assert.Same(body.pumpedMesh, ((SkinnedMeshRenderer)body.r).sharedMesh);
        Assert.Empty(Host.errors);
    }

    // The guest studies at the desk and casts on the rune stage, where a cast calls up an effect.
    [Fact]
    public void AGuestStudiesAtTheDeskAndCastsOnTheRuneStage()
    {
        using var scene = Open(Study);
        scene.level.attLocalGuests[3] = true;
        (Global.policy.studyFee, Global.policy.studyDesk, Global.policy.studyStage) = (10, 15, 20);
        RoomTests.BuildRoom(scene, Study);
        var (guest, gold, happiness) = Arrive(scene);
        // The player opens the guest's quick panel as it comes in.
        LevelScene.Point(guest.transform.position + new Vector3(0f, 0.9f, 0f));
        LevelScene.ClickMouse(0);
        Assert.True(Host.RunUntil(() => guest.history.Any(h => h.type == History.Type.StudyResponse), 300f));
        // Room fee, desk and stage: 10 + 15 + 20 = 45.
        Paid(guest, gold, 10 + 15 + 20, Global.policy.thisMonth.study);
        // The desk gives 6 and the stage 9, making the +15 on the history line.
        Assert.Equal(happiness + 6f + 9f, guest.happiness, 3);
        Assert.Equal((1, "+15"), (guest.history.Last().refNum, guest.history.Last().info[0]));
        // A cast called up one of the rune stage's effects, handed back once it had played.
        Assert.Single(Global.humour.available);
        // The quick panel shows the line and the mood it brought.
        Host.Run(1f);
        Assert.Contains("''Study 1'' <sprite=0>+15", Global.aiQuickPanel.guestHistory.text);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AGuestShootsAtTheRangesTarget()
    {
        using var scene = Open(Range);
        scene.level.attLocalGuests[9] = true;
        var room = RoomTests.BuildRoom(scene, Range);
        // The player has turned the pad toward the target and the target toward the pad.
        var pad = room.roomFurniture.Single(f => f.CompareTag("RangePad")).transform;
        var target = room.roomFurniture.Single(f => f.CompareTag("RangeTarget")).transform;
        // The pad faces +z when the target lies ahead in z, and turns 180° otherwise.
        pad.rotation = Quaternion.Euler(0f, target.position.z > pad.position.z ? 0f : 180f, 0f);
        // A half turn from the pad makes the target face back at it.
        target.rotation = pad.rotation * Quaternion.Euler(0f, 180f, 0f);
        var (guest, gold, happiness) = Visit(scene, History.Type.RangeResponse);
        Paid(guest, gold, Global.policy.rangeFee, Global.policy.thisMonth.range);
        Assert.True(guest.happiness > happiness);
        // The history shows the gain rounded to a whole number.
        Assert.Equal("+" + (guest.happiness - happiness).ToString("F0"), guest.history.Last().info[0]);
        Assert.Empty(Host.errors);
    }

    // A stage under way with gold to build, a goal and the month's end far off, staff with the tip perk to hire, one guest and no more,
    // the mead at 10 and the salad known.
    static LevelScene Open(int zone = 0)
    {
        var scene = new LevelScene();
        (scene.level.levelStartingReputation, scene.level.levelStartingGold, scene.level.isWinMoney, scene.level.winMoney) = (100, 5000, true, 1000000);
        scene.level.availableZones[zone] = true;
        // Every hireable role is limited to rarities 3 to 5.
        scene.level.maidenRarityMin = scene.level.bartenderRarityMin = scene.level.handymanRarityMin = scene.level.clerkRarityMin = 3;
        scene.level.maidenRarityMax = scene.level.bartenderRarityMax = scene.level.handymanRarityMax = scene.level.clerkRarityMax = 5;
        scene.level.availablePerks.Add(new LevelPerks { perk = 4, FreshHireProb = 100f });
        // A 1000-second month keeps the month's end out of the way.
        scene.FindIn<Date>().monthDuration = 1000f;
        (scene.level.minSpawn, scene.level.maxSpawn) = (10000f, 10000f);
        // Mead at level 10 is the "better than expected" case that gives +5.
        scene.level.startingMeadLevel = 10f;
        (scene.level.recipes[0], scene.level.recipeProb[0]) = (1, 1);
        scene.Start();
        return scene;
    }

    // The tavern opens and the guest comes in: the guest, the gold and the guest's happiness then.
    static (AIController, int, float) Arrive(LevelScene scene)
    {
        TavernRoundTests.HoldSignboardUntilOpen(scene);
        // Two frames let the arriving guest join guestList before it is read.
        GameScene.Frames(2);
        var guest = Global.guest.guestList.Single();
        return (guest, Global.money.gold, guest.happiness);
    }

    static (AIController, int, float) Visit(LevelScene scene, History.Type line)
    {
        var arrived = Arrive(scene);
        Assert.True(Host.RunUntil(() => arrived.Item1.history.Any(h => h.type == line), 300f));
        return arrived;
    }

    // The visit's price in the guest's spending, the gold and the month's record.
    static void Paid(AIController guest, int gold, int price, float record) =>
        Assert.Equal((price, gold + price, (float)price), (guest.totalGoldSpent, Global.money.gold, record));
}
