/*
 * Tests that the Lobby's achievement panel shows which achievements are unlocked. The constructor
 * writes a saved user and options and makes 15 achievements with their own sprites. BuildLobby
 * assembles the Lobby around them and wakes it, and ShownUnlocked opens the panel as a player
 * would and reads each shield's sprite. With Steam on, the first test also loads a Level, unlocks
 * a milestone there and returns, relying on the registered builders to rebuild each scene on
 * LoadScene.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AchievementTests : GameScene
{
    Lobby lobby;
    Button showAchievements;
    AchievementData data;

    public AchievementTests()
    {
        // Saved user data and options go into this test's own game folder before any scene wakes:
        // User.dat through BinaryFormatter, Config.dat as JSON.
        using (var stream = File.Create(GamePath("User.dat"))) new BinaryFormatter().Serialize(stream, new Lobby.UserData { nickName = "Ada" });
        File.WriteAllText(GamePath("Config.dat"), JsonUtility.ToJson(new OptionData { wizard = true, master = 100 }));
        data = ScriptableObject.CreateInstance<AchievementData>();
        // Each achievement gets its own imgD and imgE sprites, so ShownUnlocked can tell from a
        // shield's sprite reference alone which of the two it shows.
        for (int i = 0; i < 15; i++)
            data.achievement.Add(new AchievementData.Achievement { aName = "A" + i, imgD = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero), imgE = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero) });
    }

    // The Lobby scene: the Steam wrapper, the Lobby with Options, its menu's Achievements button and the panel's shields.
    void BuildLobby()
    {
        Add<SteamController>();
        lobby = Add<Lobby>();
        AddTo<LobbyAnimator>(lobby);
        lobby.masterMixer = new AudioMixer("Master");
        lobby.panels = Enumerable.Range(0, 6).Select(i => Child<CanvasGroup>(lobby, "Panel" + i)).ToArray();
        // Every panel and the menu start hidden and not interactable, so the waits in
        // ShownUnlocked pass only once the game has shown them.
        foreach (var cg in lobby.panels.Append(lobby.menuCG))
        {
            cg.alpha = 0;
            cg.interactable = false;
        }
        lobby.aPanel.data = data;
        // One shield per achievement, all starting on imgD; a shield counts as unlocked only once
        // its sprite has been swapped to imgE.
        for (int i = 0; i < data.achievement.Count; i++)
        {
            lobby.aPanel.shield.Add(Child<AchievementShield>(lobby.aPanel, "shield_" + i));
            lobby.aPanel.shield[i].shieldImage.sprite = data.achievement[i].imgD;
        }
        showAchievements = Child<Button>(lobby.menuCG, "Achievements");
        // Index 5 of panels is the one ShownUnlocked waits on after the click.
        showAchievements.onClick.AddListener(() => lobby.ShowPanel(5));
        var options = AddTo<Options>(lobby);
        options.masterMixer = lobby.masterMixer;
        options.ppp = ScriptableObject.CreateInstance<PostProcessProfile>();
        options.ppp.AddSettings<MotionBlur>();
        options.ppp.AddSettings<AmbientOcclusion>();
        Wake();
    }

    bool[] ShownUnlocked()
    {
        // The menu gets up to 6 seconds to become usable and the panel 2 seconds after the click;
        // a timeout fails the test instead of returning a result.
        Assert.True(Host.RunUntil(() => lobby.menuCG.interactable, 6f));
        Click(showAchievements);
        Assert.True(Host.RunUntil(() => lobby.panels[5].interactable, 2f));
        return lobby.aPanel.shield.Select((s, i) => s.shieldImage.sprite == data.achievement[i].imgE).ToArray();
    }

    [Fact]
    public void WithSteamTheLobbysAndALevelsMilestoneShowUnlockedBackInTheLobby()
    {
        SteamManager.Initialized = true;
        // LoadScene runs these builders, so each load rebuilds its scene; BuildLobby reassigns
        // lobby and showAchievements, so ShownUnlocked reads the Lobby loaded last.
        Host.sceneBuilders["Lobby"] = BuildLobby;
        Host.sceneBuilders["Level"] = () => { Add<Milestone>(); Wake(); };
        BuildLobby();
        Host.Run(1f);

        SceneManager.LoadScene("Level");
        Host.Step();
        // The milestone is unlocked while the Level is the loaded scene, between the two loads.
        Global.mileStone.Unlock_Mead();
        SceneManager.LoadScene("Lobby");
        Host.Step();

        var unlocked = ShownUnlocked();
        // Exactly shields 1 and 2 must show imgE, in ascending order; any other index showing it
        // fails the test.
        Assert.Equal(new[] { 1, 2 }, Enumerable.Range(0, unlocked.Length).Where(i => unlocked[i]));
    }

    [Fact]
    public void WithoutSteamEveryAchievementShowsLocked()
    {
        BuildLobby();

        // This test leaves SteamManager.Initialized alone, and no shield may show imgE.
        Assert.DoesNotContain(true, ShownUnlocked());
    }
}
