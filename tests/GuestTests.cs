/*
 * Drives guest behaviour on a tavern stage through xUnit facts. Each fact builds a LevelScene and
 * sets level fields before Start, then opens the tavern by holding the signboard. It advances
 * simulated time with Host.RunUntil and checks guest flags, history entries, statistics,
 * reputation and gold. OpenTavern is the shared setup, and PrebuiltRoom supplies rooms that a
 * stage starts with. Helpers from ItemTests, RoomTests, StaffTests and TavernRoundTests place
 * items, build rooms and hire staff. Every fact ends by requiring Host.errors to be empty, so any
 * error logged during the run fails it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GuestTests
{
    [Fact]
    public void OpeningTheTavernSendsInALocalGuestWhoIsCountedAndLogsItsArrival()
    {
        // The using declaration disposes the scene when the fact returns, even if an assertion
        // throws.
        using var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        // Both flags are switched on in one chained assignment; the guest that arrives is checked
        // below for wantsBuy and wantsRange.
        scene.level.attLocalGuests[6] = scene.level.attLocalGuests[9] = true;
        // With the spa chance at zero, a spa wish plays no part in this guest's stay.
        scene.level.spaProbability = 0f;
        scene.Start();
        TavernRoundTests.HoldSignboardUntilOpen(scene);
        // Two extra frames let the guest that the opening spawns register in the guest list, the
        // statistics and the feedback count.
        GameScene.Frames(2);

        // Single also asserts that exactly one guest came in; a second spawn would fail the fact
        // here.
        var guest = Global.guest.guestList.Single();
        Assert.Equal(AI_guest.AIClass.localGuest, guest.GetComponent<AI_guest>().aiClass);
        Assert.True(guest.wantsBuy);
        Assert.True(guest.wantsRange);
        Assert.Equal(1, Global.statistics.visitors);
        Assert.Equal(1, Global.feedback.guestAtTavern);
        var first = guest.history.First();
        Assert.Equal(History.Type.GeneralGuestResponse, first.type);
        // The first history entry stores happiness rounded to a whole number by "F0", so a
        // happiness of 57.6 is stored as "58".
        Assert.Equal(guest.happiness.ToString("F0"), first.info[0]);
        Assert.Empty(Host.errors);
    }

    // A stage with the tavern open and a far-off goal; the level's guests want nothing unless a test says so.
    internal static LevelScene OpenTavern(Action<LevelScene> setUp = null)
    {
        var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.level.levelStartingGold = 5000;
        // The win goal of a million gold is far enough off that no fact clears the stage by
        // earning.
        scene.level.isWinMoney = true;
        scene.level.winMoney = 1000000;
        (scene.level.minSpawn, scene.level.maxSpawn) = (1000f, 1000f);
        // setUp runs before Start, so the level fields it changes are in place when the stage
        // reads them.
        setUp?.Invoke(scene);
        scene.Start();
        // Both spawn bounds are 1000 seconds, so after the opening guest no other guest arrives
        // within a test's time limits unless setUp shortens them.
        TavernRoundTests.HoldSignboardUntilOpen(scene);
        return scene;
    }

    [Fact]
    public void AGuestWithNothingToDoLeavesWithReputationFromItsHappinessOnlyOnceTheTavernIsNamed()
    {
        // The same check runs twice, each time on a fresh scene that is disposed at the end of its
        // pass.
        foreach (bool named in new[] { false, true })
        {
            // The stage's tavern starts without a name; the player names it on the long signboard.
            using var scene = OpenTavern(s => s.loader.GetComponent<Tavern>().tavernName = "");
            // Both name fields get the same text before the set button is clicked, so whichever
            // field the button reads holds the name.
            if (named) Global.tavern.tnIF.text = Global.tavern.sbIF.text = "Joe";
            if (named) GameScene.Click(Global.tavern.nameSetButton);
            var guest = Assert.Single(Global.guest.guestList);
            // Happiness is read now because the guest object is destroyed when it leaves.
            float happiness = guest.happiness;
            // A destroyed Unity object compares equal to null, which is how the test sees the
            // guest leave.
            Assert.True(Host.RunUntil(() => guest == null, 120f));

            // For example, a happiness of 60 gives (int)(-5 + 12) = 7, so a named tavern ends at
            // 107 and the third history line reads "+7"; a nameless one stays at 100.
            int rep = (int)(-5f + happiness / 5f);
            Assert.Equal(named ? 100f + rep : 100f, Global.tavern.reputation);
            Assert.Empty(Global.guest.guestList);
            Assert.Equal(0, Global.feedback.guestAtTavern);
            // A named tavern leaves three history entries and a nameless one four, so the refNum
            // sequence shows which way the stay ended.
            Assert.Equal(named ? new[] { 0, 1, 2 } : new[] { 0, 1, 2, 3 }, guest.history.Select(h => h.refNum));
            Assert.Equal(named ? "+" + rep : "0", guest.history[2].info[0]);
            Assert.Empty(Host.errors);
        }
    }

    [Fact]
    public void TheGuestsQuickPanelShowsTheLinesItsStayWrote()
    {
        using var scene = OpenTavern(s => s.loader.GetComponent<Tavern>().tavernName = "");
        var guest = Assert.Single(Global.guest.guestList);
        // The mouse aims 0.9 above the guest's position rather than at its feet before clicking
        // it.
        LevelScene.Point(guest.transform.position + new Vector3(0f, 0.9f, 0f));
        LevelScene.ClickMouse(0);
        // One simulated second lets the quick panel fade in fully, which the alpha check of 1
        // relies on.
        Host.Run(1f);
        var quick = Global.aiQuickPanel;
        Assert.Same(guest, quick.currentGuest);
        Assert.Equal(1f, quick.guestPanelCG.alpha);
        string happiness = guest.happiness.ToString("F0");
        // While the guest is still inside, the panel lists only the arrival entry, with the grey
        // stamp before it.
        Assert.Equal("<color=#9F9F9EFF>01/02/01</color> Guest event 0: " + happiness, quick.guestHistory.text);

        Assert.True(Host.RunUntil(() => guest == null, 120f));
        // After the guest leaves the panel shows four lines; the third reads "0" because the
        // nameless tavern gave no reputation.
        Assert.Equal(new[] { "Guest event 0: " + happiness, "Guest event 1: " + happiness, "Guest event 2: 0", "Guest event 3: " }.Select(l => "<color=#9F9F9EFF>01/02/01</color> " + l),
            quick.guestHistory.text.Split('\n'));
        Assert.Empty(Host.errors);
    }

    // A thirsty local guest finds the bar without a bartender (no free seat): it waits on the bench by the bar until the player
    // turns the bar's wait policy off, then gives up its drink, unhappier.
    [Fact]
    public void AGuestWaitsOnABenchForAFullBarUntilThePolicySaysLeave()
    {
        // Only this setUp turns on the one guest want, which makes the guest thirsty.
        using var scene = OpenTavern(s => s.level.attLocalGuests[1] = true);
        // Item kind 1 is placed with no staff to serve it, and the bench goes two tiles away on
        // the same row.
        ItemTests.PlaceItem(1, scene.grid[4, 4]);
        var bench = ItemTests.PlaceItem(3, scene.grid[4, 2]);
        var guest = Assert.Single(Global.guest.guestList);
        var nav = guest.GetComponent<Navigate>();
        Assert.True(Host.RunUntil(() => nav.isSeated, 60f));
        Assert.Same(bench, nav.currentBench);
        // Ten more seconds show that the guest keeps waiting while seated, rather than leaving as
        // soon as it sits down.
        Host.Run(10f);
        Assert.True(guest.wantsDrink && nav.isSeated);
        Assert.Contains(guest, Global.aiQueue.barQueue);
        float happiness = guest.happiness;

        // The bar's wait/leave button is found by indexing the policy's wl array with the bar wait
        // type; clicking it turns waitForBar off at once.
        GameScene.Click(Global.policy.wl[(int)WaitLeaveController.WaitType.bar].GetComponent<UnityEngine.UI.Button>());
        Assert.False(Global.aiQueue.waitForBar);
        Assert.True(Host.RunUntil(() => !guest.wantsDrink, 10f));
        // Giving up the drink costs happiness, so the value must fall below the one read before
        // the click.
        Assert.True(guest.happiness < happiness);
        Assert.DoesNotContain(guest, Global.aiQueue.barQueue);
        Assert.Empty(Host.errors);
    }

    // The lord's mail asks for a table for a group of wizards; the player says yes and the whole group walks in.
    [Fact]
    public void SayingYesToAGroupReservationBringsTheWholeGroupOfItsClass()
    {
        using var scene = OpenTavern(s =>
        {
            // A one-off wizard emergency with num 4; the group size is still read from currentNum
            // later rather than assumed.
            s.level.emergencies.Add(new Emergency { aiClass = AI_guest.AIClass.wizard, emergencyType = Level.EmergencyType.Once, num = 4, secNum = 0 });
            // typeNames comes from the AIClass enum names, so the mail text spells the class as
            // the enum does, "wizard".
            s.FindIn<EmergencyControl>().typeNames = Enum.GetNames(typeof(AI_guest.AIClass));
        });
        var mails = Global.mailController;
        Assert.True(Host.RunUntil(() => mails.mailList.Any(m => m.type == Mail.Type.Emergency), 45f));
        var mail = mails.mailList.Single(m => m.type == Mail.Type.Emergency);
        Global.panel.ShowPanel((int)UIPanelController.Panel.House_Mailbox);
        GameScene.Frames(2);
        mails.mailBarList[mails.mailList.IndexOf(mail)].ClickBar();
        // Waiting until the controller is no longer busy makes sure the selected mail's view has
        // finished showing before it is read.
        Assert.True(Host.RunUntil(() => mails.currentSelectedMail == mail && !mails.busy, 3f));
        // cgType is indexed by the mail type minus one.
        var view = mails.cgType[(int)Mail.Type.Emergency - 1].GetComponent<Mail_Emergency>();
        Assert.Equal("I would like to make a group reservation for " + mail.emergency.currentNum + " wizard", view.contentText.text);
        view.YesToEmergency();
        Global.panel.HideAllPanels();

        // The group size is taken from the mail after the answer is given.
        int group = mail.emergency.currentNum;
        // The query is lazy, so every RunUntil check counts the current guest list again.
        var wizards = Global.guest.guestList.Where(g => g.GetComponent<AI_guest>().aiClass != AI_guest.AIClass.localGuest);
        Assert.True(Host.RunUntil(() => wizards.Count() == group, 20f));
        Assert.All(wizards, w => Assert.Equal(AI_guest.AIClass.wizard, w.GetComponent<AI_guest>().aiClass));
        Assert.All(wizards, w => Assert.Equal(History.Type.GeneralGuestResponse, Assert.Single(w.history).type));
        // Visitors are the group plus the one local guest who came in at opening.
        Assert.Equal(1 + group, Global.statistics.visitors);
        Assert.Empty(Host.errors);
    }

    // Every guest of a rowdy stage looks for trouble: the first two meet at the fight rig, the winner cheers up and the loser is crushed.
    [Fact]
    public void TwoGuestsLookingForTroubleFightItOutAtTheFightRig()
    {
        // Bar fights are turned on, guests come every 3 seconds, and guestCritical is set to 10.
        using var scene = OpenTavern(s => (s.level.barFight, s.level.minSpawn, s.level.maxSpawn, s.level.guestCritical) = (30, 3f, 3f, 10));
        // cfcEmpty turns false when a fight case starts; its two fighters and their happiness are
        // captured before the fight can change them.
        Assert.True(Host.RunUntil(() => !Global.guest.cfcEmpty, 30f));
        var fight = Global.guest.currentFightCase;
        var (one, two) = (fight.fighterOne, fight.fighterTwo);
        var (happyOne, happyTwo) = (one.happiness, two.happiness);
        Assert.True(Host.RunUntil(() => Global.guest.cfcEmpty, 120f));

        // Once the case is done its fight rig reference is cleared.
        Assert.True(fight.fightRig == null);
        // Fight joins a guest's Misc history entries as "refNum:first info", giving "2:+20" for a
        // winner and "1:-100" for a loser.
        string Fight(AIController ai) => string.Join(",", ai.history.Where(h => h.type == History.Type.Misc).Select(h => h.refNum + ":" + h.info[0]));
        // The winner is whichever fighter has the "2:+20" record, and its happiness before the
        // fight is kept with it.
        var (winner, loser, winnerBefore) = Fight(one) == "2:+20" ? (one, two, happyOne) : (two, one, happyTwo);
        Assert.Equal(("2:+20", "1:-100"), (Fight(winner), Fight(loser)));
        // The +20 is capped at 100, so a winner at 90 ends at 100, not 110.
        Assert.Equal(Mathf.Min(100f, winnerBefore + 20f), winner.happiness);
        Assert.Equal(0f, loser.happiness);
        Assert.False(one.wantsFight || two.wantsFight);
        Assert.Empty(Host.errors);
    }

    // The spa coupon brings local guests who want the spa; the bath is on the house and the coupon is used up.
    [Fact]
    public void ASpaCouponGuestBathesForFree()
    {
        // The spa chance is zero here, and zone 7 and one local-guest want are switched on.
        using var scene = OpenTavern(s => (s.level.availableZones[7], s.level.attLocalGuests[4], s.level.spaProbability) = (true, true, 0f));
        RoomTests.BuildRoom(scene, 7);
        // Clicking this office group bar issues the coupon that brings the free-spa guests.
        Global.officeController.groups[0].groupBars[4].Clicked();
        Assert.True(Host.RunUntil(() => Global.guest.guestList.Any(g => g.cad.freeSpa), 5f));
        var guest = Global.guest.guestList.Single(g => g.cad.freeSpa);
        Assert.True(guest.wantsSpa);
        Assert.NotNull(guest.couponInHand);

        // The bath may take several minutes of game time, so the limit is 300 seconds.
        Assert.True(Host.RunUntil(() => guest.history.Any(h => h.type == History.Type.SpaResponse), 300f));
        Assert.Equal(0, guest.totalGoldSpent);
        // Nothing is booked to the month's spa income either, not only to the guest's spending.
        Assert.Equal(0f, Global.policy.thisMonth.spa);
        Assert.False(guest.cad.freeSpa);
        Assert.True(guest.couponInHand == null);
        Assert.Empty(Host.errors);
    }

    // The gym coupon brings knights and barbarians who want a workout; the gym and its bench press are on the house, however dear.
    [Fact]
    public void AGymCouponGuestWorksOutOnTheBenchPressForFree()
    {
        using var scene = OpenTavern(s => (s.level.availableZones[5], s.level.attKnights[5], s.level.attBarbarians[5]) = (true, true, true));
        (Global.policy.gymFee, Global.policy.gymBenchPress) = (450, 18);
        RoomTests.BuildRoom(scene, 5);
        // The dummy and the mat are in use.
        Global.deskDirector.wg_Gear.RemoveAll(g => !g.CompareTag("BenchPress"));
        // This office group bar issues the gym coupon.
        Global.officeController.groups[0].groupBars[1].Clicked();
        Assert.True(Host.RunUntil(() => Global.guest.guestList.Any(g => g.cad.freeGym), 5f));
        var guest = Global.guest.guestList.Single(g => g.cad.freeGym);
        Assert.True(guest.wantsWorkout);

        Assert.True(Host.RunUntil(() => guest.history.Any(h => h.type == History.Type.GymResponse), 300f));
        Assert.Equal((0, 0f), (guest.totalGoldSpent, Global.policy.thisMonth.gym));
        // The coupon flag clears some time after the gym response, so the spending is checked a
        // second time once it has.
        Assert.True(Host.RunUntil(() => !guest.cad.freeGym, 60f));
        Assert.True(guest.couponInHand == null);
        Assert.Equal((0, 0f), (guest.totalGoldSpent, Global.policy.thisMonth.gym));
        Assert.Empty(Host.errors);
    }

    // The jester discount brings jesters who pay half for their meal.
    [Fact]
    public void AJesterWithTheDiscountPaysHalfForItsMeal()
    {
        using var scene = OpenTavern(s =>
        {
            (s.level.availableZones[2], s.level.attJester[2], s.level.recipes[0], s.level.recipeProb[0]) = (true, true, 1, 1);
            // Every staff rarity range is pinned to 3 through 3, so the hired staff is the same on
            // every run.
            s.level.maidenRarityMin = s.level.bartenderRarityMin = s.level.handymanRarityMin = s.level.clerkRarityMin = 3;
            s.level.maidenRarityMax = s.level.bartenderRarityMax = s.level.handymanRarityMax = s.level.clerkRarityMax = 3;
        });
        RoomTests.BuildRoom(scene, 2);
        // A kind 0 item is placed at (5, 1) and one staff member is hired for the room.
        ItemTests.PlaceItem(0, scene.grid[5, 1]);
        StaffTests.HireAndPlace(0);
        // The second office group's bar issues the jester discount.
        Global.officeController.groups[1].groupBars[1].Clicked();
        Assert.True(Host.RunUntil(() => Global.guest.guestList.Any(g => g.cad.discountHalfPrice), 10f));
        var jester = Global.guest.guestList.Single(g => g.cad.discountHalfPrice);
        Assert.Equal(AI_guest.AIClass.jester, jester.GetComponent<AI_guest>().aiClass);

        Assert.True(Host.RunUntil(() => jester.history.Any(h => h.type == History.Type.FoodResponse), 300f));
        // 15 is the half price the test expects, seen both in the guest's spending and in the
        // month's food income.
        Assert.Equal(15, jester.totalGoldSpent);
        Assert.Equal(15f, Global.policy.thisMonth.food);
        Assert.Empty(Host.errors);
    }

    // A stage's prebuilt room over grid panels (1, 1) to (3, 3), its door on the left wall, with its furniture in a row from the middle.
    static RoomData PrebuiltRoom(Room.RoomType type, int furniture)
    {
        float[] At(float x, float y, float z) => new[] { x, y, z };
        // roomSize 9 is the 3 by 3 grid, and furniture i stands at z = 4 + 2i, so two pieces go to
        // z 4 and 6; the rotation (0, 0, 0, 1) is the identity quaternion.
        return new RoomData
        {
            roomType = (int)type, centralPos = At(4f, 0.1f, 4f), boxPos = At(4f, 0.1f, 4f), gridCubeScale = At(4f, 1f, 4f), buildCubeScale = At(4f, 1f, 4f),
            boxScale = At(6f, 2f, 6f), doorPos = At(1f, 0f, 4f), roomSize = 9, roomVert = 3, roomHori = 3,
            furnitures = Enumerable.Range(0, furniture).Select(i => new FurnitureData { furnitureRef = 0, furniturePos = At(4f, 0f, 4f + 2f * i), furnitureRot = new[] { 0f, 0f, 0f, 1f } }).ToArray()
        };
    }

    // The stage comes with a portal room; once the tavern opens, guests step out of its portal.
    [Fact]
    public void APortalSendsGuestsInOnceTheTavernOpens()
    {
        using var scene = OpenTavern(s =>
        {
            (s.level.minPortalArrival, s.level.maxPortalArrival) = (2f, 2f);
            // The prebuilt room is added to the stage's data before Start so that it is built with
            // the stage.
            s.FindIn<LevelPrebuiltController>().data.rData.Add(PrebuiltRoom(Room.RoomType.Portal, 1));
        });
        var portal = UnityEngine.Object.FindObjectOfType<Portal>();
        Assert.Equal(Room.RoomType.Portal, portal.ri.furniture.root.type);
        // Two visitors are the opening guest and the one from the portal; the portal arrival
        // bounds are both 2 seconds.
        Assert.True(Host.RunUntil(() => Global.statistics.visitors == 2, 10f));
        var guest = Global.guest.guestList.Last();
        // The newest guest in the list stands exactly on the portal's spawn point.
        Assert.Equal(portal.spawnPoint.position, guest.transform.position);
        Assert.Equal(Global.guest.guestList.Count, Global.feedback.guestAtTavern);
        // After sending the guest in, the portal's item info appears in the desk director's
        // tc_portal list.
        Assert.True(Host.RunUntil(() => Global.deskDirector.tc_portal.Contains(portal.ri), 10f));
        Assert.True(Host.RunUntil(() => guest == null, 60f));
        Assert.Empty(Host.errors);
    }

    // Guests leave their bags on the storage shelves; the one crushed in a fight is too unhappy to stay: it fetches its bag and goes.
    [Fact]
    public void AGuestCrushedInAFightPicksUpItsStoredBagAndLeaves()
    {
        using var scene = OpenTavern(s =>
        {
            (s.level.barFight, s.level.minSpawn, s.level.maxSpawn, s.level.guestCritical) = (30, 3f, 3f, 2);
            (s.level.bagLocalGuest.bagToSpawn, s.level.bagLocalGuest.spawnProbability) = (BaggageController.bType.BackPack, 1f);
            // A storage room with two pieces of furniture is prebuilt with the stage.
            s.FindIn<LevelPrebuiltController>().data.rData.Add(PrebuiltRoom(Room.RoomType.Storage, 2));
        });
        Assert.True(Host.RunUntil(() => !Global.guest.cfcEmpty, 60f));
        var fight = Global.guest.currentFightCase;
        // Both fighters have stored their bags before the fight begins.
        Assert.All(new[] { fight.fighterOne, fight.fighterTwo }, f => Assert.Equal(BaggageClass.StoredState.Stored, f.GetComponent<AI_guest>().aiBaggage.state));
        Assert.True(Host.RunUntil(() => Global.guest.cfcEmpty, 120f));
        // The loser is the fighter left at zero happiness.
        var loser = fight.fighterOne.happiness == 0f ? fight.fighterOne : fight.fighterTwo;
        var bag = loser.GetComponent<AI_guest>().aiBaggage;
        // The shelf is kept now because the checks after the guest leaves need it.
        var shelf = bag.shelf;

        Assert.True(Host.RunUntil(() => loser == null, 120f));
        Assert.Equal(BaggageClass.StoredState.PickedUp, bag.state);
        Assert.DoesNotContain(bag, Global.baggageController.storedBaggage);
        // Once the bag is picked up, its shelf is back in the sr_Shelf list and the shelf object
        // is inactive.
        Assert.Contains(shelf, Global.deskDirector.sr_Shelf);
        Assert.False(shelf.obj.gameObject.activeSelf);
        Assert.Empty(Host.errors);
    }
}
