/*
 * Builds the Lobby scene's menu object by hand and drives it through the nickname prompt, the
 * stage list, the start panel with its difficulty, the menu animation toggle and exit. Profiles
 * live in User.dat, which is written and read back here with BinaryFormatter. That lets a test
 * seed a returning user before the lobby wakes and check what the lobby saved afterwards. Each
 * test builds the lobby, calls Wake, then waits on MenuShown. MenuShown turns true only once the
 * menu group is fully visible and interactable, because BuildLobby starts it hidden and disabled.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : GameScene
{
    Lobby lobby;
    LobbyAnimator animator;

    // The Lobby scene's menu object: Lobby with the Options beside it, whose Config.dat says the
    // first-run wizard was done. Call Wake() after adding what the test needs.
    void BuildLobby()
    {
        // Config.dat holds OptionData as JSON; writing it before Wake means the lobby finds
        // settings already present.
        File.WriteAllText(GamePath("Config.dat"), JsonUtility.ToJson(new OptionData { wizard = true, master = 100 }));
        // Both keys have tangent 1 on the line from (0,0) to (1,1), so the curve returns its input
        // and show and fade timings run linearly.
        var linear = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
        lobby = Add<Lobby>();
        lobby.showCurve = lobby.alphaCurve = linear;
        lobby.masterMixer = new AudioMixer("Master");
        lobby.panels = new CanvasGroup[6];
        for (int i = 0; i < lobby.panels.Length; i++)
        {
            lobby.panels[i] = Child<CanvasGroup>(lobby, "Panel" + i);
            lobby.panels[i].alpha = 0;
        }
        lobby.stageBars = new StageBar[10];
        lobby.stageBarsBtn = new Button[10];
        for (int i = 0; i < 10; i++)
        {
            // The ten stage buttons sit under panel 1, each with its StageBar on the same object.
            var button = lobby.stageBarsBtn[i] = Child<Button>(lobby.panels[1], "Stage" + i);
            var bar = lobby.stageBars[i] = AddTo<StageBar>(button);
            bar.availableColor = Color.green;
            bar.unavailableColor = Color.grey;
            // The loop variable is copied because a for variable is shared by every closure and
            // would read 10 when clicked.
            int stage = i;
            button.onClick.AddListener(() => lobby.SelectLevel(stage));
        }
        animator = AddTo<LobbyAnimator>(lobby);
        animator.animationToggle.onValueChanged.AddListener(_ => animator.MenuAnimation(animator.animationToggle));
        AddTo<CanvasGroup>(lobby.namePrompt);
        // Width 40 is the closed size: a first start widens the prompt to 600, and a returning
        // user leaves it at 40.
        lobby.namePrompt.sizeDelta = new Vector2(40, 100);
        // Starting hidden and disabled means MenuShown turns true only once the lobby itself
        // reveals the menu.
        lobby.menuCG.alpha = 0;
        lobby.menuCG.interactable = false;

        var options = AddTo<Options>(lobby);
        options.lobby = lobby;
        options.masterMixer = lobby.masterMixer;
        options.audioCurve = linear;
        options.ppp = ScriptableObject.CreateInstance<PostProcessProfile>();
        options.ppp.AddSettings<MotionBlur>();
        options.ppp.AddSettings<AmbientOcclusion>();
    }

    void WriteUser(string name, int lastLevelUnlocked)
    {
        using var stream = File.Create(GamePath("User.dat"));
        new BinaryFormatter().Serialize(stream, new Lobby.UserData { nickName = name, lastLevelUnlocked = lastLevelUnlocked });
    }

    Lobby.UserData ReadUser()
    {
        using var stream = File.OpenRead(GamePath("User.dat"));
        return (Lobby.UserData)new BinaryFormatter().Deserialize(stream);
    }

    /// <summary>
    /// Holds the key for one host step and releases it for the next, so the key reads as pressed
    /// once and is up again before the test checks.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Host.Step();
        Input.SetKey(key, false);
        Host.Step();
    }

    bool MenuShown() => lobby.menuCG.alpha == 1 && lobby.menuCG.interactable;

    [Fact]
    public void FirstStartAsksANicknameAndCreatesTheProfile()
    {
        BuildLobby();
        Wake();

        Host.Run(5f);
        Assert.Equal(new Vector2(600, 100), lobby.namePrompt.sizeDelta);
        Assert.Equal(0f, lobby.menuCG.alpha);

        // Return with an empty name field must not create a profile.
        Press(KeyCode.Return);
        Host.Run(1f);
        Assert.False(File.Exists(GamePath("User.dat")));

        lobby.inputF.text = "Ann";
        Press(KeyCode.Return);
        Assert.True(Host.RunUntil(MenuShown, 10f));

        Assert.Equal("Ann", ReadUser().nickName);
        Assert.Equal(0, ReadUser().lastLevelUnlocked);
        // The nickname label is rich text: a size and colour tag around "User: ", followed by the
        // name.
        Assert.Equal("<size=20><color=#c7b59fff>User: </color></size>Ann", lobby.nnText.text);
        Assert.Equal(0f, lobby.namePrompt.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void ReturningUserSeesTheMenuWithoutThePrompt()
    {
        WriteUser("Bob", 3);
        BuildLobby();
        Wake();

        Assert.True(Host.RunUntil(MenuShown, 10f));

        Assert.Equal("<size=20><color=#c7b59fff>User: </color></size>Bob", lobby.nnText.text);
        Assert.Equal(3, Global.userData.lastLevelUnlocked);
        // The prompt keeps the 40-wide size BuildLobby gave it, which shows it never opened.
        Assert.Equal(new Vector2(40, 100), lobby.namePrompt.sizeDelta);
    }

    [Fact]
    public void UnlockedStageWithTheChosenDifficultyLoadsTheTransition()
    {
        WriteUser("Bob", 2);
        BuildLobby();
        // The start panel: the difficulty prompt, a difficulty button and the start button.
        var prompt = (NewGamePrompt)AddTo(lobby.panels[0].gameObject, typeof(NewGamePrompt));
        prompt.diffText.gameObject.AddComponent<Animator>();
        var hardButton = Child<Button>(prompt, "Hard");
        hardButton.onClick.AddListener(() => prompt.SelectDifficulty(3));
        var startButton = Child<Button>(prompt, "Start");
        startButton.onClick.AddListener(lobby.TempStartLevel);
        Wake();
        Assert.True(Host.RunUntil(MenuShown, 10f));

        lobby.ShowPanel(1);
        Host.Run(1f);
        Assert.Equal(1f, lobby.panels[1].alpha);
        for (int i = 0; i < 10; i++)
            Assert.Equal(i <= 2 ? Color.green : Color.grey, lobby.stageBars[i].colorBar.color);

        Click(lobby.stageBarsBtn[2]);
        Host.Run(1f);
        // Choosing an unlocked stage fades in panel 0, the start panel, and makes it accept input.
        Assert.Equal(1f, lobby.panels[0].alpha);
        Assert.True(lobby.panels[0].interactable);

        Click(hardButton);
        Host.Run(0.5f);
        Assert.Equal(3, Global.currentDifficulty);
        Assert.Equal("Hard", prompt.diffText.text);

        Click(startButton);
        // Start leads to the Transition scene with the chosen stage as levelToLoad and the
        // tutorial off.
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Transition", 5f));
        Assert.Equal(2, Global.levelToLoad);
        Assert.False(Global.playTutorial);
    }

    [Fact]
    public void LockedStageDoesNotOpenTheStartPanel()
    {
        WriteUser("Bob", 2);
        BuildLobby();
        Wake();
        Assert.True(Host.RunUntil(MenuShown, 10f));
        lobby.ShowPanel(1);
        Host.Run(1f);

        Click(lobby.stageBarsBtn[3]);
        Host.Run(1f);

        Assert.Equal(0f, lobby.panels[0].alpha);
        Assert.Equal(1f, lobby.panels[1].alpha);
        // levelToLoad keeps its starting 0 because stage 3 lies past lastLevelUnlocked 2.
        Assert.Equal(0, Global.levelToLoad);
    }

    [Fact]
    public void TurningOffTheMenuAnimationIsSavedAndKeptOnTheNextStart()
    {
        WriteUser("Bob", 2);
        BuildLobby();
        Wake();
        Assert.True(Host.RunUntil(MenuShown, 10f));
        // The toggle is clicked only after its group accepts input.
        Assert.True(Host.RunUntil(() => animator.toggleCG.interactable, 2f));

        Click(animator.animationToggle);
        Host.Run(1f);

        Assert.False(ReadUser().showMenuAnimation);
        Assert.Equal("Bob", ReadUser().nickName);
        Assert.Equal(1f, animator.staticCG.alpha);
        Assert.False(animator.animationRoot.activeSelf);

        // Restart begins a new scene while User.dat remains, so the rebuilt lobby must read the
        // setting back from the file.
        Restart();
        BuildLobby();
        Wake();
        Assert.True(Host.RunUntil(MenuShown, 10f));

        Assert.False(animator.animationToggle.isOn);
        Assert.Equal(1f, animator.staticCG.alpha);
        Assert.False(animator.animationRoot.activeSelf);
        Assert.False(ReadUser().showMenuAnimation);
    }

    [Fact]
    public void ExitShowsTheCurtainAndQuits()
    {
        WriteUser("Bob", 2);
        BuildLobby();
        var exitButton = Child<Button>(lobby.menuCG, "Exit");
        exitButton.onClick.AddListener(lobby.Exit);
        // Cleared before Wake, so the check after the click shows that Exit itself turned the
        // blocker on.
        lobby.freeze.blocksRaycasts = false;
        Wake();
        Assert.True(Host.RunUntil(MenuShown, 10f));
        Assert.Equal(0f, lobby.cg.alpha);

        Click(exitButton);
        Assert.True(lobby.freeze.blocksRaycasts);
        Assert.True(Host.RunUntil(() => Application.quitRequested, 5f));

        // The curtain group ends opaque and blocking input when the quit is requested.
        Assert.Equal(1f, lobby.cg.alpha);
        Assert.True(lobby.cg.blocksRaycasts);
    }
}
