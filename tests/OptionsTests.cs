/*
 * Builds the lobby or the in-game options by hand and checks how option values are written to
 * Config.dat, applied and read back. Config reads that file as JSON of OptionData. AddOptions
 * gives every slider its range, its parts and a LobbyOptionSlider label fed from onValueChanged,
 * so the label text the tests read follows the slider value. The tests cover the first-run wizard
 * and a restart, a change applied from the in-game menu, and a config that is not JSON.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

public class OptionsTests : GameScene
{
    Lobby lobby;
    LobbyWizard wizard;
    Options options;
    Button[] yes, no;

    OptionData Config() => JsonUtility.FromJson<OptionData>(File.ReadAllText(GamePath("Config.dat")));

    static GameObject Part(Component parent, string name)
    {
        var go = new GameObject(name);
        // Passing false keeps the local position, rotation and scale, so the part sits under the
        // parent as if it had been built there.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // The Options object with its prompt: each slider has its range, its label (child 3) and the label's handler.
    Options AddOptions(Options o)
    {
        o.masterMixer = new AudioMixer("Master");
        // Maps slider value 0 to -80 and 100 to 0; the master mixer volume is this curve at the
        // slider's value.
        o.audioCurve = new AnimationCurve(new Keyframe(0, -80, 0.8f, 0.8f), new Keyframe(100, 0, 0.8f, 0.8f));
        o.ppp = ScriptableObject.CreateInstance<PostProcessProfile>();
        o.ppp.AddSettings<MotionBlur>();
        o.ppp.AddSettings<AmbientOcclusion>();
        AddTo<CTAA_PC>(o.ppl);
        var op = o.op;
        var ranges = new (Slider slider, int max, bool percent)[] { (op.shadow, 1, false), (op.antialiasing, 3, false), (op.texture, 2, false),
            (op.master, 100, true), (op.music, 100, true), (op.sfx, 100, true), (op.keyboard, 1, false), (op.fullScreen, 1, false), (op.uiScale, 10, false),
            (op.worldDetail, 2, false), (op.ssao, 2, false), (op.motionBlur, 1, false), (op.globalIllumination, 3, false), (op.cursorSettings, 2, false), (op.autoSave, 5, false) };
        foreach (var (slider, max, percent) in ranges)
        {
            slider.maxValue = max;
            slider.wholeNumbers = true;
            // The three parts come first, so the Value text added next is child 3, the label the
            // tests read.
            foreach (var part in new[] { "Background", "Fill Area", "Handle Slide Area" }) Part(slider, part);
            Child<Text>(slider, "Value");
            var label = AddTo<LobbyOptionSlider>(slider);
            // Percentage sliders get no names and use ChangeDynamic; antialiasing names its four
            // modes, so value 3 shows CTAA; the rest share one list.
            label.textNum = percent ? new string[0] : slider == op.antialiasing ? new[] { "Off", "FXAA", "SMAA", "CTAA" } : new[] { "Off", "Low", "Medium", "High", "4", "5", "6", "7", "8", "9", "10" };
            if (percent) slider.onValueChanged.AddListener(_ => label.ChangeDynamic(slider));
            else slider.onValueChanged.AddListener(_ => label.Change(slider));
        }
        return o;
    }

    // The Lobby scene: Lobby, LobbyWizard and Options on one object, its panels, and the wizard's Yes/No buttons.
    void BuildLobby()
    {
        var bf = new BinaryFormatter();
        using (var stream = File.Create(GamePath("User.dat"))) bf.Serialize(stream, new Lobby.UserData { nickName = "Ada" });
        lobby = Add<Lobby>();
        AddTo<LobbyAnimator>(lobby);
        lobby.masterMixer = new AudioMixer("Master");
        lobby.panels = Enumerable.Range(0, 6).Select(i => Child<CanvasGroup>(lobby, "Panel" + i)).ToArray();
        wizard = AddTo<LobbyWizard>(lobby);
        // The panels, the menu and the wizard all start hidden and closed to input, so a test sees
        // only what the lobby itself opens.
        foreach (var cg in lobby.panels.Append(lobby.menuCG).Append(wizard.cg))
        {
            cg.alpha = 0;
            cg.interactable = cg.blocksRaycasts = false;
        }
        wizard.panels = new GameObject[4];
        yes = new Button[3];
        no = new Button[3];
        // Step 3 is built and then the loop stops, so only the first three steps get Yes and No
        // buttons.
        for (int i = 0; i < wizard.panels.Length; i++)
        {
            wizard.panels[i] = Part(wizard.cg, "Step" + i);
            if (i == 3) break;
            // Copied so each listener keeps its own step number rather than the shared loop
            // variable.
            int n = i;
            yes[i] = Child<Button>(wizard.panels[i].transform, "Yes");
            yes[i].onClick.AddListener(() => wizard.ResponseYes(n));
            no[i] = Child<Button>(wizard.panels[i].transform, "No");
            no[i].onClick.AddListener(() => wizard.ResponseNo(n));
        }
        options = AddOptions(AddTo<Options>(lobby));
        Wake();
    }

    [Fact]
    public void FirstRunWritesTheDefaultsAndTheWizardsAnswersAreSavedAppliedAndReadBackOnTheNextStart()
    {
        BuildLobby();

        // On this first run the defaults are in place right after Wake: master 100, wizard not
        // done, quality level 1, SMAA, and master volume 0, the curve's value at 100.
        Assert.Equal(100, Config().master);
        Assert.False(Config().wizard);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal(PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing, options.ppl.antialiasingMode);
        Assert.True(options.masterMixer.GetFloat("OptionMasterVol", out float vol) && vol == 0f);

        Assert.True(Host.RunUntil(() => wizard.cg.interactable, 6f));
        Click(yes[0]);
        Host.Run(0.1f);
        Click(yes[1]);
        Host.Run(0.1f);
        Click(no[2]);
        Assert.True(Host.RunUntil(() => lobby.menuCG.interactable, 8f));

        Assert.Equal(0f, wizard.cg.alpha);
        var saved = Config();
        Assert.True(saved.wizard);
        // The answers yes, yes, no are saved as antialiasing 3 and global illumination 0.
        Assert.Equal(3, saved.antialiasing);
        Assert.Equal(0, saved.globalIllumination);
        // With antialiasing 3, CTAA is enabled, the post-process layer's own antialiasing is None,
        // and the label shows CTAA.
        Assert.True(options.ppl.GetComponent<CTAA_PC>().CTAA_Enabled);
        Assert.Equal(PostProcessLayer.Antialiasing.None, options.ppl.antialiasingMode);
        Assert.Equal("CTAA", options.op.antialiasing.transform.GetChild(3).GetComponent<Text>().text);

        Restart();
        BuildLobby();
        // On the second start the wizard stays hidden, and the saved antialiasing is applied
        // again.
        Assert.True(Host.RunUntil(() => lobby.menuCG.interactable, 6f));

        Assert.Equal(0f, wizard.cg.alpha);
        Assert.Equal(3, Global.options.antialiasing);
        Assert.True(options.ppl.GetComponent<CTAA_PC>().CTAA_Enabled);
    }

    [Fact]
    public void AnOptionChangedInTheGamesPromptIsSavedAndAppliedToMixerQualityWorldDetailAndGI()
    {
        var level = Add<Level>();
        level.giLightIntensity = 0.4f;
        Add<Guest>();
        var world = Add<WorldDetail>();
        world.roomLightMat = new Material((Shader)null);
        world.detailLevelObj = new[] { Part(world, "Low"), Part(world, "Medium"), Part(world, "High") };
        var cam = Add<Camera>("Main Camera");
        var gi = AddTo<SEGIPresets>(cam);
        gi.presets = Enumerable.Range(0, 4).Select(i => ScriptableObject.CreateInstance<SEGIPreset>()).ToArray();
        // Only preset 2 has 20 cone trace steps, so a count of 20 after applying shows that global
        // illumination 2 picked preset 2.
        gi.presets[2].coneTraceSteps = 20;
        Global.segi = AddTo<SEGI>(cam); // Controller.Awake registers the main camera's SEGI
        var menu = Add<InGameMenu>();
        menu.panels = new RectTransform[3];
        menu.topVector = new Vector2[3];
        menu.lp.isLobby = false;
        for (int i = 0; i < 3; i++) AddTo<CanvasGroup>(menu.panels[i] = Child<RectTransform>(menu, "Panel" + i));
        menu.op = AddTo<OptionsPrompt>(menu.panels[2]);
        var o = Add<Options>();
        // Options shares the menu's prompt, so the sliders changed on panel 2 are the ones it
        // saves.
        o.op = menu.op;
        options = AddOptions(o);
        var apply = Child<Button>(menu.panels[2], "Apply");
        apply.onClick.AddListener(options.SaveCurrent);
        Wake();

        menu.ShowPanel(2);
        Host.Run(1f);
        menu.op.worldDetail.value = 0;
        menu.op.globalIllumination.value = 2;
        menu.op.master.value = 40;
        menu.op.texture.value = 2;
        Click(apply);

        var saved = Config();
        Assert.Equal((0, 2, 40, 2), (saved.worldDetail, saved.globalIllumination, saved.master, saved.texture));
        // World detail 0 turns on the low detail object and turns off the high one.
        Assert.True(world.detailLevelObj[0].activeSelf);
        Assert.False(world.detailLevelObj[2].activeSelf);
        Assert.Equal(20, Global.segi.coneTraceSteps);
        // Ambient intensity takes the level's giLightIntensity of 0.4.
        Assert.Equal(0.4f, RenderSettings.ambientIntensity);
        Assert.True(options.masterMixer.GetFloat("OptionMasterVol", out float vol));
        Assert.Equal(options.audioCurve.Evaluate(40), vol);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        // The percentage label shows the slider value with a percent sign.
        Assert.Equal("40%", menu.op.master.transform.GetChild(3).GetComponent<Text>().text);
    }

    [Fact]
    public void AConfigThatIsNotJsonIsReplacedByTheDefaults()
    {
        // Key-value text rather than JSON; neither value in it is expected to be kept.
        File.WriteAllText(GamePath("Config.dat"), "shadow=1;master=30");
        options = AddOptions(Add<Options>());
        Wake();

        Assert.Equal(100, Config().master);
        Assert.Equal(100, Global.options.master);
        // Both the rewritten file and Global.options hold the defaults, including master 100 and
        // world detail 2.
        Assert.Equal(2, Global.options.worldDetail);
    }
}
