/*
 * Plays a tavern round end to end: opening by holding the signboard, naming the tavern, losing
 * reputation, and clearing the stage. HoldSignboardUntilOpen is shared with other test classes,
 * and it releases the mouse before it returns. ClearableStage sets up a stage whose value goal is
 * reached exactly by buying property 0. The last two tests then take the yes and no buttons of the
 * end scroll, and both must reach the Transition scene with level 2 queued. Every test ends with
 * no errors logged by Host.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TavernRoundTests
{
    // The player holds the mouse on the signboard until the countdown runs out and the tavern opens.
    internal static Signboard HoldSignboardUntilOpen(LevelScene scene)
    {
        var signboard = scene.level.signBoards[0].GetComponent<Signboard>();
        // The detector has to be active before the cursor is aimed at it, so the test waits up to
        // 5 seconds for it to appear.
        Assert.True(Host.RunUntil(() => signboard.signBoardDetector.activeSelf, 5f));
        Input.mousePosition = Camera.main.WorldToScreenPoint(signboard.signBoardDetector.transform.position);
        // The button stays held across frames while the opening countdown runs. It is released
        // once the tavern opens so later input does not start pressed.
        Input.SetMouseButton(0, true);
        Assert.True(Host.RunUntil(() => Global.tavern.isOpen, 10f));
        Input.SetMouseButton(0, false);
        return signboard;
    }

    [Fact]
    public void HoldingTheSignboardSpeedsUpTheCountdownAndTheTavernOpensWithFireworks()
    {
        using var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.Start();
        var signboard = HoldSignboardUntilOpen(scene);

        Assert.True(scene.level.mainGates[0].GetComponent<Animator>().GetBool("Open"));
        Assert.Same(signboard.openMat, signboard.child.sharedMaterial);
        Assert.True(Global.tavern.fireworks.fireWorks[0].isPlaying);
        // Opening brings in exactly one guest straight away.
        Assert.Single(Global.guest.guestList);
        Host.Run(1f);
        // The detector hides itself within one second of opening.
        Assert.False(signboard.signBoardDetector.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheLongSignboardNamesTheTavernOnceBothNamesHaveThreeLetters()
    {
        using var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.Start();
        var longboard = scene.level.longBoards[0];
        var tavern = Global.tavern;
        ClickAt(longboard);
        // Clicking the long signboard opens the naming box; the fields are only written once the
        // box is interactable.
        Assert.True(Host.RunUntil(() => tavern.boxCG.interactable, 5f));

        // "Jo" has two letters, so the first name fails the three-letter rule. Its tick stays off
        // and the set button stays disabled, while the show name already passes.
        tavern.tnIF.text = "Jo";
        tavern.sbIF.text = "The Golden Mug";
        Assert.False(tavern.firstTick.activeSelf);
        Assert.True(tavern.secondTick.activeSelf);
        Assert.False(tavern.nameSetButton.interactable);
        tavern.tnIF.text = "Joe";
        Assert.True(tavern.nameSetButton.interactable);
        GameScene.Click(tavern.nameSetButton);

        // nameSettingNow clears when the box closes, and only then are the names read back.
        Assert.True(Host.RunUntil(() => !tavern.nameSettingNow, 5f));
        // tnIF feeds tavernName, while sbIF feeds the show name, which the long signboard
        // displays.
        Assert.Equal("Joe", tavern.tavernName);
        Assert.Equal("The Golden Mug", tavern.tavernShowName);
        Assert.Equal("The Golden Mug", longboard.t.text);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ReputationMovesTheBarAndAtZeroTheGameOverSceneLoads()
    {
        using var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.Start();
        Global.tavern.AddRep(-40f);
        // 100 − 40 leaves 60 out of a 500 maximum, so the bar fills to 0.12, compared to 4 decimal
        // places.
        Assert.Equal(60f / 500f, Global.tavern.repBar.fillAmount, 4);
        Assert.Equal("Reputation: 60/500", Global.tavern.repTip.tipText);

        // Losing 100 more takes reputation from 60 to −40, past zero, which loads the GameOver
        // scene.
        Global.tavern.AddRep(-100f);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "GameOver", 5f));
        Assert.Empty(Host.errors);
    }

    // A stage whose value goal is met by buying its property lot: a profile from the Lobby, the loan counted against the value.
    static LevelScene ClearableStage()
    {
        var scene = new LevelScene();
        scene.level.levelStartingGold = 6000;
        scene.level.startingLoan = 1000;
        scene.level.levelStartingReputation = 500;
        // The value starts at 12500 minus the 1000 loan, or 11500. Buying property 0 adds its
        // price, so the value lands exactly on winValue.
        scene.level.winValue = 12500 + scene.level.properties[0].price - 1000;
        scene.level.levelClearLetter = "The duke offers you his tavern.";
        // lastLevelUnlocked starts at 1 so that clearing can be seen raising it to 2 in the saved
        // file. The nickname opens the clear letter.
        Global.userData = new Lobby.UserData { nickName = "Ada", lastLevelUnlocked = 1 };
        return scene;
    }

    static void ClickAt(Component target)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
        Input.SetMouseButton(0, true);
        // One frame with the button down and one with it up, so that both the press and the
        // release are seen.
        GameScene.Frames(1);
        Input.SetMouseButton(0, false);
        GameScene.Frames(1);
    }

    [Fact]
    public void BuyingTheLastValueClearsTheStageUnlocksTheNextAndTheScrollsYesLoadsIt()
    {
        using var scene = ClearableStage();
        SteamManager.Initialized = true;
        scene.Start();
        GameScene.Frames(2);
        Assert.Equal(12500 - 1000, Global.tavern.tavernValue);
        Assert.False(Global.tavern.haveClearedLevel);

        Global.propertyController.PromptPropertyPurchase(scene.level.properties[0]);
        Global.propertyController.BuyProperty();
        var endLevel = scene.loader.GetComponent<EndLevel>();
        Assert.True(Host.RunUntil(() => endLevel.scrollbtns.activeSelf, 10f));
        Assert.Equal(scene.level.winValue, Global.tavern.tavernValue);
        // The end message is the nickname, a comma, a blank line, then the clear letter followed
        // by a newline.
        Assert.Equal("Ada,\n\nThe duke offers you his tavern.\n", endLevel.endMsg.text);
        Assert.True(Global.steamController.IsAchievementUnlocked(1 + 5));
        // Reads the saved profile back with BinaryFormatter to confirm the unlock was written to
        // disk, not only held in memory.
        using (var stream = File.OpenRead(scene.GamePath("User.dat")))
            Assert.Equal(2, ((Lobby.UserData)new BinaryFormatter().Deserialize(stream)).lastLevelUnlocked);

        ClickAt(endLevel.scrollbtns.GetComponentsInChildren<ScrollButton>().Single(b => b.isYes));
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Transition", 10f));
        Assert.Equal(2, Global.levelToLoad);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheScrollsNoKeepsPlayingAndTheJobOfferMailLeadsOnLater()
    {
        using var scene = ClearableStage();
        scene.Start();
        Global.propertyController.PromptPropertyPurchase(scene.level.properties[0]);
        Global.propertyController.BuyProperty();
        var endLevel = scene.loader.GetComponent<EndLevel>();
        Assert.True(Host.RunUntil(() => endLevel.scrollbtns.activeSelf, 10f));

        ClickAt(endLevel.scrollbtns.GetComponentsInChildren<ScrollButton>().Single(b => !b.isYes));
        Assert.True(Host.RunUntil(() => !endLevel.scrollSequenceOn, 10f));
        // Two more seconds pass to show that the no answer starts no delayed scene load.
        Host.Run(2f);
        Assert.NotEqual("Transition", SceneManager.GetActiveScene().name);
        Assert.True(Mouse.canMove);

        Global.panel.ShowPanel((int)UIPanelController.Panel.House_Mailbox);
        GameScene.Frames(2);
        Global.mailController.mailBarList.Single(b => b.titleText.text == "New Job Offer").ClickBar();
        // cgType is indexed by the mail type minus one, which gives the end-of-round panel.
        var offer = Global.mailController.cgType[(int)Mail.Type.EndOfRound - 1];
        Assert.True(Host.RunUntil(() => offer.interactable, 2f));
        Assert.Equal("The duke offers you his tavern.", offer.GetComponent<Mail_EndOfRound>().contentText.text);
        // The offer's button then leads on to the same level 2 transition as the scroll's yes
        // button.
        GameScene.Click(offer.GetComponentInChildren<UnityEngine.UI.Button>());
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Transition", 5f));
        Assert.Equal(2, Global.levelToLoad);
        Assert.Empty(Host.errors);
    }
}
