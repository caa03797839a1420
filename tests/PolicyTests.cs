/*
 * Each xUnit test configures a LevelScene through Stage, starts it, and then drives the game
 * through Global controllers: money, policy, mail, magazines and scams. Simulated time is advanced
 * with Host.Run, Host.RunUntil and GameScene.Frames, and the tests assert on both game state and
 * the UI text that mirrors it. Level fields are always set before scene.Start(), so the stage
 * begins with them. Each test ends by checking that Host.errors stayed empty, so a logged error
 * fails an otherwise passing test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PolicyTests
{
    [Fact]
    public void GoldBelowZeroBringsTheLordsOneBailOutAndTheOutOfMoneyBuffCostsReputationWhileInDebt()
    {
        using var scene = Stage();
        scene.level.oneTimeFinancialBailOut = true;
        scene.level.financialBailOutAmount = 3000;
        scene.level.bailOutLetterFromLord = "Spend it wisely.";
        scene.Start();
        var money = Global.money;
        // Removing the whole balance plus 1,000 leaves -1,000, so the 3,000 bail-out lands the
        // balance on exactly 2,000.
        money.RemoveGold(money.gold + 1000);
        Assert.Equal(2000, money.gold);
        // The letter is signed "Lord", and its body is the level's bailOutLetterFromLord text.
        var letter = Assert.Single(Global.mailController.mailList, m => m.titleString == "I am bailing you out.");
        Assert.Equal(("Lord", "Spend it wisely."), (letter.fromString, letter.mainString));
        Assert.Contains(Global.quickMsgController.qm, m => m.textContent == "Lord has sent you a one time 3000 Gold to bail you out.");
        // Two seconds let the gold label refresh. Reputation has already fallen from Stage's 100
        // to 90, even though the balance is positive again.
        Host.Run(2f);
        Assert.Equal("2,000", money.goldText.text);
        Assert.Equal(90f, Global.tavern.reputation);

        money.RemoveGold(2500);
        Assert.Equal(-500, money.gold);
        Assert.Single(Global.mailController.mailList, m => m.titleString == "I am bailing you out.");
        // Nine seconds spent in debt take another 10 reputation, from 90 to 80.
        Host.Run(9f);
        Assert.Equal(80f, Global.tavern.reputation);
        // -500 + 1,000 = 500 ends the debt. Over the next 10 seconds reputation holds at 80, and
        // the buff at index 6 is faded out.
        money.AddGold(1000);
        Host.Run(10f);
        Assert.Equal(80f, Global.tavern.reputation);
        Assert.Equal(0f, Global.buffController.buffs[6].cg.alpha);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ThePriceBoxesAndToleranceSlidersSetThePolicyTheTabsShow()
    {
        using var scene = Stage();
        scene.Start();
        var policy = Global.policy;
        // Panel 5 is the policy panel. The three frames let its boxes write their default values
        // into their labels.
        Global.panel.ShowPanel(5);
        GameScene.Frames(3);
        // Defaults: liquor fee 10G, food fee 30G, maiden tolerance 50%, no loan taken, and 10%
        // monthly interest on the relaxed difficulty that Stage picks.
        Assert.Equal(("10G", "30G", "50%"), (policy._liquor.showText.text, policy._food.showText.text, policy.maidenSlider.GetComponent<SliderPolicy>().showText.text));
        Assert.Equal(("0 Gold", "10.0% p.m."), (policy._total.text, policy._ir.text));

        policy._liquor.Inc();
        // Holding LeftShift makes the step bigger: one Dec takes the food fee from 30 to 20.
        // Without Shift, the liquor Inc moves its fee by 1, from 10 to 11.
        Input.SetKey(KeyCode.LeftShift, true);
        policy._food.Dec();
        Input.SetKey(KeyCode.LeftShift, false);
        policy._entryFee.Dec();
        // The slider value is scaled by 5, so 16 gives a maiden tolerance of 80%.
        policy.maidenSlider.value = 16;
        Assert.Equal((11, 20, 0, 80f), (policy.liquorFee, policy.foodFee, policy.entryFee, policy.maidenTolerance));
        Assert.Equal(("11G", "20G", "0G", "80%"), (policy._liquor.showText.text, policy._food.showText.text, policy._entryFee.showText.text, policy.maidenSlider.GetComponent<SliderPolicy>().showText.text));

        // Tab 1 is the finance tab: panel 0 hides and panel 1 shows. Its third column ends with
        // the current gold in comma format.
        policy.SelectPanel(1);
        Assert.Equal((0f, 1f), (policy.panels[0].alpha, policy.panels[1].alpha));
        Assert.Equal("January", policy.dateText[2].text);
        Assert.EndsWith(Global.money.ToStringComma(Global.money.gold), policy.textLine[2].text);
        // Going back to tab 0 keeps the values already set, and the box and slider show them
        // again.
        policy.SelectPanel(0);
        Assert.Equal((11, 80f), (policy._liquor.currentValue, policy.maidenSlider.value * 5));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void LoansAddGoldLessTheFeePayBackAndAreRepaidMonthlyWithInterestUntilPaidOff()
    {
        using var scene = Stage(3f);
        scene.level.startingLoan = 2400;
        scene.Start();
        var policy = Global.policy;
        int gold = Global.money.gold;
        // The loan adds 1,900 gold and brings the debt to 4,400, with a monthly repayment of 201
        // shown.
        policy.ApplyForLoan();
        Assert.Equal((gold + 1900, 4400), (Global.money.gold, policy.remainingLoan));
        Assert.Equal(("4,400 Gold", "201 Gold"), (policy._total.text, policy._mr.text));
        // Each payback costs 2,100 gold and takes 2,000 off the debt: 1,900 - 4,200 = -2,300
        // against the starting gold, and 4,400 - 4,000 = 400 left.
        policy.PayBackLoan();
        policy.PayBackLoan();
        Assert.Equal((gold - 2300, 400, "400 Gold"), (Global.money.gold, policy.remainingLoan, policy._remaining.text));

        Assert.True(Host.RunUntil(() => Global.date.month == 4, 15f));
        // Five frames let the month-end bookkeeping finish before the reports are read.
        GameScene.Frames(5);
        // The reports after the first record interest of 201, 201 and a final 34, which clears the
        // debt. In all, 436 leaves gold at -2,300 - 436 = -2,736 against the start.
        Assert.Equal(new[] { 201f, 201f, 34f }, policy.fr.Skip(1).Select(r => r.loanInterest));
        Assert.Equal((gold - 2736, 0, 0), (Global.money.gold, policy.remainingLoan, policy.totalLoan));
        Assert.Equal(("0 Gold", "0 Gold"), (policy._remaining.text, policy._mr.text));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheFinanceTabAndMonthlyReportShowEachMonthsIncomeAndExpensesByKind()
    {
        using var scene = Stage(10f);
        scene.Start();
        var policy = Global.policy;
        policy.ApplyForLoan();
        // The item is placed after the loan and before January ends, so both appear in January's
        // column.
        ItemTests.PlaceItem(0, scene.grid[2, 2]);
        float started = policy.thisMonth.moneyStarted;
        Assert.True(Host.RunUntil(() => Global.date.month == 2, 25f));
        GameScene.Frames(5);

        Global.panel.ShowPanel(5);
        GameScene.Frames(3);
        policy.SelectPanel(1);
        // Each finance column is multi-line text. The fixed indices below pick single lines from
        // it, so any change in the line layout moves them.
        var (january, february) = (policy.textLine[0].text.Split('\n'), policy.textLine[1].text.Split('\n'));
        Assert.Equal(("January", "February", "March"), (policy.dateText[0].text, policy.dateText[1].text, policy.dateText[2].text));
        // January shows the 2,000 lines and the 100 lines, and its last line is the gold the month
        // started with.
        Assert.Equal(("</size>2,000", "2,000", "100", "100"), (january[11], january[15], january[18], january[27]));
        Assert.Equal("</size>" + Global.money.ToStringComma(started), january[29]);
        // February has no income and 91 spent, so its net is -91 and its closing line is its
        // starting gold minus 91.
        Assert.Equal(("</size>91", "91", "-91"), (february[24], february[27], february[30]));
        Assert.Equal("</size>" + Global.money.ToStringComma(policy.fr[1].moneyStarted - 91), february[32]);
        // Exactly one status report has arrived by February. Its text starts with the month's
        // visitors, income and spending.
        var report = Assert.Single(Global.mailController.mailList, m => m.type == Mail.Type.StatusReport);
        Assert.StartsWith("Total visitors this month: 0\nTotal monthly income: 0 Gold\nTotal monthly expenditure: 91 Gold", report.mainString);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void SubscribedMagazinesArriveAfterFourMonthsAndOneIsUnsubscribedFromItsIssue()
    {
        // With six-second months, the two magazines are expected within the 70-second limit,
        // landing between months 4 and 11.
        using var scene = Stage(6f);
        scene.Start();
        var magazines = Global.magazineController;
        Assert.True(Host.RunUntil(() => Global.mailController.mailList.Count(m => m.type == Mail.Type.Magazine) == 2, 70f));
        Assert.InRange(Global.date.month, 4, 11);
        Assert.Equal(new[] { true, true }, magazines.subscribed);
        var digest = Global.mailController.mailList.Single(m => m.titleString == "The Innkeeper's Digest Vol. 1");
        Assert.Equal(("The Innkeeper's Digest Editor", "The Innkeeper's Digest, volume 1."), (digest.fromString, digest.mainString));

        // SetArchiveOrMail(1) is called before the mailbox (panel 4) opens, so the issue's bar is
        // listed there.
        Global.mailController.SetArchiveOrMail(1);
        Global.panel.ShowPanel(4);
        GameScene.Frames(3);
        Global.mailController.mailBarList.Single(b => b.titleText.text == digest.titleString).ClickBar();
        // Views in cgType are indexed by the mail type's value minus one.
        var view = Global.mailController.cgType[(int)Mail.Type.Magazine - 1].GetComponent<Mail_Magazine>();
        // The view counts as open once it shows the issue's title and the mail controller is no
        // longer busy. Unsubscribe is only called after that.
        Assert.True(Host.RunUntil(() => view.titleText.text == digest.titleString && !Global.mailController.busy, 2f));
        view.Unsubscribe();
        Assert.True(Host.RunUntil(() => !Global.mailController.mailList.Contains(digest), 2f));
        Assert.Equal(new[] { false, true }, magazines.subscribed);
        Assert.Contains(Global.mailController.mailList, m => m.type == Mail.Type.Letter && m.mainString == "Sorry to see you go.");
        Global.panel.ShowPanel(5);
        GameScene.Frames(3);
        // The policy panel's first subscription row hides its toggle and names volume 2 as the
        // next issue.
        Assert.Equal((false, "The Innkeeper's Digest Vol. 2"), (Global.policy.sub[0].toggleObj.activeSelf, "The Innkeeper's Digest" + Global.policy.sub[0].volText.text));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AScamArrivesAtItsMonthsEndAndAcceptingItCostsItsGold()
    {
        using var scene = Stage(5f);
        // The scam is added before Start, so the controller sees it from the first month.
        // eventDelay 1 and eventMoney 500 set when it comes due and what it costs.
        scene.FindIn<ScamController>().scamList.Add(new Scam { scamType = Scam.Type.spam, eventDelay = 1, fromString = "A Prince", titleString = "A castle for you",
            mainString = "Send a small fee.", buttonString = "Pay the fee", eventMoney = 500 });
        scene.Start();
        Assert.True(Host.RunUntil(() => Global.date.month == 1, 10f));
        // By month 1 the scam is flagged done. Its mail can still take until the month's end to
        // arrive.
        Assert.True(Global.scamController.scamList[0].scamDone);
        Assert.True(Host.RunUntil(() => Global.mailController.mailList.Any(m => m.type == Mail.Type.StraightScam), 35f));
        Global.panel.ShowPanel(4);
        GameScene.Frames(3);
        Global.mailController.mailBarList.Single(b => b.titleText.text == "A castle for you").ClickBar();
        var view = Global.mailController.cgType[(int)Mail.Type.StraightScam - 1].GetComponent<Mail_StraightScam>();
        Assert.True(Host.RunUntil(() => view.titleText.text == "A castle for you" && !Global.mailController.busy, 2f));
        Assert.Equal(("A Prince", "Pay the fee"), (view.fromText.text, view.buttonText.text));
        int gold = Global.money.gold;
        float misc = Global.policy.thisMonth.misc;
        // Accepting takes the 500 from gold and books it under this month's miscellaneous
        // spending.
        view.AcceptScam();
        Assert.Equal((gold - 500, misc + 500), (Global.money.gold, Global.policy.thisMonth.misc));
        Assert.Empty(Host.errors);
    }

    // A stage under way with a goal far off, on the relaxed difficulty (a 10% loan interest).
    static LevelScene Stage(float monthDuration = 110f)
    {
        // The 110-second default month keeps month-ends out of any test that does not pass a
        // shorter one.
        var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.level.isWinMoney = true;
        scene.level.winMoney = 1000000;
        scene.FindIn<Date>().monthDuration = monthDuration;
        // Global.currentDifficulty is static, so it is set for every stage rather than left at
        // whatever an earlier test chose.
        Global.currentDifficulty = 0;
        return scene;
    }
}
