/*
 * Exercises hiring and the staff panels: the monthly draft, hiring and dropping a new hire,
 * cancelling a hire for a refund, moving a staff member, the manager list, the quick panel's
 * actions, and month-end wages with a raise request. It also holds helpers that other test classes
 * call. OpenStage starts a stage with a far money goal, rarities 3 to 5 and perk 0 drafted at 100
 * percent. HireAndPlace hires a job's first candidate and drops it at a fixed spot. A left click
 * (ClickMouse(0)) drops or selects, and a right click picks up a staff member or cancels a carried
 * hire.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StaffTests
{
    [Fact]
    public void TheDraftFillsTheCandidatesEachMonthWithoutCarryingOldPerks()
    {
        // Uses 20 s months so a new draft arrives quickly.
        using var scene = OpenStage(20f);
        var panel = Global.staffPanel;
        // A filled draft has maidens with a positive wage and potential above 100.
        Assert.True(Host.RunUntil(() => panel.maiden.Count > 0 && panel.maiden.All(p => p.staffWage > 0 && p.staffPotential > 100), 2f));
        Host.Run(1f);
        Assert.All(panel.maiden, p => Assert.True(p.perks[0]));
        // A probability below zero means the next month's draft gives no candidate perk 0.
        Global.currentLevel.availablePerks[0].FreshHireProb = -1f;
        Host.Run(Global.date.monthDuration + 1f);
        Assert.NotEmpty(panel.maiden);
        Assert.All(panel.maiden, p => Assert.False(p.perks[0]));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AHiredStaffMemberIsPaidForCarriedDroppedAndStartsWorkOrCancelledForARefund()
    {
        using var scene = OpenStage();
        Host.Run(2f);
        int gold = Global.money.gold;
        OpenStaffPanel(0);
        int wage = int.Parse(Global.staffPanel.currentStaffWage.text);
        Global.staffPanel.HireCurrent();
        var maiden = Global.staff.currentAI;
        int price = gold - Global.money.gold;
        // The price lies between 90 percent of the shown wage and the wage itself. For example, a
        // wage of 50 charges 45 to 50, and the same amount is booked as this month's staffBonus.
        Assert.InRange(price, (int)(wage * 0.9f), wage);
        Assert.Equal(price, Global.policy.thisMonth.staffBonus);
        Assert.True(maiden.pickedUp);
        Host.Run(1f);
        // The drop spot (6, 0, 6) must match the hire's position to within 0.01.
        var spot = new Vector3(6f, 0f, 6f);
        LevelScene.Point(spot);
        LevelScene.ClickMouse(0);
        Assert.Null(Global.staff.currentAI);
        Assert.True(Vector3.Distance(spot, maiden.transform.position) < 0.01f);
        // The state reads "Picked up." just after the drop and "Just walking around" after 1.5 s.
        Assert.Equal("Picked up.", maiden.aState);
        Host.Run(1.5f);
        Assert.Equal("Just walking around", maiden.aState);
        Assert.Contains(maiden, Global.staff.staffList);

        OpenStaffPanel(0);
        gold = Global.money.gold;
        Global.staffPanel.HireCurrent();
        var cancelled = Global.staff.currentAI;
        price = gold - Global.money.gold;
        Host.Run(1f);
        LevelScene.ClickMouse(1);
        GameScene.Frames(3);
        // The refund is the wage times the date's return ratio, truncated. For example, wage 60
        // and ratio 0.5 give 30, so gold rises by 30 or 31 over the post-hire amount.
        int refund = (int)(cancelled.aWage * Global.date.ReturnWageRatio());
        Host.Run(1f);
        Assert.InRange(Global.money.gold - (gold - price), refund, refund + 1);
        // The cancelled hire is destroyed, leaving only the first maiden on staff.
        Assert.False(cancelled);
        Assert.Equal(new[] { maiden }, Global.staff.staffList);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AStaffMemberPickedUpAndDroppedKeepsItsMoodTirednessRaiseAndHistory()
    {
        using var scene = OpenStage(20f);
        var maiden = HireAndPlace(0);
        var ais = maiden.GetComponent<AI_staff>();
        maiden.happiness = 10f;
        // Happiness 10 leads to a raise request within 25 s.
        Assert.True(Host.RunUntil(() => ais.requestedForRaise, 25f));
        PointAt(maiden);
        maiden.tiredness = 30f;
        var (happiness, raise, history) = (maiden.happiness, ais.raiseAmount, maiden.history.ToArray());
        LevelScene.ClickMouse(1);
        var moved = Global.staff.currentAI;
        // Picking up yields a new object. The old one is destroyed after the drop, and the new one
        // must keep the tiredness, mood, raise and history.
        Assert.NotSame(maiden, moved);
        Host.Run(1f);
        LevelScene.ClickMouse(0);
        Host.Run(1.5f);
        Assert.False(maiden);
        Assert.Equal((30f, happiness, raise), (moved.tiredness, moved.happiness, moved.GetComponent<AI_staff>().raiseAmount));
        Assert.Equal(history, moved.history);
        Assert.Equal(new[] { moved }, Global.staff.staffList);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheManagerListKeepsOneFreshBarPerStaffMemberAndOpensItsQuickPanel()
    {
        using var scene = OpenStage();
        var maiden = HireAndPlace(0);
        var handyman = HireAndPlace(2);
        Global.panel.ShowPanel(3);
        GameScene.Frames(4);
        var bars = Global.staffManager.sb;
        // Bars follow hire order, and each shows the name and level.
        Assert.Equal(new[] { maiden, handyman }, bars.Select(b => b.ai));
        Assert.Equal(maiden.aName + " (Lv.1)", bars[0].nameText.text);
        maiden.tiredness = 40f;
        GameScene.Frames(6);
        // Tiredness 40 shows as "60%", which is 100 minus tiredness.
        Assert.Equal("60%", bars[0].staffTirednessText.text);

        bars[1].TransitionToQuick();
        Host.Run(1f);
        Assert.Same(handyman, Global.aiQuickPanel.currentStaff);
        Assert.Equal(handyman.aName, Global.aiQuickPanel.staffName.text);
        Assert.Equal(1f, Global.aiQuickPanel.staffPanelCG.alpha);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheQuickPanelGivesABonusARaiseTogglesAJobAndFiresTheStaffMember()
    {
        using var scene = OpenStage();
        var handyman = HireAndPlace(2);
        var ais = handyman.GetComponent<AI_staff>();
        PointAt(handyman);
        LevelScene.ClickMouse(0);
        Host.Run(1f);
        var quick = Global.aiQuickPanel;
        Assert.Same(handyman, quick.currentStaff);
        var (gold, happiness, wage, booked) = (Global.money.gold, handyman.happiness, handyman.aWage, Global.policy.thisMonth.staffBonus);
        quick.GiveBonusToStaff();
        // The bonus costs 10 gold and raises happiness. The raise adds 10 to the wage and charges
        // another 10, so staffBonus grows by 20.
        Assert.Equal(gold - 10, Global.money.gold);
        Assert.True(handyman.happiness > happiness);
        quick.RaiseStaffWage();
        Assert.Equal(wage + 10, handyman.aWage);
        Assert.Equal(gold - 20, Global.money.gold);
        Assert.Equal(booked + 20f, Global.policy.thisMonth.staffBonus);
        // Job 0 is cleaning. Toggling it clears p_clean and shows disable icon 0.
        quick.ToggleJob(0);
        Assert.False(ais.p_clean);
        Assert.True(quick.disableIcons[0].activeSelf);
        quick.FireStaff();
        // Firing removes the handyman from the list at once. The object itself is destroyed within
        // 60 s.
        Assert.DoesNotContain(handyman, Global.staff.staffList);
        Assert.True(Host.RunUntil(() => !handyman, 60f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void WagesArePaidAtMonthEndAndStoppingTrainingKeepsTheRaiseWait()
    {
        using var scene = OpenStage(20f);
        var maiden = HireAndPlace(0);
        var ais = maiden.GetComponent<AI_staff>();
        maiden.happiness = 10f;
        // The first finance record appears at the 20 s month end.
        Assert.True(Host.RunUntil(() => Global.policy.fr.Count > 0, 25f));
        GameScene.Frames(5);
        Assert.Equal(maiden.aWage, Global.policy.thisMonth.staffWage);
        // Gold falls by at least the wage from the month's starting money.
        Assert.True(Global.money.gold <= Global.policy.thisMonth.moneyStarted - maiden.aWage);
        Assert.True(ais.requestedForRaise);
        Assert.Contains(Global.mailController.mailList, m => m.type == Mail.Type.StaffRaise);

        PointAt(maiden);
        LevelScene.ClickMouse(0);
        Host.Run(1f);
        Global.aiQuickPanel.TrainPerk(2);
        Global.aiQuickPanel.StopPerkTraining();
        Assert.False(ais.trainForPerk);
        // Stopping training keeps remainingTime between 10 and 20 rather than resetting it.
        Assert.InRange(ais.remainingTime, 10f, 20f);
        Assert.Empty(Host.errors);
    }

    // The player points at a staff member once it walks into view.
    static void PointAt(AIController ai)
    {
        Vector3 body = new Vector3(0f, 0.9f, 0f);
        // Waits up to 30 s until the body's screen point is more than 100 pixels inside every edge
        // of the camera, so the click lands on the staff member.
        Assert.True(Host.RunUntil(() => Camera.main.WorldToScreenPoint(ai.transform.position + body) is var p && p.x > 100f && p.y > 100f && p.x < Camera.main.pixelWidth - 100f && p.y < Camera.main.pixelHeight - 100f, 30f));
        LevelScene.Point(ai.transform.position + body);
    }

    // The player hires the first candidate of a job (0 maiden, 1 bartender, 2 handyman, 3 receptionist) in the staff panel
    // and drops the new staff member on the lot's corner tile, off the lot for sale beside it.
    internal static AIController HireAndPlace(int job)
    {
        // Waits until receptionist candidates exist, so that every job's draft is filled before
        // hiring.
        Assert.True(Host.RunUntil(() => Global.staffPanel.receptionist.Count > 0, 3f));
        OpenStaffPanel(job);
        Global.staffPanel.HireCurrent();
        var hired = Global.staff.currentAI;
        Host.Run(1f);
        LevelScene.Point(new Vector3(0.8f, 0f, -0.8f));
        LevelScene.ClickMouse(0);
        // The drop must settle within 2 s. Another 1.5 s then lets the hire start walking.
        Assert.True(Host.RunUntil(() => hired.justDropped && !hired.pickedUp, 2f));
        Host.Run(1.5f);
        return hired;
    }

    // The player opens the staff panel on a job's candidates.
    static void OpenStaffPanel(int job)
    {
        Global.panel.ShowPanel(2);
        // A few frames pass between showing the panel and choosing a category, and again after,
        // before the panel is used.
        GameScene.Frames(3);
        Global.staffPanel.SelectStaffCategory(job);
        GameScene.Frames(3);
    }

    // A stage under way: a good name, a goal far off, three or four candidates a job in each draft, each drafted with perk 0.
    internal static LevelScene OpenStage(float monthDuration = 110f)
    {
        var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.level.isWinMoney = true;
        scene.level.winMoney = 1000000;
        scene.level.maidenRarityMin = scene.level.bartenderRarityMin = scene.level.handymanRarityMin = scene.level.clerkRarityMin = 3;
        scene.level.maidenRarityMax = scene.level.bartenderRarityMax = scene.level.handymanRarityMax = scene.level.clerkRarityMax = 5;
        // Sets the scene's month length before Start. The default of 110 s keeps month ends out of
        // short tests.
        scene.FindIn<Date>().monthDuration = monthDuration;
        scene.level.availablePerks.Add(new LevelPerks { perk = 0, FreshHireProb = 100f });
        scene.Start();
        return scene;
    }
}
