// The start: plays Unity's part for the game's first scene, the Splash, and runs frames until
// Application.Quit. The game folder ships beside the program, with Saves/ and Lang/ next to the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Video;

static class Program
{
    static void Main()
    {
        Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Game", "TavernTycoon_Data");
        BuildSplash();
        Console.WriteLine(Global.buildVersion + ": the Splash plays, then the game goes on to the Lobby once Steam is initialized.");
        Console.WriteLine("No Steam client runs here, so it waits at the Steam check, as the game does without Steam (Ctrl-C to stop).");
        while (!Application.quitRequested)
        {
            Host.Step(1f / 60f);
            Thread.Sleep(16);
        }
    }

    static void BuildSplash()
    {
        var go = new GameObject("Splash");
        go.SetActive(false);
        var splash = go.AddComponent<Splash>();
        splash.gameFileMissingCG = new GameObject("GameFileMissing").AddComponent<CanvasGroup>();
        splash.gameFileMissingCG.alpha = 0f;
        splash.resolutionWarningCG = new GameObject("ResolutionWarning").AddComponent<CanvasGroup>();
        splash.resolutionWarningCG.alpha = 0f;
        splash.currentVersionName = "TavernTycoon_1_0";
        splash.sData = ScriptableObject.CreateInstance<SplashData>();
        splash.sData.previousVersionNames = new List<string> { "TavernTycoon_0_9" };
        splash.vp = new GameObject("IntroVideo").AddComponent<VideoPlayer>();
        splash.vp.playOnAwake = false;
        splash.vp.clip = new VideoClip("Intro", 5.0);
        go.SetActive(true);
    }
}
