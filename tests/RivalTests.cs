/*
 * Tests of rival taverns. One test starts a level with 20-second months and waits for a rival to
 * open and be simulated. The other builds an admin office and buys a rival's trade offer through
 * its bar on panel 6.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RivalTests
{
    [Fact]
    public void RivalsOpenAndAreSimulatedForTheMonthsPlayed()
    {
        using var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.level.winReputation = 500;
        var date = scene.loader.GetComponent<Date>();
        date.monthDuration = 20f;
        scene.Start();
        // The helper box announces the opening. Exactly one rival is open when it does.
        Assert.True(Host.RunUntil(() => Global.helper.boxText.text.EndsWith(" has opened nearby."), 20f));
        var rival = Global.competition.compList.Single(c => c.opened);
        Assert.Equal(rival.nameOfComp + " has opened nearby.", Global.helper.boxText.text);
        // A nonzero staff salary shows the rival has been through a simulated month.
        Assert.True(Host.RunUntil(() => rival.staffSalary > 0, 20f));
        Assert.Equal(1, date.month);
        // One month into a twelve-month goal: the rival has grown by at most a month's share of it.
        Assert.InRange(rival.tavernValue, 11500f, 13500f + 100000f / 12);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ATradeOfferFromARivalIsBought()
    {
        using var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.level.levelStartingGold = 2000;
        scene.loader.GetComponent<Date>().monthDuration = 20f;
        scene.level.availableZones[OfficeTests.Office] = true;
        scene.Start();
        // An admin office stands in the tavern, so rivals' offers reach it.
        RoomTests.BuildRoom(scene, OfficeTests.Office);
        // Polling every 0.1 seconds for up to 90 seconds catches the first offer as soon as it
        // appears.
        Assert.True(Host.RunUntil(() => Global.competition.currentTradeOffers.Count > 0, 90f, 0.1f));
        Global.panel.ShowPanel(6);
        Host.Run(1f);
        var bar = Global.research.tradeBars[0];
        var offer = bar.currentTradeOffer;
        Assert.StartsWith("Rival Tavern ", bar.offererText.text);
        int gold = Global.money.gold;
        // The purchase goes through the button's click, as a player's would. It takes the offer's
        // price, gives the recipe its remaining uses and clears the offer list.
        GameScene.Click(bar.buyBtn.GetComponent<Button>());
        Assert.Equal(gold - offer.goldAmount, Global.money.gold);
        Assert.Equal(offer.amount + " rem.", Global.research.recipes[(int)offer.recipe].levelText.text);
        Assert.Empty(Global.competition.currentTradeOffers);
        Assert.Empty(Host.errors);
    }
}
