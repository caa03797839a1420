/*
 * Starts a fresh level and checks the opening gold, loan, reputation, first letter and potions,
 * then checks that stage 0 starts the tutorial only when Global.playTutorial is set.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    [Fact]
    public void ANewGameStartsWithTheLevelsGoldLoanReputationAndTheLordsLetter()
    {
        using var scene = new LevelScene();
        scene.level.levelStartingGold = 1000;
        scene.level.levelStartingReputation = 120;
        scene.level.startingLoan = 3000;
        scene.level.redPotionStart = 2;
        scene.level.bluePotionStart = 1;
        Global.currentDifficulty = 3;
        scene.Start();
        // Expected gold is the starting gold plus 4000 plus the 3000 loan, which also stays as the
        // remaining loan.
        Assert.Equal(1000 + 4000 + 3000, Global.money.gold);
        Assert.Equal(3000, Global.policy.remainingLoan);
        Assert.Equal(120f, Global.tavern.reputation);
        Assert.True(Host.RunUntil(() => Global.mailController.mailList.Count > 0, 11f));
        Assert.Equal(Mail.Type.Letter, Global.mailController.mailList[0].type);
        Assert.Equal(2, Global.research.redPotion);
        Assert.Equal(1, Global.research.bluePotion);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheFirstStageStartsTheTutorialOnlyWhenThePlayerChoseIt()
    {
        foreach (bool chosen in new[] { false, true })
        {
            // Each pass builds and disposes its own scene, so the two runs start from separate
            // scenes.
            using var scene = new LevelScene(0);
            scene.level.tutorial = 0;
            scene.level.levelStartingReputation = 100;
            Global.playTutorial = chosen;
            scene.Start();
            Host.Run(3f);
            Assert.Equal(chosen, Global.tutorialController.midTutorial);
            // The helper box opening with "To begin with" is what this test takes as the
            // tutorial's first message.
            Assert.Equal(chosen, Global.helper.boxText.text.StartsWith("To begin with"));
            Assert.Empty(Host.errors);
        }
    }
}
