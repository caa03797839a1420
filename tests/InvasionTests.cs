/*
 * Plays goblin invasions and champions on a running stage through xUnit facts. Band builds a
 * one-goblin threat whose reply letters carry titles naming the choice, so each answer can be told
 * from the mailbox alone. Stage adds bands and champions to their controllers before Start, and
 * OpenThreat walks the mailbox UI to a band's threat. ClickChampionBar presses a button on the
 * single champion bar, and DropGoblin starts a goblin spawn without any mail. Each fact finishes
 * by requiring no logged errors.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InvasionTests
{
    // A band that threatens the tavern in the first month, its letters titled by what it answers.
    static EnemyProfile Band(string name) => new EnemyProfile
    {
        enemyType = EnemyController.EnemyType.Goblin, number = 1, isOnce = true, mailFrom = name, mailTitle = { "Threat from " + name }, mailContents = { "Gold or we come." },
        mailIgnoreTitle_A = name + " ignored", mailProvokeTitle_A = name + " provoked A", mailProvokeTitle_B = name + " provoked B", mailRejectTitle_A = name + " rejected A",
        mailRejectTitle_B = name + " rejected B", mailStallTitle_A = name + " stalled", mailAcceptTitle_A = name + " accepted"
    };

    // A stage under way with the bands and champions given.
    static LevelScene Stage(EnemyProfile[] bands, params ChampionProfile[] champions)
    {
        var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.level.isWinMoney = true;
        scene.level.winMoney = 1000000;
        // Twenty-second months make the monthly threats and replies come within the facts' time
        // limits.
        scene.FindIn<Date>().monthDuration = 20f;
        // Bands and champions are added before Start so that the stage sees them from the first
        // month.
        scene.FindIn<EnemyController>().list.AddRange(bands);
        scene.FindIn<ChampionController>().list.AddRange(champions);
        scene.Start();
        return scene;
    }

    // The player opens a band's threat in the mailbox.
    static Mail_Invader OpenThreat(string name)
    {
        // Waits for the invasion mail from this band, then opens the mailbox and clicks the bar
        // whose title matches that band's threat.
        Assert.True(Host.RunUntil(() => Global.mailController.mailList.Any(m => m.fromString == name && m.type == Mail.Type.Invasion), 80f, 0.1f));
        Global.panel.ShowPanel((int)UIPanelController.Panel.House_Mailbox);
        GameScene.Frames(2);
        Global.mailController.mailBarList.Single(b => b.titleText.text == "Threat from " + name).ClickBar();
        // cgType is indexed by the mail type minus one.
        var view = Global.mailController.cgType[(int)Mail.Type.Invasion - 1];
        // The view counts as open only once it is interactable and shows the right sender, as an
        // earlier threat's view could still be on screen.
        Assert.True(Host.RunUntil(() => view.interactable && view.GetComponent<Mail_Invader>().fromText.text == name, 2f));
        return view.GetComponent<Mail_Invader>();
    }

    /// <summary>
    /// Letter is true when a plain letter with this exact title is in the mail list.
    /// </summary>
    static bool Letter(string title) => Global.mailController.mailList.Any(m => m.type == Mail.Type.Letter && m.titleString == title);

    [Fact]
    public void AnIgnoredThreatBringsAnotherLetterAndAGoblinUnderItsHealthBar()
    {
        using var scene = Stage(new[] { Band("Grak") });
        var threat = OpenThreat("Grak");
        Assert.Equal(("Threat from Grak", "Gold or we come."), (threat.titleText.text, threat.contentText.text));
        Assert.Equal("*34% chance to scare invaders off.", threat.btnProvokeText.text);
        Assert.Equal("19% chance to scare invaders off.", threat.btnRejectText.text);
        Global.panel.HideAllPanels();

        // Closing the threat without choosing counts as ignoring it, which later brings the band's
        // ignore letter.
        Assert.True(Host.RunUntil(() => Letter("Grak ignored"), 30f, 0.1f));
        Assert.True(Host.RunUntil(() => Global.enemyManager.enemyList.Count == 1, 80f, 0.1f));
        var goblin = Global.enemyManager.enemyList[0];
        Assert.True(Global.enemyManager.midInvasion);
        GameScene.Frames(2);
        // Two frames after the spawn the goblin's health bar is fully visible and full.
        Assert.Equal((1f, 1f), (goblin.ai.ib.cg.alpha, goblin.ai.ib.fill.fillAmount));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void EachChoiceOfTheThreatIsAnsweredByItsLetterAndTheAngeredBandsDropIn()
    {
        var choices = new[] { "Provoke", "Reject", "Stall", "Accept" };
        var names = new[] { "Grak", "Snik", "Bolg", "Muk" };
        using var scene = Stage(names.Select(Band).ToArray());
        // Months long enough that no threat is ignored before the player gets to it.
        Global.date.monthDuration = 60f;
        // Band i is answered with choice i, so Grak is provoked, Snik rejected, Bolg stalled and
        // Muk accepted.
        for (int i = 0; i < 4; i++)
        {
            GameScene.Click(OpenThreat(names[i]).GetComponentsInChildren<Button>().Single(b => b.name == choices[i]));
            // Each choice sets progress to its own value: Provoke 2, Reject 3, Stall 4 and Accept
            // 5.
            Assert.Equal((EnemyProfile.Progress)(i + 2), Global.enemyController.list[i].progress);
            Global.panel.HideAllPanels();
        }
        Assert.True(Host.RunUntil(() => Letter("Bolg stalled") && Letter("Muk accepted") && (Letter("Grak provoked A") || Letter("Grak provoked B")) && (Letter("Snik rejected A") || Letter("Snik rejected B")), 30f, 0.1f));
        // Only the B replies to provoking and rejecting lead to a drop, so 0, 1 or 2 goblins are
        // expected.
        int angered = new[] { "Grak provoked B", "Snik rejected B" }.Count(Letter);
        Assert.True(Host.RunUntil(() => Global.enemyManager.enemyList.Count == angered, 80f, 0.1f));
        // Ten more seconds check that no other band drops in and that every spawn sequencer has
        // been removed.
        Host.Run(10f, 0.1f);
        Assert.Equal(angered, Global.enemyManager.enemyList.Count);
        Assert.Empty(Object.FindObjectsOfType<EnemySpawnSequencer>());
        Assert.Empty(Host.errors);
    }

    static ChampionProfile Champion(ChampionController.ChampType type, int hp, int dp, params ChampionProfile.Skill[] skills)
    {
        // Every champion built here is the same apart from type, hp, defence and skills; the 500
        // contract fee is what hiring costs.
        var champion = new ChampionProfile { champName = "Sera", champType = type, contractFee = 500, appeared = true, maxHp = hp, attackPoint = 10, defencePoint = dp };
        champion.champSkills.AddRange(skills);
        return champion;
    }

    // The player opens the champions in the manager list and clicks a button of the champion's bar.
    static ChampionBar ClickChampionBar(string button)
    {
        // Waits for panel 3 to be interactable before selecting the champion tab, since clicks on
        // a panel that is still fading are not reliable.
        Global.panel.ShowPanel(3);
        Assert.True(Host.RunUntil(() => Global.panel.panels[3].interactable, 2f));
        Global.staffManager.SelectPanel(2);
        GameScene.Frames(2);
        // Single relies on the stage having exactly one champion.
        var bar = Global.staffManager.cb.Single();
        // Passing true also finds buttons on inactive objects, since the bar hides whichever of
        // hire or fire does not apply.
        GameScene.Click(bar.GetComponentsInChildren<Button>(true).Single(b => b.name == button));
        GameScene.Frames(2);
        Global.panel.HideAllPanels();
        return bar;
    }

    // A goblin band drops in: its chute lands on a table, or on a free tile.
    static AI_Enemy DropGoblin(float stay = 120f)
    {
        var sequencer = Global.enemyManager.enemyObj[(int)EnemyController.EnemyType.Goblin].GetComponent<EnemySpawnSequencer>();
        // The stay is set on the sequencer's enemy object before the spawn starts, so the goblin
        // it drops stays that long.
        sequencer.enemyObj.GetComponent<AI_Enemy>().duration = stay;
        // The spawn runs as a coroutine on the enemy manager, the same path a threat uses, without
        // going through the mail.
        Global.enemyManager.StartCoroutine(Global.enemyManager.SpawnEnemy(Band("Grak")));
        Assert.True(Host.RunUntil(() => Global.enemyManager.enemyList.Count == 1, 50f, 0.1f));
        return Global.enemyManager.enemyList[0];
    }

    [Fact]
    public void AGoblinFellsAChampionBreaksTheTableAndLeaves()
    {
        // A champion with 10 hp and no defence falls quickly to the goblin.
        var champion = Champion(ChampionController.ChampType.Assassin, 10, 0);
        using var scene = Stage(new EnemyProfile[0], champion);
        ClickChampionBar("Hire");
        var table = ItemTests.PlaceItem(0, scene.grid[2, 2]);
        // Five seconds let the hired champion arrive before the goblin drops.
        Host.Run(5f, 0.1f);
        var goblin = DropGoblin(30f);

        Assert.True(Host.RunUntil(() => champion.state == ChampionProfile.State.Dead, 30f, 0.1f));
        // After the champion dies the goblin attacks the table until it is destroyed, then leaves
        // within its 30 second stay.
        Assert.True(Host.RunUntil(() => table.hp < table.hpMax, 30f, 0.1f));
        Assert.True(Host.RunUntil(() => table == null, 30f, 0.1f));
        Assert.True(Host.RunUntil(() => goblin == null, 60f, 0.1f));
        Assert.False(Global.enemyManager.midInvasion);
        // A GoblinEscape object remains in the scene after the goblin leaves.
        Assert.NotNull(Object.FindObjectOfType<GoblinEscape>());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AChampionIsHiredSentOnQuestsCalledBackBroughtBackAndReleased()
    {
        var champion = Champion(ChampionController.ChampType.Assassin, 100, 10);
        using var scene = Stage(new EnemyProfile[0], champion);
        int gold = Global.money.gold;
        var bar = ClickChampionBar("Hire");
        // Hiring takes the 500 contract fee from the gold at once.
        Assert.Equal(gold - 500, Global.money.gold);
        Assert.True(champion.contracted);
        Assert.Equal(("Sera", "MP: 0/0"), (bar.barName.text, bar.pointText[1].text));
        Assert.True(bar.fireBtn.activeSelf);

        // Slider value 1 selects the goblin caves quest, which lasts 60 days.
        bar.slider.value = 1f;
        Assert.Equal("Quest Location: Goblin Caves", bar.sliderText.text);
        ClickChampionBar("SendOnQuest");
        Assert.Equal("Returns in 60 days", bar.questText.text);
        Assert.True(Host.RunUntil(() => champion.ap == null, 30f, 0.1f));
        // Calling the champion back ends the quest and brings its figure back.
        ClickChampionBar("CallBackFromQuest");
        Assert.False(champion.onQuest);
        Assert.NotNull(champion.ap);

        // Slider value 0 selects a quest short enough that the champion leaves and returns within
        // the limits.
        bar.slider.value = 0f;
        ClickChampionBar("SendOnQuest");
        Assert.True(Host.RunUntil(() => champion.ap == null, 30f, 0.1f));
        Assert.True(Host.RunUntil(() => champion.ap != null, 30f, 0.1f));
        Assert.False(champion.onQuest);

        // Releasing clears the contract, shows the hire button again and sends the champion's
        // figure away.
        ClickChampionBar("Release");
        Assert.False(champion.contracted);
        Assert.True(bar.hireBtn.activeSelf);
        Assert.True(Host.RunUntil(() => champion.ap == null, 30f, 0.1f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AChampionStrikesAnInvaderWithMoreHealthForDoubleDamageUntilItFalls()
    {
        // With 50 hp the champion has less health than the goblin, so the DoubleDamageToHigherHp
        // skill applies to its blows.
        var champion = Champion(ChampionController.ChampType.Assassin, 50, 50, ChampionProfile.Skill.DoubleDamageToHigherHp);
        using var scene = Stage(new EnemyProfile[0], champion);
        ClickChampionBar("Hire");
        Host.Run(5f, 0.1f);
        var goblin = DropGoblin();
        Assert.True(Host.RunUntil(() => goblin.hp < 100, 30f, 0.1f));
        // The first blow takes the goblin from 100 to 80, so its health bar fill reads 80 / 100 =
        // 0.8.
        Assert.Equal(80, goblin.hp);
        Assert.Equal(0.8f, goblin.ai.ib.fill.fillAmount);
        Assert.True(Host.RunUntil(() => goblin == null, 30f, 0.1f));
        Assert.False(Global.enemyManager.midInvasion);
        Assert.Equal(ChampionProfile.State.Alive, champion.state);
        Assert.Empty(Host.errors);
    }
}
