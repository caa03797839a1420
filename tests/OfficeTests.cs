/*
 * Runs levels with the office and the lord's mail and checks three office services: a bought
 * coupon buff, the inspector's visit and a contracted bard. Scenes come from MailTests.Open, and
 * room building and the signboard round come from helpers in the other test classes.
 * OpenVisitLetter waits for an unread visit letter, opens it in the mailbox and returns its view.
 * Each inspector test then only chooses to allow or refuse, and checks reputation, potions, mail
 * and whether a third-party agent remains.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OfficeTests
{
    /// <summary>
    /// Zone index of the office, used both to unlock it in availableZones and to build its room;
    /// other test classes share it.
    /// </summary>
    internal const int Office = 12;

    [Fact]
    public void AnOfficeBarPaysItsCostAndRunsItsBuffUntilItEnds()
    {
        using var scene = MailTests.Open(300f);
        (scene.level.levelStartingGold, scene.level.availableZones[Office]) = (5000, true);
        scene.Start();
        RoomTests.BuildRoom(scene, Office);
        Global.panel.ShowPanel(8);
        Assert.True(Host.RunUntil(() => Global.panel.panels[8].interactable, 2f));
        var office = Global.officeController;
        // Panel 8 shows the office's built panel and hides the not-built one.
        Assert.Equal((1f, 0f), (office.builtPanel.alpha, office.notBuiltPanel.alpha));
        var coupons = office.groups[0];
        var drink = coupons.groupBars[0];
        int gold = Global.money.gold;
        drink.Clicked();
        Host.Run(1f);

        var buff = Global.buffController.buffs[9];
        // The first bar costs 300, booked as this month's master contract spending, and lights
        // buff slot 9 with the Drink Coupon tip.
        Assert.Equal(gold - 300, Global.money.gold);
        Assert.Equal(300f, Global.policy.thisMonth.masterContract);
        Assert.True(coupons.isActive);
        Assert.Equal((1f, "Drink Coupon"), (buff.cg.alpha, buff.GetComponent<Tip>().tipText));
        Assert.True(drink.tickObj[0].activeSelf);
        // While the group is active, the other bars show their second tick and dim to alpha 0.4.
        Assert.All(coupons.groupBars.Skip(1), bar => Assert.Equal((true, 0.4f), (bar.tickObj[1].activeSelf, bar.baseBar.alpha)));

        Global.panel.HideAllPanels();
        // After 61 seconds the buff is expected to be over: the group is inactive, the buff is
        // hidden, and every bar is back to full alpha with its tick off.
        Host.Run(61f);
        Assert.False(coupons.isActive);
        Assert.Equal(0f, buff.cg.alpha);
        Assert.All(coupons.groupBars, bar => Assert.Equal((false, 1f), (bar.tickObj[0].activeSelf, bar.baseBar.alpha)));
        Assert.Empty(Host.errors);
    }

    // The lord's visit letter of the month arrives; the player opens it in the mailbox.
    static Mail_VipVisit OpenVisitLetter()
    {
        Assert.True(Host.RunUntil(() => Global.mailController.mailList.Any(m => m.type == Mail.Type.VIPVisit && !m.haveRead), 40f));
        Global.panel.ShowPanel((int)UIPanelController.Panel.House_Mailbox);
        // Two frames let the mailbox build its bars before one is clicked.
        GameScene.Frames(2);
        // Earlier visit letters can still be listed, so the bar is chosen by both its title and an
        // enabled haveReadImg.
        Global.mailController.mailBarList.First(b => b.titleText.text == "A visit from the lord" && b.haveReadImg.enabled).ClickBar();
        // cgType is indexed by the mail type's value minus one.
        var view = Global.mailController.cgType[(int)Mail.Type.VIPVisit - 1].GetComponent<Mail_VipVisit>();
        Assert.True(Host.RunUntil(() => view.titleText.text == "A visit from the lord", 2f));
        return view;
    }

    [Fact]
    public void TheAllowedInspectorScoresFiveAreasAndMailsTheResultsWithReputationAndPotions()
    {
        using var scene = MailTests.Open(30f);
        (scene.level.startingMeadLevel, scene.level.recipes[0], scene.level.recipeProb[0]) = (100, 3, 100);
        scene.level.inspectorAwardsBluePotion = scene.level.inspectorAwardsRedPotion = true;
        var details = scene.FindIn<ThirdPartyDetails>();
        // A curve with a single key at value 1 evaluates to 1 everywhere, so both six-month potion
        // curves give 1.
        details.sixMonthBlueCurve = details.sixMonthRedCurve = new AnimationCurve(new Keyframe(0f, 1f));
        scene.Start();
        var tavern = Global.tavern;
        (tavern.tnIF.text, tavern.sbIF.text) = ("Joe", "The Golden Mug");
        GameScene.Click(tavern.nameSetButton);
        OpenVisitLetter().BtnAllowVisit();
        Global.panel.HideAllPanels();
        float reputation = tavern.reputation;
        int blue = Global.research.bluePotion, red = Global.research.redPotion;

        Assert.True(Host.RunUntil(() => Global.mailController.mailList.Any(m => m.type == Mail.Type.InspectionResults), 300f));
        var results = Global.mailController.mailList.Single(m => m.type == Mail.Type.InspectionResults);
        // Five newline-ended scores with one decimal: the first anywhere from 1.0 to 5.9, then
        // 5.0, 5.0, 1.0 and 1.0.
        Assert.Matches(@"^[1-5]\.\d\n5\.0\n5\.0\n1\.0\n1\.0\n$", results.secondaryString);
        float gain = tavern.reputation - reputation;
        Assert.True(gain > 0f);
        // The letter states the gain rounded to a whole number, as F0 formats it.
        Assert.Contains("Your reputation increased by " + gain.ToString("F0") + ".", results.mainString);
        // With both award flags set, the allowed inspection adds one blue and one red potion.
        Assert.Equal((blue + 1, red + 1), (Global.research.bluePotion, Global.research.redPotion));
        // The inspector is expected to leave within 60 seconds, which clears currentAgent.
        Assert.True(Host.RunUntil(() => !Global.thirdParty.currentAgent, 60f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void RefusingTheLordsVisitThreeTimesCostsReputation()
    {
        using var scene = MailTests.Open(5f);
        scene.Start();
        float reputation = Global.tavern.reputation;
        for (int i = 0; i < 3; i++)
        {
            // Checked at the top of each pass, so the first two refusals must leave reputation
            // unchanged.
            Assert.Equal(reputation, Global.tavern.reputation);
            OpenVisitLetter().BtnDontAllowVisit();
            Global.panel.HideAllPanels();
        }
        // Only the third refusal costs reputation: 12 points.
        Assert.Equal(reputation - 12f, Global.tavern.reputation);
        Assert.False(Global.thirdParty.currentAgent);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ABardIsContractedFromTheMaestroListForItsCostAndLetGo()
    {
        using var scene = MailTests.Open(300f);
        (scene.level.probLocalGuest, scene.level.probBard, scene.level.bardMaestroProbability) = (0, 100, 100f);
        (scene.level.bardContractMonthMin, scene.level.bardContractMonthMax) = (2, 3);
        scene.Start();
        TavernRoundTests.HoldSignboardUntilOpen(scene);
        var bard = Global.guest.guestList.Single().GetComponent<AI_Maestro>();
        Global.panel.ShowPanel(3);
        Assert.True(Host.RunUntil(() => Global.panel.panels[3].interactable, 3f));
        Global.staffManager.SelectPanel(1);
        GameScene.Frames(3);
        var bar = Global.staffManager.mb.Single();
        Assert.Equal((bard.mName, "2 month contract", "Looking for"), (bar.barName.text, bar.contractText.text, bar.remText.text));
        // The contract cost is parsed from the bar's text, so the charge is checked against the
        // amount the player sees.
        int gold = Global.money.gold, cost = int.Parse(bar.contractAmount.text);

        GameScene.Click(bar.hireBtn.GetComponentInChildren<Button>());
        GameScene.Frames(3);
        // The guest list is read again after hiring and still holds a single maestro, now
        // contracted.
        var contracted = Global.guest.guestList.Single().GetComponent<AI_Maestro>();
        Assert.Equal(gold - cost, Global.money.gold);
        Assert.Equal(cost, Global.policy.thisMonth.masterContract);
        Assert.Equal((bard.mName, true, "2m 0d rem."), (contracted.mName, contracted.contracted, bar.remText.text));
        Assert.True(bar.fireBtn.activeSelf);

        Global.staffManager.SelectPanel(1);
        GameScene.Frames(3);
        GameScene.Click(bar.fireBtn.GetComponentInChildren<Button>());
        GameScene.Frames(3);
        Assert.False(contracted.contracted);
        // After the bard is let go, its asking amount is expected to be above what was paid, and
        // the list holds no bar.
        Assert.True(contracted.contractAmount > cost);
        Assert.Empty(Global.staffManager.mb);
        Assert.Empty(Host.errors);
    }
}
