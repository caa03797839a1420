/*
 * Builds the Lobby's endless-mode panel and the Transition scene by hand with GameScene's Add,
 * Child and AddTo helpers, then calls Wake once the fields are set. Each test then follows scene
 * loading through SceneManager's active scene name. Global.levelToLoad and Global.elmc are set
 * before building, because they choose the stage texts and the scene that loads.
 * Host.sceneBuilders lets a test see that a named stage scene was built.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TransitionTests : GameScene
{
    /// <summary>
    /// The keys at (0,0) and (1,1) both have slope 1, so the curve is a straight line and its
    /// output equals the time fraction.
    /// </summary>
    static AnimationCurve Linear() => new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
    /// <summary>
    /// Each clip has 44100 samples on one channel at 44100 Hz, one second long, named with the
    /// given prefix and its index.
    /// </summary>
    static AudioClip[] Clips(string name, int count) =>
        Enumerable.Range(0, count).Select(i => AudioClip.Create(name + i, 44100, 1, 44100, false)).ToArray();

    // The Lobby's endless-mode panel: 13 bars, each a slider whose value the bar's fourth child shows.
    EndlessModePanel BuildEndlessPanel()
    {
        var lobby = Add<Lobby>();
        lobby.masterMixer = new AudioMixer("Master");
        var panel = Add<EndlessModePanel>();
        panel.lobby = lobby;
        panel.availableScenes = new[] { "Stage_E1", "Stage_E2", "Stage_E3" };
        // One default per bar, 13 in all. Bar 0's default of 1 shows as "Normal", and the start
        // button reads 100 into maxmimumGuests.
        panel.defaultValues = new[] { 1, 5000, 100, 1000, 0, 10000, 1, 1, 1, 1, 1, 100, 1 };
        panel.bars = new LobbyEModeBar[13];
        for (int i = 0; i < 13; i++)
        {
            var slider = Child<Slider>(panel, "Bar" + i);
            var bar = (LobbyEModeBar)AddTo(slider.gameObject, typeof(LobbyEModeBar));
            // The three images come first, so the Value text is the bar's fourth child (index 3),
            // which the test reads.
            for (int c = 0; c < 3; c++) Child<Image>(bar, "Part" + c);
            Child<Text>(bar, "Value");
            slider.wholeNumbers = true;
            // Bar 0 runs 0–2, one step for each difficulty name; the other bars allow up to
            // 100000.
            slider.maxValue = i == 0 ? 2 : 100000;
            if (i == 0)
            {
                bar.textNum = new[] { "Easy", "Normal", "Hard" };
                // Change shows the textNum entry for the slider value, while ChangeDynamic with
                // addComma formats 12000 as "12,000".
                slider.onValueChanged.AddListener(v => bar.Change(slider));
            }
            else
            {
                bar.addComma = true;
                slider.onValueChanged.AddListener(v => bar.ChangeDynamic(slider));
            }
            panel.bars[i] = bar;
        }
        return panel;
    }

    // The Transition scene: the column drop, the stage texts and the loading curtain.
    TransitionController BuildTransition()
    {
        var tc = Add<TransitionController>();
        tc.la = Add<LoadAnimator>();
        // One 64×64 sprite fills both horse frames.
        var horse = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), Vector2.zero);
        tc.la.horse = new[] { horse, horse };
        tc.la.tipTexts.Add("Keep the floors clean.");
        tc.columns = Enumerable.Range(0, 5).Select(i => Child<RectTransform>(tc, "Column" + i)).ToArray();
        tc.dropCurve = Linear();
        tc.flashCurve = Linear();
        // The arrays cover indexes 0–9. Index 3 shows "Title 3" and "Stage 4", because the stage
        // number is the index plus one; index 10 goes past the arrays.
        tc.levelName = Enumerable.Range(0, 10).Select(i => "Stage_" + i).ToArray();
        tc.levelTitle = Enumerable.Range(0, 10).Select(i => "Title " + i).ToArray();
        tc.levelStageNum = Enumerable.Range(0, 10).Select(i => "Stage " + (i + 1)).ToArray();
        tc.masterMixer = new AudioMixer("Master");
        tc.horseGallop = Add<AudioSource>("HorseGallop");
        tc.horseGallop.playOnAwake = false;
        // The gallop loops but does not play on awake; the test checks that it plays during
        // loading.
        tc.horseGallop.loop = true;
        tc.horseGallop.clip = AudioClip.Create("Gallop", 44100, 1, 44100, false);
        tc.swoosh = Clips("Swoosh", 5);
        tc.outSwoosh = Clips("OutSwoosh", 5);
        AddTo<Outline>(tc.numText);
        AddTo<Outline>(tc.stageText);
        Wake();
        return tc;
    }

    [Fact]
    public void EndlessModeStartsTheTransitionWithTheSlidersSettingsAndARandomStage()
    {
        // An endless-mode setting is planted here so the test can see the panel clear it after its
        // first frame.
        Global.elmc = new EndlessModeClass { isEndlessMode = true };
        var panel = BuildEndlessPanel();
        var start = Child<Button>(panel, "Start");
        start.onClick.AddListener(panel.StartNewEndlessModeGame);
        Wake();
        Frames(1);
        Assert.Null(Global.elmc);
        Assert.Equal("Normal", panel.bars[0].transform.GetChild(3).GetComponent<Text>().text);

        // Setting the values fires the slider listeners, which rewrite the bars' Value texts.
        panel.bars[0].GetComponent<Slider>().value = 2;
        panel.bars[1].GetComponent<Slider>().value = 12000;
        Assert.Equal("Hard", panel.bars[0].transform.GetChild(3).GetComponent<Text>().text);
        Assert.Equal("12,000", panel.bars[1].transform.GetChild(3).GetComponent<Text>().text);
        Click(start);

        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Transition", 6f));
        Assert.True(Global.elmc.isEndlessMode);
        // Global.elmc is rebuilt from the sliders: difficulty 2, starting gold 12000, and a stage
        // picked from availableScenes.
        Assert.Equal(2, Global.elmc.difficulty);
        Assert.Equal(12000, Global.elmc.startingGold);
        Assert.Equal(100, Global.elmc.maxmimumGuests);
        Assert.Contains(Global.elmc.stageName, new[] { "Stage_E1", "Stage_E2", "Stage_E3" });
    }

    [Fact]
    public void TransitionShowsTheStageFillsTheLoadingBarAndLoadsTheStageWithTheGallopKept()
    {
        Global.levelToLoad = 3;
        bool stageBuilt = false;
        // Level 3 loads the scene named "Stage_3"; the builder only raises a flag so the test
        // knows the scene was built.
        Host.sceneBuilders["Stage_3"] = () => stageBuilt = true;
        var tc = BuildTransition();
        Assert.Equal("Title 3", tc.stageTitleText.text);
        Assert.Equal("Stage 4", tc.stageNumText.text);

        Assert.True(Host.RunUntil(() => tc.la.loadText.text == "LOADING...7%", 15f));
        Assert.True(tc.horseGallop.isPlaying);
        Assert.True(Host.RunUntil(() => stageBuilt, 5f));

        Assert.Equal("Stage_3", SceneManager.GetActiveScene().name);
        Assert.Equal("LOADING...12%", tc.la.loadText.text);
        // The loading curtain and its second group are fully opaque when the stage scene becomes
        // active.
        Assert.Equal(1f, tc.la.cg.alpha);
        Assert.Equal(1f, tc.la.secCG.alpha);
        // Unity's bool conversion is false for a destroyed object, so the transition controller is
        // gone once the stage loads.
        Assert.False(tc);
        // The gallop outlives the scene as Global.horseGallop and is still playing.
        Assert.True(Global.horseGallop && Global.horseGallop.isPlaying);
    }

    [Fact]
    public void AfterTheLastStageTheTransitionGoesToTheEndCredits()
    {
        // Index 10 is past the ten stage entries, so the transition goes to EndCredit within one
        // second.
        Global.levelToLoad = 10;
        BuildTransition();

        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "EndCredit", 1f));
    }

    [Fact]
    public void InEndlessModeTheTransitionLoadsTheEndlessStage()
    {
        Global.levelToLoad = 0;
        // In endless mode levelToLoad is ignored; the stage name comes from Global.elmc and the
        // number text reads "Endless Journey Mode".
        Global.elmc = new EndlessModeClass { isEndlessMode = true, stageName = "Stage_E2" };
        var tc = BuildTransition();
        Assert.Equal("Endless Journey Mode", tc.stageNumText.text);

        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Stage_E2", 20f));
    }

    [Fact]
    public void EndCreditsReturnToTheLobbyOnceTheRollHasFinished()
    {
        var credits = Add<EndCreditController>();
        // Both objects start hidden so the test can see the controller show the background.
        credits.background.SetActive(false);
        credits.finishedObj.SetActive(false);
        Wake();

        Host.Run(3.5f);
        Assert.True(credits.background.activeSelf);
        // 130 more seconds, run in coarser 0.1-second frames, still load no scene while
        // finishedObj is inactive.
        Host.Run(130f, 0.1f);
        Assert.Equal("", SceneManager.GetActiveScene().name);

        // Activating finishedObj marks the roll as finished, and the Lobby then loads within one
        // second.
        credits.finishedObj.SetActive(true);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Lobby", 1f));
    }
}
