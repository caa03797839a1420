/*
 * Starts a level scene in endless mode or at the in-game menu and checks what the player starts
 * with and where each menu exit leads. The endless test fills Global.elmc before Start and then
 * checks gold, loan, interest text, reputation, guest limit, recipe levels, the first mail and
 * potions. InTheMenu pauses the game through the menu, so each exit test can check that leaving
 * sets Time.timeScale back to 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelStartTests
{
    [Fact]
    public void AnEndlessStartGivesTheEndlessPanelsGoldDifficultyGuestsLoanAndPotions()
    {
        using var scene = new LevelScene();
        scene.level.isEndlessMode = true;
        Global.elmc = new EndlessModeClass
        {
            isEndlessMode = true, difficulty = 3, startingGold = 12000, startingLoan = 2000, maximumLoan = 30000,
            startingReputation = 80, goalReputation = 1000, inspectionAwards = 2, maxmimumGuests = 1, recipesUnlocked = 10, recipeLevel = 2
        };
        scene.Start();
        // Gold is expected to be the endless starting gold plus 4000, while the 2000 starting loan
        // appears only as the remaining loan.
        Assert.Equal(12000 + 4000, Global.money.gold);
        Assert.Equal(2000, Global.policy.remainingLoan);
        Assert.Equal("25.0% p.m.", Global.policy._ir.text);
        Assert.Equal(30000, scene.level.maxLoan);
        Assert.Equal(80f, Global.tavern.reputation);
        Assert.Equal(100, scene.level.guestCritical);
        Assert.All(scene.level.recipes, r => Assert.Equal(2, r));
        Assert.True(Host.RunUntil(() => Global.mailController.mailList.Count > 0, 11f));
        Assert.Equal(3, Global.research.redPotion);
        Assert.Equal(3, Global.research.bluePotion);
        Assert.Empty(Host.errors);
    }

    // The game in play with the in-game menu open (Escape), from which the player leaves.
    static LevelScene InTheMenu()
    {
        var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.Start();
        // Escape is held for one frame and released, then the menu gets up to 2 seconds to become
        // interactable.
        Input.SetKey(KeyCode.Escape, true);
        GameScene.Frames(1);
        Input.SetKey(KeyCode.Escape, false);
        Assert.True(Host.RunUntil(() => Global.inGameMenu.cg.interactable, 2f));
        Assert.Equal(0f, Time.timeScale);
        return scene;
    }

    [Fact]
    public void RestartLoadsTheSameStageAgainWithoutTheSave()
    {
        using var scene = InTheMenu();
        bool reloaded = false;
        // Swaps in a builder for the active scene's name, so reloading that scene shows up as the
        // flag turning true.
        Host.sceneBuilders[SceneManager.GetActiveScene().name] = () => reloaded = true;
        Global.currentSaveData = new SaveData();
        scene.loader.RestartLevel();
        Assert.True(Host.RunUntil(() => reloaded, 3f));
        // A destroyed Unity object converts to false, so this checks the loader is gone after the
        // reload.
        Assert.False(scene.loader);
        Assert.Null(Global.currentSaveData);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ReturnToLobbyLoadsTheLobby()
    {
        using var scene = InTheMenu();
        scene.loader.ReturnToLobby();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Lobby", 3f));
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ExitToDesktopQuitsTheGame()
    {
        using var scene = InTheMenu();
        scene.loader.ExitToDesktop();
        Assert.True(Host.RunUntil(() => Application.quitRequested, 3f));
        Assert.Empty(Host.errors);
    }
}
