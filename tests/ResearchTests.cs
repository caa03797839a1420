/*
 * Tests of the workshop's research. OpenWorkshop sets up and starts a level, RoomTests.BuildRoom
 * builds the workshop, and StaffTests.HireAndPlace staffs it. Simulated time then runs until
 * research progresses, and the tests check recipe levels, recipe mail, mead quality and the
 * speed-up from potions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ResearchTests
{
    /// <summary>
    /// Zone index of the workshop, used both to unlock it and to build it.
    /// </summary>
    const int Workshop = 6;

    [Fact]
    public void WorkshopResearchBySliderUnlocksThenImprovesARecipeWithARecipeMailAndImprovesTheMead()
    {
        using var scene = OpenWorkshop();
        var research = Global.research;
        (research.nextRecipeNew, research.nextRecipeImprovement) = (6f, 6f);
        // A slider value of 0 sends all progress to new recipes, shown as "100 : 0".
        research.recipeSlider.value = 0f;
        Assert.Equal("100 : 0", research.propText.text);
        RoomTests.BuildRoom(scene, Workshop);
        // Staff type 1 is placed first, and mead quality reaches 1 with it alone. Staff type 0
        // then unlocks recipe 1.
        StaffTests.HireAndPlace(1);
        Assert.True(Host.RunUntil(() => research.meadQuality >= 1f, 60f));
        StaffTests.HireAndPlace(0);
        Assert.True(Host.RunUntil(() => research.recipes[1].level == 1, 60f));
        var unlocked = Assert.Single(Global.mailController.mailList, m => m.type == Mail.Type.Recipe);
        // rLetterType 1 marks a newly developed recipe. The improvement bar stays at 0 because the
        // slider gives it no share.
        Assert.Equal((1, 1, "We have developed SausageEgg."), (unlocked.rLetterType, unlocked.rRecipe, unlocked.mainString));
        Assert.Equal(0f, research.currentRecipeImprovement);

        // At 100 the split flips, and all progress goes to improving known recipes until one
        // reaches level 2.
        research.recipeSlider.value = 100f;
        Assert.True(Host.RunUntil(() => research.recipes.Any(r => r.level == 2), 60f));
        var improved = Global.mailController.mailList.Last();
        Assert.Equal((Mail.Type.Recipe, 2, 2), (improved.type, improved.rLetterType, improved.rLevel));
        Assert.Equal("Lv. 2", research.recipes[improved.rRecipe].levelText.text);
        Assert.NotEqual("Mead Quality: 0%", research.meadText.text);
        Assert.True(research.meadBar.fillAmount >= 0.01f);

        Global.panel.ShowPanel((int)UIPanelController.Panel.House_Mailbox);
        GameScene.Frames(2);
        // The newest bar is the improvement mail. Its view is ready to read once its CanvasGroup
        // turns interactable.
        Global.mailController.mailBarList.Last().ClickBar();
        var view = Global.mailController.cgType[(int)Mail.Type.Recipe - 1].GetComponent<Mail_Recipe>();
        Assert.True(Host.RunUntil(() => view.GetComponent<CanvasGroup>().interactable, 2f));
        Assert.True(view.impRoot.activeSelf);
        Assert.Equal((research.recipes[improved.rRecipe].rName, "Level 1", "Level 2"), (view.impNameText.text, view.levelText[0].text, view.levelText[1].text));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void RedAndBluePotionsSpeedBothResearchBarsForTheirTime()
    {
        using var scene = OpenWorkshop(1);
        var research = Global.research;
        var buffs = Global.buffController.buffs;
        RoomTests.BuildRoom(scene, Workshop);
        var maiden = StaffTests.HireAndPlace(0);
        // Potions are drunk only once the maiden is researching, so both bars are advancing when
        // the buffs start.
        Assert.True(Host.RunUntil(() => maiden.aState == "Researching recipes.", 30f));
        research.ConsumePotion(0);
        research.ConsumePotion(1);
        Assert.Equal((0, 0, "0", "0"), (research.bluePotion, research.redPotion, research.bluePotionText.text, research.redPotionText.text));
        Assert.Equal((1.95f, 1.95f), NextTick());
        // Twenty-one seconds outlast both buffs, so neither is still running.
        Host.Run(21f);
        Assert.False(buffs[0].midThread || buffs[1].midThread);
        Assert.Equal((1.5f, 1.5f), NextTick());
        Assert.Empty(Host.errors);
    }

    // What one turn of the oven adds to the new-recipe and improvement bars.
    static (float, float) NextTick()
    {
        var research = Global.research;
        // It waits for the new-recipe bar to move and reads the improvement bar on the same tick.
        // Rounding to three places removes float noise from the differences.
        var (newBefore, impBefore) = (research.currentRecipeNew, research.currentRecipeImprovement);
        Assert.True(Host.RunUntil(() => research.currentRecipeNew != newBefore, 10f));
        return ((float)System.Math.Round(research.currentRecipeNew - newBefore, 3), (float)System.Math.Round(research.currentRecipeImprovement - impBefore, 3));
    }

    // A stage under way with gold for a workshop, which the stage offers, and a known salad recipe.
    static LevelScene OpenWorkshop(int potions = 0)
    {
        var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.level.levelStartingGold = 5000;
        scene.level.isWinMoney = true;
        scene.level.winMoney = 1000000;
        scene.level.availableZones[Workshop] = true;
        scene.level.recipes[0] = 1;
        scene.level.redPotionStart = scene.level.bluePotionStart = potions;
        // Staff rarity is fixed between 3 and 5, so hired staff research at a steady rate.
        scene.level.maidenRarityMin = scene.level.bartenderRarityMin = scene.level.handymanRarityMin = scene.level.clerkRarityMin = 3;
        scene.level.maidenRarityMax = scene.level.bartenderRarityMax = scene.level.handymanRarityMax = scene.level.clerkRarityMax = 5;
        scene.Start();
        return scene;
    }
}
