/*
 * Level tests of the calendar, each building its own LevelScene, tuning the level before Start and
 * ending by requiring no logged errors. With 6-second months, the first checks what the end of
 * January leaves behind: the monthly report mail, hired staff, the loan's finance record and
 * repayment, gold and the rain effects. With half-second months, the second runs to the annual
 * report and checks that it pauses time, moves through its two panels on button clicks and then
 * resumes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CalendarTests
{
    [Fact]
    public void AMonthEndsWithTheReportMailStaffDraftFinanceRecordAndRepaymentWhileItRains()
    {
        using var scene = new LevelScene();
        var date = scene.loader.GetComponent<Date>();
        date.monthDuration = 6f;
        scene.level.levelStartingReputation = 100;
        scene.level.startingLoan = 2400;
        // No sun share and a rain probability of 100 make the month rainy; rainVariation 50 is the
        // emission rate checked on rainFX below.
        scene.level.sunToRainProportion = 0;
        scene.level.rainProbability = 100f;
        scene.level.isRain = true;
        scene.level.rainVariation = 50f;
        scene.level.maidenRarityMin = scene.level.bartenderRarityMin = scene.level.handymanRarityMin = scene.level.clerkRarityMin = 2;
        scene.level.maidenRarityMax = scene.level.bartenderRarityMax = scene.level.handymanRarityMax = scene.level.clerkRarityMax = 4;
        scene.Start();
        // remainingLoan dropping below 2400 marks the first repayment, which must come within 10
        // seconds.
        Assert.True(Host.RunUntil(() => Global.policy.remainingLoan < 2400, 10f));
        Assert.Equal(1, date.month);
        Global.panel.ShowPanel((int)UIPanelController.Panel.House_Mailbox);
        // Two frames let the mailbox build its mail bars before one is looked up by title.
        GameScene.Frames(2);
        Global.mailController.mailBarList.First(b => b.titleText.text == "Monthly Report - January").ClickBar();
        // cgType is indexed by mail type minus one.
        var view = Global.mailController.cgType[(int)Mail.Type.StatusReport - 1].GetComponent<Mail_StatusReport>();
        Assert.True(Host.RunUntil(() => view.titleText.text == "Monthly Report - January", 2f));
        Assert.Contains("No changes to staff this month.", view.contentText.text);
        Assert.All(new[] { Global.staffPanel.maiden, Global.staffPanel.bartender, Global.staffPanel.handyman, Global.staffPanel.receptionist }, Assert.NotEmpty);
        // One finance record holds the full 2400 loan, 100 has been repaid from it, and gold sits
        // 110 below the money the month started with.
        Assert.Equal(2400, Assert.Single(Global.policy.fr).loan);
        Assert.Equal(2400 - 100, Global.policy.remainingLoan);
        Assert.Equal(Global.policy.thisMonth.moneyStarted - 110, Global.money.gold);
        Assert.True(date.rainFX.emission.enabled);
        Assert.Equal(50f, date.rainFX.emission.rateOverTimeMultiplier);
        Assert.False(date.snowFX.emission.enabled);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheAnnualReportPausesTheGameShowsBothPanelsAndReturnsToIt()
    {
        using var scene = new LevelScene();
        var date = scene.loader.GetComponent<Date>();
        // Half-second months bring the annual report within the 20 seconds allowed below.
        date.monthDuration = 0.5f;
        scene.level.levelStartingReputation = 100;
        scene.Start();
        var report = Global.midGameReport;
        Assert.True(Host.RunUntil(() => report.firstPanel.GetBool("Show"), 20f));
        Assert.Equal(2, date.year);
        // Time is frozen with timeScale 0 and a near-zero fixedDeltaTime while the report's
        // CanvasGroup is fully shown.
        Assert.Equal((0f, 1e-5f, 1f), (Time.timeScale, Time.fixedDeltaTime, report.cg.alpha));
        // The first nine names must be the eight rival taverns plus the player's green NoName in
        // any order, since both sides are sorted before comparing.
        Assert.Equal(Enumerable.Range(1, 8).Select(i => "Rival Tavern " + i).Append("<color=#00ff00ff>NoName</color>").OrderBy(n => n), report.listName.Take(9).Select(t => t.text).OrderBy(n => n));
        // While paused, the commenced time must not move across 3 seconds of host time.
        float paused = date.ReturnCommencedTime();
        Host.Run(3f);
        Assert.Equal(paused, date.ReturnCommencedTime());
        GameScene.Click(report.firstPanel.GetComponentInChildren<Button>());
        Assert.True(Host.RunUntil(() => report.secondPanel.GetBool("Show"), 2f));
        Assert.Contains("Rival Tavern", report.richTavern.text);
        GameScene.Click(report.secondPanel.GetComponentInChildren<Button>());
        // Leaving the second panel ends the report, restores timeScale 1 and hides the
        // CanvasGroup; another second then moves the commenced time on.
        Assert.True(Host.RunUntil(() => !report.isMidReporting, 5f));
        Assert.Equal((1f, 0f), (Time.timeScale, report.cg.alpha));
        Host.Run(1f);
        Assert.True(date.ReturnCommencedTime() > paused);
        Assert.Empty(Host.errors);
    }
}
