using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MailTests
{
    [Fact]
    public void AGroupReservationIsReadFromItsBarItsYesBringsTheGroupAndDeletedMailLeavesTheBox()
    {
        // A 1000-second month keeps the month from ending during the test.
        using var scene = Open(1000f);
        foreach (int wait in new[] { 20, 25 })
            scene.level.emergencies.Add(new Emergency { aiClass = AI_guest.AIClass.localGuest, emergencyType = Level.EmergencyType.Once, num = 3, secNum = wait });
        // The mail title takes its group name from typeNames; a localGuest reservation reads
        // "Locals".
        scene.FindIn<EmergencyControl>().typeNames = new[] { "Guests", "Locals" };
        scene.Start();
        TavernRoundTests.HoldSignboardUntilOpen(scene);
        var mails = Global.mailController;
        Assert.True(Host.RunUntil(() => mails.mailList.Count(m => m.type == Mail.Type.Emergency) == 2, 50f));
        // Three unread: the two reservations and the opening letter. Reading one drops the count
        // to 2.
        Assert.Equal("3", mails.iconText.text);

        var reservation = Read<Mail_Emergency>(mails.mailList.First(m => m.type == Mail.Type.Emergency));
        // The group size is read from the emergency itself, which is what the mail text and
        // visitor count use.
        int group = reservation.emergency.currentNum;
        Assert.Equal(("Group Reservation (Locals)", "I would like to make a group reservation for " + group + " Locals"), (reservation.titleText.text, reservation.contentText.text));
        Assert.Equal("2", mails.iconText.text);
        int visitors = Global.statistics.visitors;
        reservation.YesToEmergency();
        Close();
        Assert.True(Host.RunUntil(() => Global.statistics.visitors >= visitors + group, 20f));
        Read<Mail_Emergency>(mails.mailList.Single(m => m.type == Mail.Type.Emergency)).NoToEmergency();
        Assert.True(Host.RunUntil(() => !mails.busy, 3f));
        // Answering either yes or no removes a reservation, leaving only the letter.
        Assert.Equal(Mail.Type.Letter, mails.mailList.Single().type);
        Bar(mails.mailList.Single()).DeleteMailThroughBar();
        // Deleting the last mail empties both lists and hides the mailbox icon.
        Assert.True(Host.RunUntil(() => mails.mailList.Count == 0 && mails.mailBarList.Count == 0 && !mails.iconObj.activeSelf, 3f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AStaffRaiseMailGivesTheRaiseOrFiresWhoAskedForIt()
    {
        using var scene = StaffTests.OpenStage(20f);
        var asking = new[] { StaffTests.HireAndPlace(0), StaffTests.HireAndPlace(2) };
        // Low happiness makes both hired staff ask for a raise.
        foreach (var ai in asking) ai.happiness = 10f;
        var mails = Global.mailController;
        Assert.True(Host.RunUntil(() => mails.mailList.Count(m => m.type == Mail.Type.StaffRaise) == 2, 25f));
        var mail = mails.mailList.First(m => m.type == Mail.Type.StaffRaise);
        var (raised, wage) = (mail.targetAI, mail.targetAI.aWage);
        var view = Read<Mail_StaffRaise>(mail);
        // The mail shows the asker's name and the wage after the raise: current wage plus
        // intAmount.
        Assert.Equal((raised.aName, (wage + mail.intAmount).ToString()), (view.fromText.text, view.newWageText.text));
        view.BtnGiveRaise();
        Assert.Equal(wage + mail.intAmount, raised.aWage);
        // Recorded to show that refusing the other raise leaves this worker's time untouched.
        float left = raised.GetComponent<AI_staff>().remainingTime;
        Assert.True(Host.RunUntil(() => !mails.mailList.Contains(mail), 3f));

        mail = mails.mailList.Single(m => m.type == Mail.Type.StaffRaise);
        var refused = mail.targetAI;
        Read<Mail_StaffRaise>(mail).BtnNoRaise();
        Close();
        // Refusing fires the asker at once; only the raised worker stays on staff.
        Assert.Equal(new[] { raised }, Global.staff.staffList);
        // The fired worker's object is destroyed, so Unity's bool check reads false.
        Assert.True(Host.RunUntil(() => !refused && !mails.mailList.Contains(mail), 60f));
        Assert.Equal(left, raised.GetComponent<AI_staff>().remainingTime);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void DeletingAVipVisitMailRefusesTheVisit()
    {
        using var scene = Open(5f);
        scene.Start();
        var mails = Global.mailController;
        Assert.True(Host.RunUntil(() => mails.mailList.Any(m => m.type == Mail.Type.VIPVisit), 15f));
        Bar(mails.mailList.Single(m => m.type == Mail.Type.VIPVisit)).DeleteMailThroughBar();
        Assert.True(Host.RunUntil(() => mails.mailList.All(m => m.type != Mail.Type.VIPVisit), 3f));
        // Deleting a VIP visit mail counts as one refusal.
        Assert.Equal(1, Global.thirdParty.refusals);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ScamMailsChargeOrPayTheirOwnScam()
    {
        using var scene = Open(40f);
        var scams = scene.FindIn<ScamController>().scamList;
        // Only these four scams can be sent.
        scams.Clear();
        // Only the three scams with eventDelay 0 are expected to arrive; this one is not among
        // them.
        scams.Add(new Scam { scamType = Scam.Type.spam, eventDelay = 9, eventMoney = 100, titleString = "Guild dues" });
        scams.Add(new Scam { scamType = Scam.Type.spam, eventDelay = 0, eventMoney = 300, titleString = "Roof repairs", buttonString = "Pay" });
        scams.Add(new Scam { scamType = Scam.Type.reward, eventDelay = 0, goldReward = 200, reputationCost = 5, titleString = "Lucky draw", yesMessage = "Here is your prize." });
        scams.Add(new Scam { scamType = Scam.Type.reward, eventDelay = 0, goldCost = 50, titleString = "Charity", noMessage = "Suit yourself." });
        scene.Start();
        var mails = Global.mailController;
        Assert.True(Host.RunUntil(() => mails.mailList.Count(m => m.type == Mail.Type.StraightScam || m.type == Mail.Type.RewardScam) == 3, 45f));
        var queued = Global.quickMsgController.qm;

        var straight = Read<Mail_StraightScam>(mails.mailList.Single(m => m.type == Mail.Type.StraightScam));
        Assert.Equal("Pay", straight.buttonText.text);
        var (gold, misc) = (Global.money.gold, Global.policy.thisMonth.misc);
        straight.AcceptScam();
        // The paid amount is booked as this month's misc expense.
        Assert.Equal((gold - 300, misc + 300), (Global.money.gold, Global.policy.thisMonth.misc));

        float reputation = Global.tavern.reputation;
        Read<Mail_RewardScam>(mails.mailList.Single(m => m.titleString == "Lucky draw")).SayYesToScam();
        // The changes add up: -300 from the straight scam, +200 prize, so 100 below the start, and
        // reputation drops by 5.
        Assert.Equal((gold - 100, reputation - 5f), (Global.money.gold, Global.tavern.reputation));
        Assert.Contains(queued, q => q.textContent == "Here is your prize.");
        Read<Mail_RewardScam>(mails.mailList.Single(m => m.titleString == "Charity")).SayNoToScam();
        // Saying no costs nothing, so goldCost is not charged.
        Assert.Equal(gold - 100, Global.money.gold);
        Assert.Contains(queued, q => q.textContent == "Suit yourself.");
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void QuickMessagesAreShownOneAtATimeOnTheFreeBars()
    {
        using var scene = Open(1000f);
        scene.Start();
        var quick = Global.quickMsgController;
        Host.Run(5f);
        // The free bars are counted so the test can check they all return once the messages are
        // gone.
        int bars = quick.mbDisabled.Count;
        foreach (var text in new[] { "First", "Second", "Third" }) quick.AddMsg(new QuickMsg { colorRef = 1, textContent = text });
        Assert.True(Host.RunUntil(() => quick.mb.Count == 1, 2f));
        // One message is shown while the other two wait in the queue.
        Assert.Equal(("First", 2), (quick.mb[0].msgText.text, quick.qm.Count));
        Assert.True(Host.RunUntil(() => quick.mb.Count == 3, 4f));
        Assert.Equal(new[] { "First", "Second", "Third" }, quick.mb.Select(b => b.msgText.text));
        Assert.True(Host.RunUntil(() => quick.mb.Count == 0, 25f));
        Assert.Equal(bars, quick.mbDisabled.Count);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheHelperWarnsOfMissingHandymanAndReceptionistLowMoneyAndLowReputation()
    {
        using var scene = Open(1000f);
        Global.currentDifficulty = 4;
        (scene.level.levelStartingGold, scene.level.levelStartingReputation, scene.level.winReputation) = (1000, 90, 500);
        var center = scene.loader.GetComponent<MessageCenter>();
        scene.Start();
        ItemTests.PlaceItem(2, scene.grid[4, 4]);
        var seen = new HashSet<string>();
        // The pattern always matches, so every sampled helper text is recorded; the check runs
        // every 0.1 seconds.
        Assert.True(Host.RunUntil(() => seen.Add(Global.helper.boxText.text) is var _ && seen.IsSupersetOf(new[] { center.handyman, center.receptionist, center.criticalMoney, center.lowReputation }), 200f, 0.1f));
        Assert.Empty(Host.errors);
    }

    // Guests queue at a bar that nobody tends; a minute on, the helper says the bar's queue is long.
    [Fact]
    public void TheHelperWarnsOfALongBarQueue()
    {
        using var scene = GuestTests.OpenTavern(s =>
        {
            s.level.attLocalGuests[1] = true;
            (s.level.minSpawn, s.level.maxSpawn, s.level.guestCritical) = (2f, 2f, 10);
        });
        ItemTests.PlaceItem(1, scene.grid[4, 4]);
        Assert.True(Host.RunUntil(() => Global.helper.boxText.text == Global.messageCenter.barQ, 200f, 0.1f));
        Assert.True(Global.aiQueue.barQueue.Count > 5);
        Assert.Empty(Host.errors);
    }

    // The player opens the mailbox and clicks the mail's bar; its view slides in.
    static T Read<T>(Mail mail) where T : Component
    {
        var mails = Global.mailController;
        Bar(mail).ClickBar();
        Assert.True(Host.RunUntil(() => mails.currentSelectedMail == mail && !mails.busy, 3f));
        // cgType is indexed from the first mail type, so the view for type n sits at n - 1.
        return mails.cgType[(int)mail.type - 1].GetComponent<T>();
    }

    // The player closes the mailbox and the game runs on.
    static void Close()
    {
        Global.panel.HideAllPanels();
        GameScene.Frames(1);
    }

    // The mail's bar in the opened mailbox.
    static MailBar Bar(Mail mail)
    {
        var mails = Global.mailController;
        Global.panel.ShowPanel((int)UIPanelController.Panel.House_Mailbox);
        // Two frames let the opened mailbox build its bars.
        GameScene.Frames(2);
        // Magazines get no bar, so the bar index is the mail's position among non-magazine mails.
        return mails.mailBarList[mails.mailList.Where(m => m.type != Mail.Type.Magazine).ToList().IndexOf(mail)];
    }

    internal static LevelScene Open(float monthDuration)
    {
        var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.level.isWinMoney = true;
        // The money goal is out of reach, so the stage is never won during a test.
        scene.level.winMoney = 1000000;
        scene.FindIn<Date>().monthDuration = monthDuration;
        return scene;
    }
}
