using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class UpkeepTests
{
    // The clicked rat's corpse leaves a pool of blood among the dirt the handymen clean.
    [Fact]
    public void DustAndRatsComeOverTimeAndAClickedRatPaysGoldAndReputationAndLeavesBlood()
    {
        using var scene = NamedStage(null);
        // Rats and dust come on their own timers, so this waits up to 600 seconds for both.
        Assert.True(Host.RunUntil(() => Global.dirt.ratList.Count > 0 && Global.dirt.dirts.Count > 0, 600f));
        var rat = Global.dirt.ratList[0];
        GameScene.Frames(2);
        // A rat pays 10 gold and 10 reputation.
        ThrowOut(rat.transform, 10);
        Assert.Empty(Global.dirt.ratList);
        Assert.True(Host.RunUntil(() => Global.dirt.dirts.Any(d => d.GetComponent<DirtController>().type == DirtController.Type.RatBlood), 20f));
        Assert.Empty(Host.errors);
    }

    // The bar has one use left: the drinker's round wears it out, it asks for repairs itself, and the handyman's repair leaves it at 90%
    // of its wear (the relaxed difficulty's recovery).
    [Fact]
    public void AnItemWornOutByUseCallsForRepairsAndTheHandymanRepairsItToLessThanNew()
    {
        using var scene = StaffTests.OpenStage();
        (scene.level.attLocalGuests[1], scene.level.minSpawn, scene.level.maxSpawn) = (true, 10000f, 10000f);
        var bar = ItemTests.PlaceItem(1, scene.grid[5, 1]);
        // With hp equal to one use's damage, the next round breaks the bar.
        bar.hp = bar.damageAmount;
        var bartender = StaffTests.HireAndPlace(1);
        Assert.True(Host.RunUntil(() => bartender.aState == "Bartending...", 30f));
        TavernRoundTests.HoldSignboardUntilOpen(scene);
        Assert.True(Host.RunUntil(() => bar.itemState == Item.State.Broken, 200f));
        Assert.Contains(bar.GetComponent<RepairController>(), Global.repair.repairList);
        StaffTests.HireAndPlace(2);
        Assert.True(Host.RunUntil(() => bar.itemState == Item.State.Active, 60f));
        Assert.Equal((90f, 90f), (bar.hpMax, bar.hp));
        Assert.Empty(Host.errors);
    }

    // The stage's one quake shakes the placed items: each is damaged, what breaks outright asks for repairs, and the message names the tavern's owner.
    [Fact]
    public void AnEarthquakeDamagesTheItemsAndTellsTheTavernItsDamage()
    {
        // One quake at 30 seconds, damaging each item by 0.3.
        using var scene = NamedStage(l => l.quakes.Add(new Quake { type = Quake.Type.Once, time = 30f, damageAmount = 0.3f, camPower = 0.2f, duration = 2f, fullBreak = 2 }));
        var items = new[] { ItemTests.PlaceItem(3, scene.grid[3, 3]), ItemTests.PlaceItem(0, scene.grid[5, 1]) };
        Assert.True(Host.RunUntil(() => Told(" earthquake damage."), 60f));
        Assert.True(Host.RunUntil(() => Global.helper.boxText.text == Global.messageCenter.earthQuakeAfter[0], 60f));
        // "Joe" is the owner name set in NamedStage.
        Assert.Matches(@"^Joe suffered \d+ earthquake damage\.$", Messages().Single(m => m.EndsWith(" earthquake damage.")));
        Assert.All(items, i => Assert.True(i.hp < i.hpMax));
        Assert.Contains(items, i => i.itemState == Item.State.Broken && Global.repair.repairList.Contains(i.GetComponent<RepairController>()));
        Assert.Empty(Host.errors);
    }

    // The two kids posing as one guest split up and leave; the guard's spear and shield fly off.
    [Fact]
    public void KidsAndAGuardOnDutyComeInAndThrowingEachOutPaysGoldAndReputation()
    {
        // Kids and guards first come at 10 seconds, then every 20 seconds.
        using var scene = NamedStage(l => (l.kidAppear, l.kidFirstAppear, l.kidAppearInterval, l.guardAppear, l.guardFirstAppear, l.guardAppearInterval) = (true, 10, 20, true, 10, 20));
        Assert.True(Host.RunUntil(() => Inside(Global.wasabi.currentKid, "Looking around"), 120f));
        ThrowOut(Global.wasabi.currentKid.transform, 15);
        // The thrown-out kid splits into two AI_Kid walkers.
        Assert.Equal(2, Object.FindObjectsOfType<AI_Kid>().Length);
        Assert.True(Host.RunUntil(() => Told("two minors posing as an adult"), 5f));
        Assert.True(Host.RunUntil(() => Inside(Global.wasabi.currentGuard, "On duty"), 120f));
        ThrowOut(Global.wasabi.currentGuard.transform, 15);
        Assert.True(Host.RunUntil(() => Told("kicking local guards on duty"), 5f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void SlotPullsPayTheDenAndAJackpotAtTheBestOddsCostsAThousandAndStartsItsBuff()
    {
        using var scene = NamedStage(l => (l.levelStartingGold, l.availableZones[9], l.attLocalGuests[8], l.minSpawn, l.maxSpawn) = (5000, true, true, 10000f, 10000f), s =>
        {
            var policy = s.FindIn<Policy>();
            (policy.gamblingDenFee, policy.gamblingDenJackPot, policy.gamblingDenWinProbability) = (10, 5, 6);
            s.FindIn<Date>().monthDuration = 2000f;
        });
        RoomTests.BuildRoom(scene, 9);
        // The player opens the policy panel, which shows the den's prices and its odds, and clicks the odds up past the best (7).
        Global.policy.SelectPanel(0);
        Global.policy._gamblingDenWin.Inc();
        // The second step would pass 7, yet the odds stay at 7, the best, with 40 pulls.
        Global.policy._gamblingDenWin.Inc();
        Assert.Equal((7, 40), (Global.policy.gamblingDenWinProbability, Global.gamblingController.probMax));
        TavernRoundTests.HoldSignboardUntilOpen(scene);
        int gold = Global.money.gold;
        Assert.True(Host.RunUntil(() => Global.buffController.buffs[7].midThread, 400f, 0.1f));
        Host.Run(1.5f);
        // The den's month total goes negative once the jackpot is paid, and the gold moves by
        // exactly that total.
        int den = (int)Global.policy.thisMonth.gamblingDen;
        Assert.Equal(gold + den, Global.money.gold);
        // The fee, then 5 gold a pull until the jackpot comes between 30% and 70% of the way through the 40 pulls of the best odds.
        Assert.InRange(den, 10 + 5 * 13 - 1000, 10 + 5 * 28 - 1000);
        // Past the fee, only 5-gold pulls are counted: the 1000 jackpot is itself a multiple of 5.
        Assert.Equal(0, (den - 10) % 5);
        Assert.Empty(Host.errors);
    }

    // A stage under way with a goal far off, named by the player on the long signboard (an unnamed tavern gains no reputation).
    static LevelScene NamedStage(Action<Level> set, Action<LevelScene> setScene = null)
    {
        var scene = new LevelScene();
        (scene.level.levelStartingReputation, scene.level.isWinMoney, scene.level.winMoney) = (100, true, 1000000);
        set?.Invoke(scene.level);
        setScene?.Invoke(scene);
        scene.Start();
        LevelScene.Point(scene.level.longBoards[0].transform.position);
        LevelScene.ClickMouse(0);
        Assert.True(Host.RunUntil(() => Global.tavern.boxCG.interactable, 5f));
        (Global.tavern.tnIF.text, Global.tavern.sbIF.text) = ("Joe", "The Golden Mug");
        GameScene.Click(Global.tavern.nameSetButton);
        Assert.True(Host.RunUntil(() => !Global.tavern.nameSettingNow, 5f));
        return scene;
    }

    // The player clicks what walks in the tavern and is paid its award in gold and reputation.
    static void ThrowOut(Transform target, int award)
    {
        int gold = Global.money.gold;
        float rep = Global.tavern.reputation;
        // Pointing 0.3 above the walker's origin puts the click on its body.
        LevelScene.Point(target.position + Vector3.up * 0.3f);
        LevelScene.ClickMouse(0);
        Assert.Equal(gold + award, Global.money.gold);
        Assert.Equal(rep + award, Global.tavern.reputation);
        GameScene.Frames(1);
        // Unity's equality treats a destroyed object as null, so the walker must be gone a frame
        // after the click.
        Assert.True(target == null);
    }

    // A walker come in and wandering the tavern's floor.
    static bool Inside(GameObject walker, string state) =>
        walker != null && walker.GetComponent<AIController>().aState == state && walker.transform.position.x > 1f && walker.transform.position.z > 1f;

    /// <summary>
    /// Messages still queued and bars already on screen are both searched, so a message is found at
    /// either stage.
    /// </summary>
    static string[] Messages() => Global.quickMsgController.qm.Select(m => m.textContent)
        .Concat(Object.FindObjectsOfType<QuickMsgBar>().Select(b => b.msgText.text)).ToArray();

    static bool Told(string text) => Messages().Any(m => m.Contains(text));
}
