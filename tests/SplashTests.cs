/*
 * Builds a Splash object on a fresh game scene and checks how it handles a version marker file,
 * missing game folders, and the move to the lobby after the intro video. BuildSplash can create
 * the Lang and Saves folders, sets the current version name and one previous name, and gives the
 * video player a three-second clip that does not play on awake. Only then does it wake the
 * objects. Each test runs simulated time and checks files, the panel, the video and the active
 * scene.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class SplashTests : GameScene
{
    Splash splash;

    void BuildSplash(bool withGameFolders)
    {
        if (withGameFolders)
        {
            Directory.CreateDirectory(GamePath("Lang"));
            Directory.CreateDirectory(GamePath("Saves"));
        }
        splash = Add<Splash>();
        // With this name the marker is TavernTycoon_1_0.dat. The previous name's .dat file counts
        // as old data.
        splash.currentVersionName = "TavernTycoon_1_0";
        splash.sData = ScriptableObject.CreateInstance<SplashData>();
        splash.sData.previousVersionNames = new List<string> { "TavernTycoon_0_9" };
        splash.vp.playOnAwake = false;
        splash.vp.clip = new VideoClip("Intro", 3.0);
        Wake();
    }

    [Fact]
    public void FirstRunWritesTheVersionMarkerAndWipesOldSavesAndConfig()
    {
        Directory.CreateDirectory(GamePath("Saves"));
        // On a first run the splash must remove all of these: the previous marker, both config
        // files, the autosave and save slots 0 and 9.
        string[] old = { "TavernTycoon_0_9.dat", "Local.dat", "Config.dat", "AutoSaveFile.sav", "Saves/SaveFile_0.sav", "Saves/SaveFile_9.sav" };
        foreach (var f in old) File.WriteAllText(GamePath(f), "old");
        BuildSplash(true);

        Host.Run(2f);

        Assert.True(File.Exists(GamePath("TavernTycoon_1_0.dat")));
        foreach (var f in old) Assert.False(File.Exists(GamePath(f)), f);
    }

    [Fact]
    public void LaterRunsKeepTheSaves()
    {
        // A current-version marker, even an empty one, makes this a later run, so the saves and
        // config are left in place.
        File.WriteAllText(GamePath("TavernTycoon_1_0.dat"), "");
        Directory.CreateDirectory(GamePath("Saves"));
        File.WriteAllText(GamePath("Saves/SaveFile_0.sav"), "save");
        File.WriteAllText(GamePath("Config.dat"), "{}");
        BuildSplash(true);

        Host.Run(2f);

        Assert.True(File.Exists(GamePath("Saves/SaveFile_0.sav")));
        Assert.True(File.Exists(GamePath("Config.dat")));
    }

    [Fact]
    public void MissingGameFoldersShowThePanelAndQuitAfterReturnToDesktop()
    {
        BuildSplash(false);
        // The test wires its own return button to ReturnToDesktop.
        var returnButton = AddTo<Button>(splash.gameFileMissingCG);
        returnButton.onClick.AddListener(splash.ReturnToDesktop);

        Host.Run(4f);
        Assert.Equal(1f, splash.gameFileMissingCG.alpha);
        Assert.True(splash.gameFileMissingCG.interactable);
        // With the folders missing, the video does not play and no quit is requested until the
        // button is clicked.
        Assert.False(splash.vp.isPlaying);
        Assert.False(Application.quitRequested);

        Click(returnButton);
        Assert.True(Host.RunUntil(() => Application.quitRequested, 3f));
        // After the click the panel fades back to alpha 0.
        Assert.Equal(0f, splash.gameFileMissingCG.alpha);
    }

    [Fact]
    public void WithoutSteamTheSplashWaitsAfterTheVideo()
    {
        BuildSplash(true);

        // The clip is 3 s long and is still playing at 3 s. By 13 s it has stopped, and without
        // Steam no scene has loaded.
        Host.Run(3f);
        Assert.True(splash.vp.isPlaying);
        Host.Run(10f);

        Assert.False(splash.vp.isPlaying);
        Assert.Equal("", SceneManager.GetActiveScene().name);
        Assert.False(Application.quitRequested);
    }

    [Fact]
    public void WithSteamInitializedTheLobbyLoadsAfterTheVideo()
    {
        BuildSplash(true);
        bool lobbyBuilt = false;
        Host.sceneBuilders["Lobby"] = () => lobbyBuilt = true;
        // Set before the run, so it is in place when the video ends.
        SteamManager.Initialized = true;

        Host.Run(3f);
        // The lobby is not built while the video is still running, but it is built within 5 s
        // after that.
        Assert.False(lobbyBuilt);
        Assert.True(Host.RunUntil(() => lobbyBuilt, 5f));

        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        // The splash object is destroyed once the lobby loads, so the Unity object compares false.
        Assert.False(splash);
    }
}
