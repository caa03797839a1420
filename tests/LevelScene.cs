// The host's part for a stage: builds a stage's scene as the scene and its prefabs hold it (the master
// object with Loader and the GameStart receivers, the other managers, the object tagged "Level", the
// grid, the camera, the data assets), with the plainest inspector values that let the game run.
// It holds no game logic.
using System;
using System.IO;
using System.Linq;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class LevelScene : GameScene
{
    // On the master object, in the scene's order: Loader sends GameStart / LoadGameStart to its own object.
    static readonly Type[] onMaster =
    {
        typeof(Loader), typeof(Tavern), typeof(Controller), typeof(LoadAnimator), typeof(EndLevel), typeof(Track),
        typeof(LoadZone), typeof(LoadItemPlacer), typeof(Money), typeof(Date), typeof(Research), typeof(MessageCenter),
        typeof(EarthQuake), typeof(Dirt), typeof(Wasabi), typeof(EnemyManager), typeof(Staff), typeof(MailController),
        typeof(MagazineController)
    };
    static readonly Type[] elsewhere = { typeof(Lobby), typeof(Level) };

    public readonly Loader loader;
    public readonly Level level;
    public readonly Camera cam;
    public readonly GridPanel[,] grid;
    public readonly Button closeInstructions;

    public LevelScene(int stage = 1, int size = 8)
    {
        Global.levelToLoad = stage;
        cam = Add<Camera>("Main Camera");
        cam.tag = "MainCamera";
        level = Add<Level>("Level");
        level.tag = "Level";
        level.levelInt = stage;
        level.levelTitle = "Stage " + stage;
        level.lordName = "Lord";
        level.maxLoan = 10000;
        var points = Child<Transform>(level, "points");
        level.spawnPoints.Add(Child<Transform>(points, "SpawnPoint"));
        level.gatePoints.Add(Child<Transform>(points, "GatePoint"));
        level.exitPoints.Add(Child<Transform>(points, "ExitPoint"));

        var gridRoot = Add<Transform>("GridRoot");
        gridRoot.tag = "GridRoot";
        grid = new GridPanel[size, size];
        for (int x = 0; x < size; x++)
            for (int z = 0; z < size; z++)
            {
                var tile = grid[x, z] = Child<GridPanel>(gridRoot, "Grid_" + x + "_" + z);
                tile.transform.position = new Vector3(x, 0f, z);
                tile.gridID = x * size + z;
                AddTo<BoxCollider>(tile).size = new Vector3(1f, 0.1f, 1f);
            }
        for (int x = 0; x < size; x++)
            for (int z = 0; z < size; z++)
                grid[x, z].nextTo = new[] { (x, z + 1), (x + 1, z), (x, z - 1), (x - 1, z) }
                    .Where(p => p.Item1 >= 0 && p.Item2 >= 0 && p.Item1 < size && p.Item2 < size).Select(p => grid[p.Item1, p.Item2]).ToArray();
        level.gridCount = size * size;

        Directory.CreateDirectory(GamePath("Saves"));
        Directory.CreateDirectory(GamePath("Lang"));
        var panel = Add<Panel>("Panels");
        panel.panels = Enumerable.Range(0, 9).Select(i => Child<CanvasGroup>(panel, "Panel" + i)).ToArray();
        foreach (var cg in panel.panels) AddTo<PanelAnimator>(cg);
        foreach (var cg in panel.panels) cg.alpha = 0f;
        var itemPanel = AddTo<ItemPanel>(panel.panels[1]);
        AddTo<CanvasGroup>(itemPanel.itemPreviewImage);
        for (int i = 0; i < level.availableItems.Length; i++)
        {
            var barObject = new GameObject("ItemBar" + i);
            barObject.transform.SetParent(itemPanel.itemListRoot, false);
            var bar = barObject.AddComponent<UI_ItemBar>();
            foreach (var part in new[] { "bar", "icon", "brnMid" }) Child<Text>(Child<Transform>(bar, part), "text");
            bar.barBoxText = bar.GetComponentInChildren<Text>();
            bar.itemObj = Host.NewPrefab("Item" + i, typeof(Item));
            Child<Transform>(bar.itemObj.transform, "itemSpacer");
        }
        AddTo<StaffPanel>(panel.panels[2]);
        AddTo<StaffManager>(panel.panels[3]);

        loader = Add<Loader>("Master");
        foreach (var type in onMaster.Skip(1)) AddTo(loader.gameObject, type);
        foreach (var type in Managers().Except(onMaster).Except(elsewhere).Except(new[] { typeof(Panel), typeof(StaffPanel), typeof(StaffManager) })) Add(type);

        var menu = FindIn<InGameMenu>();
        menu.panels = new[] { menu.slp.transform, menu.lp.transform, menu.op.transform }.Select(t => t.gameObject.AddComponent<RectTransform>()).ToArray();
        foreach (var rt in menu.panels) AddTo<CanvasGroup>(rt);
        menu.lp.isLobby = false;
        menu.lp.sgb = Enumerable.Range(0, 8).Select(i => Child<SaveGameBar>(menu.lp, "LoadBar" + i)).ToArray();
        menu.slp.sgb = Enumerable.Range(0, 8).Select(i => Child<SaveGameBar>(menu.slp, "SaveBar" + i)).ToArray();
        menu.slp.lgb = menu.lp.sgb;
        menu.topVector = new Vector2[3];

        closeInstructions = Child<Button>(loader.instructionWindow, "Continue");
        closeInstructions.onClick.AddListener(loader.CloseInitialInstructions);

        var policy = FindIn<Policy>();
        foreach (var slider in new[] { policy.maidenSlider, policy.bartenderSlider, policy.handymanSlider, policy.receptionistSlider }) AddTo<SliderPolicy>(slider);

        var controller = loader.GetComponent<Controller>();
        controller.managerScrollRect = Child<RectTransform>(Child<RectTransform>(controller, "ManagerView"), "Content");
        controller.mailScrollRect = Child<RectTransform>(Child<RectTransform>(controller, "MailView"), "Content");
        AddTo<CanvasGroup>(FindIn<Feedback>());
        var options = Add<Options>();
        options.ppp = controller.ppp;
        controller.timeIcon = Enumerable.Range(0, 3).Select(i => Child<Image>(controller, "TimeIcon" + i)).ToArray();
        foreach (var animator in roots.SelectMany(r => r.GetComponentsInChildren<SpriteAnimator>(true))) animator.curve = new[] { new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)) };
        foreach (var effect in new[] { typeof(Bloom), typeof(ChromaticAberration), typeof(AmbientOcclusion), typeof(MotionBlur) }) controller.ppp.AddSettings(effect);
        var date = loader.GetComponent<Date>();
        date.monthName = new[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
        date.fullMonthName = new[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
        date.monthDay = new[] { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
        loader.GetComponent<LoadAnimator>().tipTexts.Add("Keep the guests happy.");
    }

    // The stage opens: the instruction window drops, the player continues, and the game starts.
    public void Start()
    {
        Wake();
        Assert.True(Host.RunUntil(() => loader.instructionCG.interactable, 30f));
        Click(closeInstructions);
        Assert.True(Host.RunUntil(() => Global.tavern.gameStarted, 30f));
    }

    public T FindIn<T>() where T : Component => roots.Select(r => r.GetComponentInChildren<T>(true)).First(c => c != null);

    // Every manager the game registers in Global.
    static Type[] Managers() => typeof(Global).GetFields().Select(f => f.FieldType)
        .Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && t.Assembly == typeof(Global).Assembly).Distinct().ToArray();
}
