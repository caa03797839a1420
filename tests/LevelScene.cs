// The host's part for a stage: builds a stage's scene as the scene and its prefabs hold it (the master
// object with Loader and the GameStart receivers, the other managers, the object tagged "Level", the
// grid, the camera, the data assets), with the plainest inspector values that let the game run.
// It holds no game logic.
using System;
using System.IO;
using System.Linq;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine;
using UnityEngine.AI;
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
    /// <summary>
    /// Managers that get no object of their own below: Level has its tagged object built in the
    /// constructor, and Lobby is left out of a stage.
    /// </summary>
    static readonly Type[] elsewhere = { typeof(Lobby), typeof(Level) };

    public readonly Loader loader;
    public readonly Level level;
    public readonly Camera cam;
    public readonly GridPanel[,] grid;
    public readonly Button closeInstructions;
    // The grid panels' layer (the furniture's grid mask is 1 << 10).
    public const int GridLayer = 10;

    /// <summary>
    /// stage sets Global.levelToLoad and the level's number and title. size is the side of the
    /// square grid, so the default makes 8 × 8 tiles.
    /// </summary>
    public LevelScene(int stage = 1, int size = 8, GameScene running = null) : base(running)
    {
        // Set first, before any object of the stage exists.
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
        // Guests come from the road before the main gate, pass its gate point and go back to the road.
        (level.spawnPoints[0].position, level.gatePoints[0].position, level.exitPoints[0].position) = (new Vector3(3f, 0f, -5f), new Vector3(3f, 0f, -1.5f), new Vector3(3f, 0f, -5f));

        var gridRoot = Add<Transform>("GridRoot");
        gridRoot.tag = "GridRoot";
        grid = new GridPanel[size, size];
        for (int x = 0; x < size; x++)
            for (int z = 0; z < size; z++)
            {
                // Tiles are 2 units apart from the origin. With size 8, grid[2, 1] sits at (4,
                // 0.1, 2) with gridID 2 × 8 + 1 = 17.
                var tile = grid[x, z] = Child<GridPanel>(gridRoot, "Grid_" + x + "_" + z);
                tile.transform.position = new Vector3(2f * x, 0.1f, 2f * z);
                tile.gridID = x * size + z;
                tile.gameObject.layer = GridLayer;
                // A 2 × 2 collider on tiles spaced 2 apart leaves no gap between neighbouring
                // tiles.
                AddTo<BoxCollider>(tile).size = new Vector3(2f, 0.1f, 2f);
                tile.previewFloor.AddComponent<MeshRenderer>();
            }
        for (int x = 0; x < size; x++)
            for (int z = 0; z < size; z++)
                grid[x, z].nextTo = new[] { (x - 1, z), (x, z + 1), (x + 1, z), (x, z - 1) }
                    .Select(p => p.Item1 >= 0 && p.Item2 >= 0 && p.Item1 < size && p.Item2 < size ? grid[p.Item1, p.Item2] : null).ToArray();
        // 64 for the default 8 × 8.
        level.gridCount = size * size;

        // Before the gate: the signboard showing the opening countdown (its detector, shown with the countdown, speeds it up
        // while pressed), the main gate opening on its "Open" trigger, and the long signboard the player clicks to name the tavern.
        var signboard = Add<Signboard>("Signboard");
        signboard.tag = "Signboards";
        signboard.transform.position = new Vector3(3f, 1f, -3f);
        signboard.signBoardDetector.AddComponent<BoxCollider>();
        AddTo(signboard.signBoardDetector, typeof(SignboardDetector));
        signboard.signBoardDetector.SetActive(false);
        level.signBoards.Add(signboard.gameObject);
        var mainGate = Add<MainDoor>("MainGate");
        mainGate.tag = "MainGate";
        mainGate.transform.position = new Vector3(3f, 0f, -1.5f);
        AddTo<Animator>(mainGate);
        // With playOnAwake off, the source plays only when the game starts it.
        AddTo<AudioSource>(mainGate).playOnAwake = false;
        // 44 100 samples at 44 100 Hz make a one-second mono clip, left silent.
        mainGate.gateOpenSound = AudioClip.Create("GateOpen", 44100, 1, 44100, false);
        level.mainGates.Add(mainGate.gameObject);
        var longboard = Add<Longboard>("LongSignboard");
        longboard.tag = "LongSignboard";
        longboard.transform.position = new Vector3(6f, 1f, -3f);
        AddTo<BoxCollider>(longboard);
        level.longBoards.Add(longboard);

        // The save and language folders under the game path exist before the game looks in them.
        Directory.CreateDirectory(GamePath("Saves"));
        Directory.CreateDirectory(GamePath("Lang"));
        var panel = Add<Panel>("Panels");
        // Nine panels. The stage uses 0 for the zone buttons, 1 for the items, 2 and 3 for the
        // staff and 6 for the trade bars, and the property purchase shows on 7.
        panel.panels = Enumerable.Range(0, 9).Select(i => Child<CanvasGroup>(panel, "Panel" + i)).ToArray();
        foreach (var cg in panel.panels) cg.gameObject.AddComponent<RectTransform>();
        foreach (var cg in panel.panels) AddTo<PanelAnimator>(cg);
        // All start fully transparent.
        foreach (var cg in panel.panels) cg.alpha = 0f;
        var itemPanel = AddTo<ItemPanel>(panel.panels[1]);
        AddTo<CanvasGroup>(itemPanel.itemPreviewImage);
        // The item panel: a bar for each item kind the stage may offer.
        level.availableItems = new bool[itemKinds.Length];
        for (int i = 0; i < level.availableItems.Length; i++)
        {
            var barObject = new GameObject("ItemBar" + i);
            barObject.transform.SetParent(itemPanel.itemListRoot, false);
            var bar = barObject.AddComponent<UI_ItemBar>();
            foreach (var part in new[] { "bar", "icon", "brnMid" }) Child<Text>(Child<Transform>(bar, part), "text");
            // GetComponentInChildren takes the first Text it finds, the one under the "bar" part,
            // since that part is made first.
            bar.barBoxText = bar.GetComponentInChildren<Text>();
            // One item prefab per bar, named by its index; AddItems fills each in by that same
            // index.
            bar.itemObj = Host.NewPrefab("Item" + i, typeof(Item));
            // ItemPrefab finds this child by the name "itemSpacer", so the name must not change.
            Child<Transform>(bar.itemObj.transform, "itemSpacer");
        }
        AddTo<StaffPanel>(panel.panels[2]);
        AddTo<StaffManager>(panel.panels[3]);

        loader = Add<Loader>("Master");
        // Loader is already on the object Add made, so Skip(1) keeps it from being added twice.
        // The rest follow in the scene's order.
        foreach (var type in onMaster.Skip(1)) AddTo(loader.gameObject, type);
        // Every other manager Global holds gets an object of its own. The exceptions are those
        // already on the master, Lobby and Level, and the Panel and the two panel scripts placed
        // on the panels.
        foreach (var type in Managers().Except(onMaster).Except(elsewhere).Except(new[] { typeof(Panel), typeof(StaffPanel), typeof(StaffManager) })) Add(type);

        // The tavern's name prompt (each field ticks its name as it is typed, the set button keeps the new names),
        // and the opening fireworks: launchers that wait for the opening, and their launch sound.
        var namePrompt = loader.GetComponent<Tavern>();
        namePrompt.tnIF.onValueChanged.AddListener(_ => namePrompt.CheckFirstIF());
        namePrompt.sbIF.onValueChanged.AddListener(_ => namePrompt.CheckSecondIF());
        namePrompt.nameSetButton.onClick.AddListener(() => namePrompt.CloseNamePrompt(true));
        var fireworks = namePrompt.fireworks;
        foreach (var launcher in fireworks.fireWorks)
        {
            // MainModule is a struct, but its setters write through to the particle system, so
            // setting the local copy is enough.
            var main = launcher.main;
            (main.playOnAwake, main.loop) = (false, false);
        }
        // Half a second of silence: 22 050 samples at 44 100 Hz.
        fireworks.launchSound = AudioClip.Create("FireworkLaunch", 22050, 1, 44100, false);
        // The guests the stage sends, a prefab a class in the order of the level's probabilities, and the group reservations beside them.
        var guests = FindIn<Guest>();
        AddTo<EmergencyControl>(guests);
        guests.guestObj = new[] { AI_guest.AIClass.localGuest, AI_guest.AIClass.wizard, AI_guest.AIClass.warrior, AI_guest.AIClass.barbarian,
            AI_guest.AIClass.bard, AI_guest.AIClass.mage, AI_guest.AIClass.rogue, AI_guest.AIClass.jester }.Select(GuestPrefab).ToArray();
        guests.localGuestMat = new[] { new Material((Shader)null) { name = "LocalGuest" } };
        Material[] Skin(string name) => new[] { new Material((Shader)null) { name = name } };
        (guests.wizardMat, guests.warriorMat, guests.barbarianMat, guests.bardMat) = (Skin("Wizard"), Skin("Warrior"), Skin("Barbarian"), Skin("Bard"));
        (guests.mageMat, guests.rogueMat, guests.jesterMat) = (Skin("Mage"), Skin("Rogue"), Skin("Jester"));
        // The guests' two yawns, one of which a guest gives as it goes to bed.
        guests.guestSounds = Enumerable.Range(0, 2).Select(i => AudioClip.Create("Yawn" + i, 22050, 1, 44100, false)).ToArray();
        // The coupon and the discount note a guest holds in its right hand, and the rig two fighters take their places at, facing each other.
        (guests.couponObj, guests.discountObj) = (Host.NewPrefab("Coupon", typeof(MeshRenderer)), Host.NewPrefab("Discount", typeof(MeshRenderer)));
        guests.fightRigObj = Host.NewPrefab("FightRig");
        var fightRig = (FightRig)AddTo(guests.fightRigObj, typeof(FightRig));
        (fightRig.fightPosOne.localPosition, fightRig.fightPosOne.localRotation) = (new Vector3(-0.8f, 0f, 0f), Quaternion.Euler(0f, 90f, 0f));
        (fightRig.fightPosTwo.localPosition, fightRig.fightPosTwo.localRotation) = (new Vector3(0.8f, 0f, 0f), Quaternion.Euler(0f, -90f, 0f));
        level.probLocalGuest = 100;
        // The end scroll: it flies from its entry point to before the camera and opens on its yes and no buttons.
        var endLevel = loader.GetComponent<EndLevel>();
        endLevel.scrollObj.SetParent(endLevel.root.transform, false);
        endLevel.scrollbtns.transform.SetParent(endLevel.scrollObj, false);
        endLevel.scrollbtns.SetActive(false);
        endLevel.scrollScreenPos.SetParent(cam.transform, false);
        // Three units in front of the camera, as a child of it.
        endLevel.scrollScreenPos.localPosition = new Vector3(0f, 0f, 3f);
        foreach (var yes in new[] { true, false })
        {
            var scrollButton = Child<ScrollButton>(endLevel.scrollbtns.transform, yes ? "Yes" : "No");
            scrollButton.isYes = yes;
            // Yes sits on the left and no on the right, 1.6 apart, each with a box to click.
            scrollButton.transform.localPosition = new Vector3(yes ? -0.8f : 0.8f, -0.6f, 0f);
            AddTo<BoxCollider>(scrollButton).size = new Vector3(0.8f, 0.3f, 0.1f);
        }

        var menu = FindIn<InGameMenu>();
        menu.panels = new[] { menu.slp.transform, menu.lp.transform, menu.op.transform }.Select(t => t.gameObject.AddComponent<RectTransform>()).ToArray();
        foreach (var rt in menu.panels) AddTo<CanvasGroup>(rt);
        // The menu, its panels and the save prompts start hidden; the save and load bars (the autosave's is load bar 8) and the option sliders with their labels.
        foreach (var g in menu.panels.Select(p => p.GetComponent<CanvasGroup>()).Append(menu.menuCG).Append(menu.cg).Append(menu.slp.saveNameCG).Append(menu.slp.overwriteCG))
        {
            g.alpha = 0f;
            g.interactable = g.blocksRaycasts = false;
        }
        menu.lp.isLobby = false;
        menu.lp.sgb = Enumerable.Range(0, 8).Select(i => Child<SaveGameBar>(menu.lp, "LoadBar" + i)).ToArray();
        menu.slp.sgb = Enumerable.Range(0, 8).Select(i => Child<SaveGameBar>(menu.slp, "SaveBar" + i)).ToArray();
        // The save prompt shares the load prompt's bars rather than making its own.
        menu.slp.lgb = menu.lp.sgb;
        menu.lp.asgb = Child<SaveGameBar>(menu.lp, "AutoSaveBar");
        // Nine load bars in all: i = 8 is the autosave bar, numbered 8 after the eight slots.
        for (int i = 0; i < 9; i++) SaveBarParts(i < 8 ? menu.lp.sgb[i] : menu.lp.asgb, i);
        // Only the save prompt's own bars are flagged as save bars.
        for (int i = 0; i < 8; i++) SaveBarParts(menu.slp.sgb[i], i).isSavebar = true;
        // Each prompt gets its own array of eight empty saves.
        menu.lp.sdList = EmptySlots();
        menu.slp.sdList = EmptySlots();
        var op = menu.op;
        foreach (var (slider, max) in new[] { (op.shadow, 1), (op.antialiasing, 3), (op.texture, 2), (op.master, 100), (op.music, 100), (op.sfx, 100), (op.keyboard, 1), (op.fullScreen, 1),
            (op.uiScale, 10), (op.worldDetail, 2), (op.ssao, 2), (op.motionBlur, 1), (op.globalIllumination, 3), (op.cursorSettings, 2), (op.autoSave, 5) })
        {
            slider.maxValue = max;
            slider.wholeNumbers = true;
            foreach (var part in new[] { "Background", "Fill Area", "Handle Slide Area" }) Child<RectTransform>(slider, part);
            Child<Text>(slider, "Value");
            // One label per whole value from 0 to max, so the volume sliders get 101 and the
            // on/off ones 2.
            AddTo<LobbyOptionSlider>(slider).textNum = Enumerable.Range(0, max + 1).Select(n => n.ToString()).ToArray();
        }
        menu.topVector = new Vector2[5];

        closeInstructions = Child<Button>(loader.instructionWindow, "Continue");
        // Start clicks this button to leave the instruction window.
        closeInstructions.onClick.AddListener(loader.CloseInitialInstructions);

        var policy = FindIn<Policy>();
        foreach (var slider in new[] { policy.maidenSlider, policy.bartenderSlider, policy.handymanSlider, policy.receptionistSlider }) AddTo<SliderPolicy>(slider);
        // Each fee and wage has its own click box.
        foreach (var field in typeof(Policy).GetFields().Where(f => f.FieldType == typeof(ClickBox))) field.SetValue(policy, Child<ClickBox>(policy, field.Name));
        // The true also reaches inactive boxes, so every box caps at 1000.
        foreach (var box in policy.GetComponentsInChildren<ClickBox>(true)) box.maxVal = 1000;
        // The wait-or-leave toggles, one per WaitLeaveController.WaitType, each a button that flips its queue's policy.
        policy.wl = ((WaitLeaveController.WaitType[])Enum.GetValues(typeof(WaitLeaveController.WaitType))).Select(t =>
        {
            var toggle = Child<WaitLeaveController>(policy, "Wait_" + t);
            toggle.type = t;
            AddTo<Button>(toggle).onClick.AddListener(toggle.Toggle);
            return toggle;
        }).ToArray();
        // The tolerance sliders run 0 to 20 (five percent a step); moving one sets its job's tolerance and its label.
        var toleranceSliders = new[] { policy.maidenSlider, policy.bartenderSlider, policy.handymanSlider, policy.receptionistSlider };
        for (int i = 0; i < toleranceSliders.Length; i++)
        {
            // The copies give each listener its own slider and job. The lambda would otherwise
            // capture the loop's single i, which ends at 4 for every slider.
            var (slider, job) = (toleranceSliders[i], i);
            (slider.maxValue, slider.wholeNumbers) = (20f, true);
            slider.onValueChanged.AddListener(_ => { policy.SetSliderChange(job); slider.GetComponent<SliderPolicy>().SetSlider(slider); });
        }
        // The magazines: each with its editor, its volumes' pages and covers and its reply to unsubscribing; the stage starts each at its
        // first volume, and the policy shows a subscription toggle for each.
        var magazines = loader.GetComponent<MagazineController>();
        magazines.m.mags.AddRange(new[] { "The Innkeeper's Digest", "Coin and Crown" }.Select(title => new Magazine
        {
            magTitle = title, magAddVol = " Vol. {0}", magEditor = title + " Editor", unsubscribeText = "Sorry to see you go.",
            magContent = Enumerable.Range(0, 4).Select(v => title + ", volume " + v + ".").ToList(),
            magImg = Enumerable.Range(0, 4).Select(v => Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero)).ToList()
        }));
        (magazines.subscribed, magazines.lastVol) = (new bool[2], new int[2]);
        FindIn<LevelMagazine>().startingMag = new[] { 1, 1 };
        policy.sub = Enumerable.Range(0, 2).Select(i => Child<Subscription>(policy, "Subscription" + i)).ToArray();
        // refNum is the magazine's index in the list.
        for (int i = 0; i < policy.sub.Length; i++) policy.sub[i].refNum = i;

        var controller = loader.GetComponent<Controller>();
        controller.managerScrollRect = Child<RectTransform>(Child<RectTransform>(controller, "ManagerView"), "Content");
        controller.mailScrollRect = Child<RectTransform>(Child<RectTransform>(controller, "MailView"), "Content");
        AddTo<CanvasGroup>(FindIn<Feedback>());
        AddTo<CanvasGroup>(FindIn<TutorialController>().box);
        var options = Add<Options>();
        // Options works on the same post-processing profile as the controller.
        options.ppp = controller.ppp;
        controller.timeIcon = Enumerable.Range(0, 3).Select(i => Child<Image>(controller, "TimeIcon" + i)).ToArray();

        // The camera rig: the main camera sits on one of three zoom pivots, looking down at the rig from 52, 60 or 68 units,
        // past the 40 units where the zone drag's ground line starts.
        controller.camRig = Add<Transform>("CamRig");
        controller.camRot = Child<Transform>(controller.camRig, "CamRot");
        controller.camCenter = Child<Transform>(controller.camRig, "CamCenter");
        controller.p_transform = Enumerable.Range(0, 3).Select(i => Child<Transform>(controller.camRot, "CamPivot" + i)).ToArray();
        // The direction (−1, 1.4142, 1) is 2 long, so 26, 30 and 34 give 52, 60 and 68 units. At
        // 52 the pivot stands 36.8 up.
        for (int i = 0; i < 3; i++) controller.p_transform[i].localPosition = new Vector3(-1f, 1.4142f, 1f) * (26f + 4f * i);
        // Pitched 45° down and turned 135°, the forward axis is (0.5, −0.707, −0.5), the pivot's
        // direction reversed. Each pivot therefore looks straight at the rig's centre.
        foreach (var pivot in controller.p_transform) pivot.localRotation = Quaternion.Euler(45f, 135f, 0f);
        // One entry per zoom level; the p_ arrays repeat them value for value.
        controller.camSize = new[] { 30f, 40f, 50f };
        controller.clipNear = new[] { 1f, 3f, 5f };
        controller.clipFar = new[] { 100f, 150f, 200f };
        controller.p_camSize = new[] { 30f, 40f, 50f };
        controller.p_clipNear = new[] { 1f, 3f, 5f };
        controller.p_clipFar = new[] { 100f, 150f, 200f };
        // Zoom level 1 matches the camera placed on pivot 1 below.
        controller.zoomLevel = 1;
        cam.transform.SetParent(controller.camRot, false);
        cam.transform.localPosition = controller.p_transform[1].localPosition;
        cam.transform.localRotation = controller.p_transform[1].localRotation;
        cam.fieldOfView = 40f;
        controller.mainCam = cam;
        controller.uiCam = Child<Camera>(cam, "UI Camera");
        controller.antiJitterCam = Child<Camera>(cam, "AntiJitter Camera");
        controller.zoomNavigation.levelBox = Enumerable.Range(0, 3).Select(i => Child<Image>(controller.zoomNavigation, "LevelBox" + i)).ToArray();

        // The HUD's speed panel: pause, normal and fast buttons in the bottom right, under the clock lock until a clock stands.
        var hud = Add<RectTransform>("HUD");
        AddTo<Canvas>(hud);
        AddTo<GraphicRaycaster>(hud);
        // Unity UI buttons receive clicks only through an EventSystem with an input module.
        AddTo<UnityEngine.EventSystems.StandaloneInputModule>(Add<UnityEngine.EventSystems.EventSystem>("EventSystem"));
        var speedPanel = Child<RectTransform>(hud, "SpeedPanel");
        speedPanel.sizeDelta = new Vector2(180f, 60f);
        speedPanel.anchoredPosition = new Vector2(800f, -480f);
        var speedActions = new UnityEngine.Events.UnityAction[] { controller.SetPauseSpeed, controller.SetNormalSpeed, controller.SetFastSpeed };
        for (int i = 0; i < 3; i++)
        {
            var speedButton = Child<RectTransform>(speedPanel, "SpeedButton" + i);
            speedButton.sizeDelta = new Vector2(60f, 60f);
            // Three 60-wide buttons centred at −60, 0 and 60 span −90 to 90, the panel's 180
            // width.
            speedButton.anchoredPosition = new Vector2(-60f + 60f * i, 0f);
            AddTo<Image>(speedButton);
            AddTo<Button>(speedButton).onClick.AddListener(speedActions[i]);
        }
        controller.speedPanel = AddTo<ChainAnimator>(speedPanel);
        // The lock image covers the whole speed panel.
        controller.speedPanel.lockImg.rectTransform.sizeDelta = speedPanel.sizeDelta;
        controller.speedPanel.unlockAnimation.gameObject.SetActive(false);
        // Only the SpriteAnimators present at this point get the straight 0-to-1 curve, whose
        // tangents of 1 match its slope. Any made later keeps its own.
        foreach (var animator in roots.SelectMany(r => r.GetComponentsInChildren<SpriteAnimator>(true))) animator.curve = new[] { new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)) };
        foreach (var effect in new[] { typeof(Bloom), typeof(ChromaticAberration), typeof(AmbientOcclusion), typeof(MotionBlur) }) controller.ppp.AddSettings(effect);
        var date = loader.GetComponent<Date>();
        date.monthName = new[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
        date.fullMonthName = new[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
        // 365 days: February has 28 and there is no leap day.
        date.monthDay = new[] { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
        foreach (var weather in new[] { date.rainFX, date.snowFX })
        {
            // EmissionModule is a struct whose setters write through, as with the fireworks. Rain
            // and snow start without emission.
            var emission = weather.emission;
            emission.enabled = false;
        }
        // The league table: the player's tavern first, then the eight rivals.
        FindIn<Competition>().compList = Enumerable.Range(0, 9).Select(i => new Comp { nameOfComp = i == 0 ? "" : "Rival Tavern " + i, playerTavern = i == 0 }).ToList();
        // The rivals' goals over the stage, their growth curves (one per curve type), the trade schedule and the opening notice.
        var competition = FindIn<Competition>();
        (competition.compData.goalMonth, competition.compData.goalTavernOfTheYear, competition.compData.goalFinance, competition.compData.goalGuest, competition.compData.goalSalary) = (12, 100000, 50000, 2000, 3000);
        // A salad offer of 5 to 10 at 20 apiece, the price varying by 5. It first comes at time 1
        // and repeats every 1.
        competition.schedule.Add(new TradeOfferSchedule { recipe = TradeOffer.TradeRecipe.Salad, amountMin = 5, amountMax = 10, pricePer = 20, priceVariation = 5, isRepeating = true, appearTime = 1, repeatTime = 1 });
        var tavern = loader.GetComponent<Tavern>();
        AnimationCurve[] Rising() => Enumerable.Range(0, 4).Select(i => new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f))).ToArray();
        (tavern.valCurve, tavern.repCurve, tavern.guestCurve, tavern.finCurve, tavern.salaryCurve) = (Rising(), Rising(), Rising(), Rising(), Rising());
        loader.GetComponent<MessageCenter>().competitionInTheArea = "{0} has opened nearby.";
        // The helper's lines for its checks (staff, items, rooms, queues, gold, reputation, the name, the clock) and for a quake,
        // shown longer the longer they are.
        var center = loader.GetComponent<MessageCenter>();
        (center.bartender, center.moreBartender, center.lessBartender) = ("Hire a bartender.", "More bartenders would help.", "There are more bartenders than needed.");
        (center.receptionist, center.moreReceptionist, center.lessReceptionist) = ("Hire a receptionist.", "More receptionists would help.", "There are more receptionists than needed.");
        (center.handyman, center.moreHandyman, center.lessHandyman, center.receptionDesk) = ("Hire a handyman.", "More handymen would help.", "There are more handymen than needed.", "Place a reception desk.");
        (center.guestRoom, center.restRoom, center.staffRoom, center.study, center.gym) = ("Build a guest room.", "Build a restroom.", "Build a staff room.", "Build an arcane study.", "Build a gymnasium.");
        (center.tableQ, center.barQ, center.restroomQ, center.studyQ) = ("The table queue is long.", "The bar queue is long.", "The restroom queue is long.", "The study queue is long.");
        (center.gymQ, center.spaQ, center.guestroomQ, center.receptionQ) = ("The gym queue is long.", "The spa queue is long.", "The guest room queue is long.", "The reception queue is long.");
        (center.tavernOpen, center.lowMoney, center.criticalMoney) = ("The tavern is open!", "Gold is low.", "Gold is running out.");
        (center.lowReputation, center.remindReputation, center.halfwayReputation, center.maxReputation) = ("Reputation is low.", "Mind the reputation.", "Halfway to the reputation goal.", "The reputation goal is reached.");
        (center.warningNoTavernNameFirst, center.warningNoTavernName, center.askTavernName, center.adviseTavernName) = ("Name the tavern first.", "The tavern has no name.", "Click the long signboard to name the tavern.", "A named tavern gains reputation.");
        (center.noClockInfo, center.clockPurchased) = ("A standing clock unlocks the game speed.", "The game speed is unlocked.");
        (center.earthQuakeBefore, center.earthQuakeAfter) = (new[] { "The ground is shaking!" }, new[] { "The quake is over. Check the items." });
        // With flat tangents the curve eases between its keys: 0 at 0, 2 at 45, 4 at 90.
        FindIn<Helper>().helperDuration = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(90f, 4f));
        // The research panel's trade bars with their buy buttons, and its recipe boxes in TradeOffer.TradeRecipe order.
        var research = loader.GetComponent<Research>();
        // Panel 6 holds the three trade bars, and each buy button accepts its bar's offer.
        research.tradeBars = Enumerable.Range(0, 3).Select(i => Child<TradeBarController>(panel.panels[6], "TradeBar" + i)).ToArray();
        foreach (var bar in research.tradeBars) AddTo<Button>(bar.buyBtn).onClick.AddListener(bar.ClickBtnAccept);
        // Boxes are named after the recipe names, so box i is recipe i. tradedAvail has one count
        // per box.
        research.recipes = Enum.GetNames(typeof(TradeOffer.TradeRecipe)).Select(n => Child<RecipeBox>(research, n)).ToArray();
        research.tradedAvail = new int[research.recipes.Length];
        for (int i = 0; i < research.recipes.Length; i++)
        {
            (research.recipes[i].rName, research.recipes[i].selfRef) = (research.recipes[i].name, i);
            AddTo<Tip>(research.recipes[i]);
            research.recipes[i].gameObject.AddComponent<RectTransform>();
        }
        // The research team's letters, a large icon per recipe, and the proportion slider between new and improved recipes.
        (research.nextMenuTitle, research.nextMenuContent) = (new[] { "A new menu" }, new[] { "We have developed {0}." });
        (research.improveMenuTitle, research.improveMenuContent) = (new[] { "A better menu" }, new[] { "We have improved {0}." });
        // One large icon per recipe box, in the same order.
        research.foodHD = research.recipes.Select(r => Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero)).ToArray();
        // The dishes the kitchen sends out, one a recipe: a plate with the food on it, which goes as it is eaten.
        research.recipeObj = research.recipes.Select(r => AddTo(Host.NewPrefab(r.name + "Dish", typeof(MeshRenderer)), typeof(FoodPlate)).gameObject).ToArray();
        research.recipeSlider.maxValue = 100f;
        // The slider runs 0 to 100 and sets the research's proportion on every change.
        research.recipeSlider.onValueChanged.AddListener(_ => research.SetProportion(research.recipeSlider));
        // The quick message bars, idle until a message comes.
        var quickMsg = FindIn<QuickMsgController>();
        quickMsg.mbDisabled.AddRange(Enumerable.Range(0, 6).Select(i => AddTo<QuickMsgBar>(Child<RectTransform>(quickMsg, "QuickMsgBar" + i))));
        // The dust that gathers on the floor over time: a decal the cleaners find by its grid panel.
        loader.GetComponent<Dirt>().dirtObj = new[] { Host.NewPrefab("Dust", typeof(DirtController), typeof(ThreeEyedGames.Decal)) };
        // What a drunk guest throws up, a decal the cleaners find as they find dust.
        loader.GetComponent<Dirt>().vomitObj = new[] { Host.NewPrefab("Vomit", typeof(DirtController), typeof(ThreeEyedGames.Decal)) };
        // What a guest refused the restroom leaves behind, a decal the cleaners find as they find dust.
        var mess = loader.GetComponent<Dirt>().messObj = Host.NewPrefab("Mess", typeof(DirtController), typeof(ThreeEyedGames.Decal));
        mess.GetComponent<DirtController>().type = DirtController.Type.Mess;
        // The rats that come with it, running between two points of the level's rat-point group.
        var ratObj = loader.GetComponent<Dirt>().ratObj = Host.NewPrefab("Rat", typeof(Rat), typeof(Animator), typeof(SkinnedMeshRenderer), typeof(BoxCollider), typeof(NavMeshAgent), typeof(AudioSource));
        var rat = ratObj.GetComponent<Rat>();
        (rat.anim, rat.r, rat.bc, rat.agent, rat.speaker) = (ratObj.GetComponent<Animator>(), ratObj.GetComponent<SkinnedMeshRenderer>(), ratObj.GetComponent<BoxCollider>(), ratObj.GetComponent<NavMeshAgent>(), ratObj.GetComponent<AudioSource>());
        rat.agent.enabled = false;
        var ratPoints = new GameObject("RatPoints").AddComponent<RatPointsProperty>();
        ratPoints.transform.SetParent(level.transform, false);
        // Two rat points at x 0 and 2 × size (16 for 8), at z −2. That is just before the grid's
        // first row, which reaches down to z −1.
        foreach (var x in new[] { 0f, 2f * size }) PrefabChild(ratPoints.gameObject, "RatPoint").transform.localPosition = new Vector3(x, 0f, -2f);
        level.ratPoints.Add(ratPoints.transform);
        // The rat's corpse: its body thrown by the blow, the blood burst, and the pool of blood it leaves for the cleaners.
        var corpse = rat.corpseObj = Host.NewPrefab("RatCorpse", typeof(RatCorpse), typeof(ParticleSystem));
        var ratCorpse = corpse.GetComponent<RatCorpse>();
        (ratCorpse.fx, ratCorpse.curve) = (corpse.GetComponent<ParticleSystem>(), new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)));
        ratCorpse.bodies = new[] { PrefabChild(corpse, "body").AddComponent<Rigidbody>() };
        ratCorpse.bodies[0].gameObject.AddComponent<MeshCollider>();
        ratCorpse.bloodTransform = PrefabChild(corpse, "blood").transform;
        ratCorpse.bloodTransform.gameObject.AddComponent<DirtController>().type = DirtController.Type.RatBlood;
        ratCorpse.bloodTransform.gameObject.AddComponent<ThreeEyedGames.Decal>();
        // A quake shakes the main camera; a protection scroll raises a sphere over each item that can break, flat until it grows.
        var quake = loader.GetComponent<EarthQuake>();
        quake.camTrans = cam.transform;
        quake.protectionSphereObj = Host.NewPrefab("ProtectionSphere");
        var sphere = (Scroll_ProtectionSphere)AddTo(quake.protectionSphereObj, typeof(Scroll_ProtectionSphere));
        (sphere.showCurve, sphere.flatScale) = (new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)), new Vector3(1f, 0.05f, 1f));
        sphere.sphere.gameObject.SetActive(false);
        // The decal a worn item shows from 40% of its wear down.
        FindIn<Repair>().damageFXObj = Host.NewPrefab("DamageDecal", typeof(ThreeEyedGames.Decal));
        // The two kids posing as one guest and the guard on duty who drop in now and then, and what is left when the player throws them out.
        var wasabi = loader.GetComponent<Wasabi>();
        var kids = (wasabi.kidObj = WalkerPrefab("Kids", typeof(AI_KidFused))).GetComponent<AI_KidFused>();
        kids.kidState = new[] { "Looking around" };
        (kids.kidOne, kids.kidTwo, kids.kidCloth) = (WalkerPrefab("KidOne", typeof(AI_Kid)), WalkerPrefab("KidTwo", typeof(AI_Kid)), PartsPrefab("KidCloth", 1, true));
        foreach (var kid in new[] { kids.kidOne, kids.kidTwo }.Select(k => k.GetComponent<AI_Kid>()))
            (kid.anim, kid.isKidOne, kid.kidOnePos, kid.kidTwoPos) = (kid.GetComponent<Animator>(), kid.name == "KidOne", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)), new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, -1f)));
        var guard = (wasabi.guardObj = WalkerPrefab("Guard", typeof(AI_Guard))).GetComponent<AI_Guard>();
        guard.guardState = new[] { "On duty" };
        var kicked = (guard.kickedGuard = WalkerPrefab("KickedGuard", typeof(AI_GuardKicked))).GetComponent<AI_GuardKicked>();
        (kicked.anim, kicked.speaker, kicked.part) = (kicked.GetComponent<Animator>(), kicked.GetComponent<AudioSource>(), PartsPrefab("SpearAndShield", 2, false));
        // The jackpot's coin spit and overlay stay hidden until a slot machine pays out; the win-odds box tells the den when it changes.
        var gambling = FindIn<GamblingController>();
        gambling.coinRoot.gameObject.SetActive(false);
        gambling.jackPotUIOverlay.SetActive(false);
        policy._gamblingDenWin.isGamblingWinProb = true;
        // The odds run from 1 to 7 (the best), as the den reads them.
        (policy._gamblingDenWin.minVal, policy._gamblingDenWin.maxVal) = (1, 7);
        // The staff draft's candidate profiles: four on each job's root.
        var draft = FindIn<ProspectiveStaff>();
        foreach (var (root, job) in new[] { (draft.maidenRoot, "Maiden"), (draft.bartenderRoot, "Bartender"), (draft.handymanRoot, "Handyman"), (draft.receptionistRoot, "Receptionist") })
            for (int i = 0; i < 4; i++)
            {
                var candidate = AddTo<ProStaff>(root);
                candidate.staffName = job + " " + (i + 1);
                candidate.staffInfo = "A hard-working " + job.ToLower() + ".";
                // Abilities 100, 150, 200 and 250 for the four candidates of each job.
                candidate.staffAbility = 100 + 50 * i;
            }
        // The staff wage by ability, and the perks: one entry per perk, each open to every job.
        var happinessData = FindIn<LevelHappiness>().data;
        (happinessData.maidenCurve, happinessData.bartenderCurve, happinessData.handymanCurve, happinessData.receptionistCurve) =
            (WageCurve(), WageCurve(), WageCurve(), WageCurve());
        // A drafted wage spreads up to 25 either side of the wage curve; at month end the gap to the curve sways the mood up to 10
        // either way, and an unhappy staff member underpaid asks 25 and a rolled share of the gap.
        draft.wageDistribution = new AnimationCurve(new Keyframe(-50f, -25f, 0.5f, 0.5f), new Keyframe(50f, 25f, 0.5f, 0.5f));
        // This is a straight line, since the tangents of 0.2 equal the slope 10 / 50. A gap of 25
        // sways the mood by 5.
        happinessData.wageDiffHappiness = new AnimationCurve(new Keyframe(-50f, -10f, 0.2f, 0.2f), new Keyframe(50f, 10f, 0.2f, 0.2f));
        // A straight line from 0 to 1.
        happinessData.wageRaiseCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
        var perkData = ScriptableObject.CreateInstance<StaffPerkData>();
        // 32 perks, each with 30 of training time and open to all four jobs.
        for (int i = 0; i < 32; i++)
        {
            perkData.perks.Add(new StaffPerkData.Perk { perkName = "Perk " + i, description = "Perk " + i + ".", trainTime = 30f, availability = new[] { true, true, true, true } });
            perkData.perkString.Add("Perk " + i);
        }
        // The staff and the level share one perk data object.
        FindIn<Staff>().staffPerkData = level.pData = perkData;
        // The Apex game world: its status consumer hands each unit's arrival to its Navigate.
        var gameWorld = Add<UnityEngine.Grid>("GameWorld");
        AddTo<StatusConsumer>(gameWorld);
        // Its path grid over the tavern's floor and the lot beside it, where walkers find the nearest walkable point.
        var pathGrid = AddTo<Apex.WorldGeometry.GridComponent>(gameWorld);
        (pathGrid.sizeX, pathGrid.sizeZ, pathGrid.originOffset) = (16, 16, new Vector3(7f, 0f, 7f));
        // The staff: one prefab per job (maiden, bartender, handyman, receptionist) in AI_staff.staffRef order, dropped on the
        // staff drop plane; the policy's tiredness tolerances and the manager list showing every job.
        var staff = FindIn<Staff>();
        staff.staffText = new[] { "Maiden", "Bartender", "Handyman", "Receptionist" };
        AudioClip[] Voices(string job) => Enumerable.Range(0, 3).Select(i => AudioClip.Create(job + "Voice" + i, 22050, 1, 44100, false)).ToArray();
        (staff.maidenVoice, staff.bartenderVoice, staff.handymanVoice, staff.receptionistVoice) = (Voices("Maiden"), Voices("Bartender"), Voices("Handyman"), Voices("Receptionist"));
        // The Select's index becomes staffRef, so the order here is the AI_staff.staffRef order.
        staff.staffObj = new[] { (typeof(AI_maiden), "Maiden"), (typeof(AI_bartender), "Bartender"), (typeof(AI_handyman), "Handyman"), (typeof(AI_receptionist), "Receptionist") }
            .Select((r, i) => StaffPrefab(r.Item1, r.Item2, i)).ToArray();
        var staffPanel = panel.panels[2].GetComponent<StaffPanel>();
        (staffPanel.maidenObj, staffPanel.bartenderObj, staffPanel.handymanObj, staffPanel.receptionistObj) = (staff.staffObj[0], staff.staffObj[1], staff.staffObj[2], staff.staffObj[3]);
        staffPanel.sc.circle = Enumerable.Range(0, 8).Select(i => Child<RectTransform>(staffPanel.sc, "Circle" + i).gameObject).ToArray();
        // One dot per circle, eight in all.
        staffPanel.sc.dot = staffPanel.sc.circle.Select(c => Child<RectTransform>(c.transform, "Dot").gameObject).ToArray();
        staffPanel.perkIcons = Enumerable.Range(0, 6).Select(i => Child<Image>(staffPanel, "PerkIcon" + i).gameObject).ToArray();
        staffPanel.perkTips = staffPanel.perkIcons.Select(icon => AddTo<Tip>(icon.transform)).ToArray();
        staff.staffDropPlane.layer = StaffDropLayer;
        // The plane sits 0.1 below the ground's surface, inside the ground box that reaches down
        // to −0.1. The two are told apart by layer.
        staff.staffDropPlane.transform.position = new Vector3(0f, -0.1f, 0f);
        staff.staffDropPlane.AddComponent<BoxCollider>().size = new Vector3(200f, 0.01f, 200f);
        // 1 << 9 = 512, the mask of the drop plane's layer alone.
        staff.dropLayer = 1 << StaffDropLayer;
        (policy.maidenTolerance, policy.bartenderTolerance, policy.handymanTolerance, policy.receptionistTolerance) = (50f, 50f, 50f, 50f);
        // A receptionist's check-in takes 2 s, down to 1 s at the highest ability.
        staff.clerkWaitTime = new AnimationCurve(new Keyframe(0f, 2f, -0.002f, -0.002f), new Keyframe(500f, 1f, -0.002f, -0.002f));
        // A rest's mood by the policy's tolerance: resting early cheers staff up, working them to exhaustion sours them.
        staff.toleranceBaseCurve = new AnimationCurve(new Keyframe(0f, 20f, -0.4f, -0.4f), new Keyframe(100f, -20f, -0.4f, -0.4f));
        var staffManager = panel.panels[3].GetComponent<StaffManager>();
        // The manager list shows all four jobs.
        staffManager.show = new[] { true, true, true, true };
        // The manager list: one separator per job over the staff bars, and the staff bar prefab with its three job buttons and its perk icons.
        AddTo<VerticalLayoutGroup>(staffManager.root);
        staffManager.separatorObj = staff.staffText.Select(job => Child<SeparatorBar>(staffManager.root, job + "Separator")).ToArray();
        // Each separator's text is its job, read back from its name.
        foreach (var separator in staffManager.separatorObj) separator.baseText = separator.name.Replace("Separator", "");
        staffManager.staffBarObj = Host.NewPrefab("StaffBar", typeof(RectTransform));
        var staffBar = (StaffBar)AddTo(staffManager.staffBarObj, typeof(StaffBar));
        staffBar.jobBtnsIcons = Enumerable.Range(0, 3).Select(i => Child<Image>(staffBar, "JobButton" + i)).ToArray();
        staffBar.jobTip = staffBar.jobBtnsIcons.Select(icon => AddTo<Tip>(icon)).ToArray();
        staffBar.disableIcons = staffBar.jobBtnsIcons.Select(icon => Child<Image>(icon, "Disabled").gameObject).ToArray();
        staffBar.perkIcons = Enumerable.Range(0, 6).Select(i => Child<Image>(staffBar, "PerkIcon" + i).gameObject).ToArray();
        staffBar.perkTips = staffBar.perkIcons.Select(icon => AddTo<Tip>(icon.transform)).ToArray();
        // Ten emoticon sprites, shared with the maestro bar below.
        staffBar.emoticon.baseSprite = Enumerable.Range(0, 10).Select(i => Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero)).ToArray();
        // The maestro list: the contracted and available separators over the maestro bars, the maestro bar prefab with its hire and
        // release buttons and its icon a maestro type, and the bards' names.
        AddTo<VerticalLayoutGroup>(staffManager.rootMaestro);
        foreach (var (separator, text) in new[] { (staffManager.contractedSB, "Contracted"), (staffManager.availableSB, "Available") })
        {
            separator.transform.SetParent(staffManager.rootMaestro, false);
            separator.baseText = text;
        }
        staffManager.maestroBarObj = Host.NewPrefab("MaestroBar", typeof(RectTransform));
        var maestroBar = (MaestroBar)AddTo(staffManager.maestroBarObj, typeof(MaestroBar));
        // One icon per AI_Maestro.Type, in the enum's order.
        maestroBar.maestroIcon = Enum.GetNames(typeof(AI_Maestro.Type)).Select(n => Child<Image>(maestroBar, n + "Icon")).ToArray();
        maestroBar.emoticon.baseSprite = staffBar.emoticon.baseSprite;
        foreach (var (on, action) in new[] { (maestroBar.hireBtn, "HireMaestro"), (maestroBar.fireBtn, "FireMaestro") })
            Child<Button>(on.transform, action).onClick.AddPersistentListener(maestroBar, action);
        FindIn<MaestroList>().bardNames.AddRange(new[] { "A.Fairweather", "B.Lutewright", "C.Songsby", "D.Harper" });
        var aiQuick = FindIn<AIQuickPanel>();
        (aiQuick.maidenJobsSprite, aiQuick.bartenderJobsSprite, aiQuick.handymanJobsSprite, aiQuick.clerkJobsSprite) = (JobIcons(), JobIcons(), JobIcons(), JobIcons());
        // The staff quick panel: its area toggle, three job buttons and perk icons, as on the staff bar.
        aiQuick.toggleGrey = new[] { "NoArea", "Area" }.Select(n => Child<Image>(aiQuick.staffPanelCG, n).gameObject).ToArray();
        aiQuick.jobBtnsIcons = Enumerable.Range(0, 3).Select(i => Child<Image>(aiQuick.staffPanelCG, "JobButton" + i)).ToArray();
        aiQuick.jobTip = aiQuick.jobBtnsIcons.Select(icon => AddTo<Tip>(icon)).ToArray();
        aiQuick.disableIcons = aiQuick.jobBtnsIcons.Select(icon => Child<Image>(icon, "Disabled").gameObject).ToArray();
        aiQuick.perkIcons = Enumerable.Range(0, 6).Select(i => Child<Image>(aiQuick.staffPanelCG, "PerkIcon" + i).gameObject).ToArray();
        aiQuick.perkTips = aiQuick.perkIcons.Select(icon => AddTo<Tip>(icon.transform)).ToArray();
        // The training list: one perk bar per perk the staff member may still learn, behind its curtain.
        aiQuick.perkBars = Enumerable.Range(0, 12).Select(i => Child<PerkTrainBar>(aiQuick.perkBarCurtain, "PerkTrainBar" + i)).ToArray();
        // The staff history's lines, by History.refNum.
        FindIn<AI>().aiResponseData.generalStaffResponse.AddRange(Enumerable.Range(0, 10).Select(i => new Response { showDate = true, lineText = "Staff event " + i + ": {0}" }));
        // The guest history's lines (arrival, leaving, the reputation left, the unnamed tavern's note) and the misc lines (fights ...), by History.refNum.
        FindIn<AI>().aiResponseData.generalGuestResponse.AddRange(Enumerable.Range(0, 10).Select(i => new Response { type = Response.Type.Neutral, showDate = true, lineText = "Guest event " + i + ": {0}" }));
        FindIn<AI>().aiResponseData.miscResponse.AddRange(Enumerable.Range(0, 10).Select(i => new Response { type = Response.Type.Neutral, lineText = "Misc event " + i }));
        // A leaving guest's reputation by its happiness: -5 at 0, +15 at 100.
        happinessData.finalReputationCurve = new AnimationCurve(new Keyframe(0f, -5f, 0.2f, 0.2f), new Keyframe(100f, 15f, 0.2f, 0.2f));
        // A visit's mood: the mead quality guests expect (5 at the start, rising over the years) and a point of mood a point of quality off it,
        // food by its recipe's level, a restroom, a spa, the gym's bench, mat and dummy, the study's desk and stage, the range by the target's
        // distance, and what a price too high takes away.
        (happinessData.meadCurve, happinessData.meadPositiveMultiplier, happinessData.meadNegativeMultiplier) = (new AnimationCurve(new Keyframe(0f, 5f, 5f, 5f), new Keyframe(10f, 55f, 5f, 5f)), 1f, 1f);
        (happinessData.tableEatHappinessMultiplier, happinessData.tableEatPatience, happinessData.foodNotAvailable) = (5f, 10f, 5f);
        (happinessData.restroomHappiness, happinessData.restroomPatience, happinessData.spaHappiness, happinessData.spaWaitedHappiness) = (3f, 10f, 12f, 6f);
        (happinessData.gymBenchHappiness, happinessData.gymMatHappiness, happinessData.gymDummyHappiness) = (8f, 6f, 7f);
        (happinessData.studyDeskHappiness, happinessData.studyStageHappiness, happinessData.tooExpensiveLoss) = (6f, 9f, 5f);
        // This is a straight line, as the tangent of 1 is the slope 10 / 10. A target 5 away gives
        // 7.
        happinessData.rangeDistanceHappinessCurve = new AnimationCurve(new Keyframe(0f, 2f, 1f, 1f), new Keyframe(10f, 12f, 1f, 1f));
        happinessData.rangeDistanceHappiness = new[] { 2f, 4f, 6f };
        // The visits' history lines, by History.refNum (the food's by recipe level, the range's by distance); the guest's quick panel shows
        // them as they are, with the mood after them, and fills in only the dish and the price.
        var responses = FindIn<AI>().aiResponseData;
        foreach (var (lines, visit) in new[] { (responses.meadResponse, "Mead"), (responses.foodResponse, "Food"), (responses.gymResponse, "Gym"), (responses.studyResponse, "Study"),
            (responses.rangeResponse, "Range"), (responses.spaResponse, "Spa"), (responses.expensiveResponse, "Too expensive") })
            lines.AddRange(Enumerable.Range(0, 4).Select(i => new Response { type = Response.Type.Neutral, lineText = visit + " " + i + (visit == "Food" || visit == "Too expensive" ? ": {0}" : "") }));
        // The range's line when no target stood to shoot at.
        responses.badRangeResponse = new Response { type = Response.Type.Negative, lineText = "No target to shoot at" };
        // What guests pay without a thought (tas) and what none pays (tad), for each visit and each room furniture's use, and the odds of refusing between.
        var pricing = FindIn<PricingChart>();
        // Every wait type is priced alike: 200 is paid without a thought, and 400 is paid by none.
        pricing.data.prices.AddRange(((WaitLeaveController.WaitType[])Enum.GetValues(typeof(WaitLeaveController.WaitType))).Select(t => new Pricing { type = t, tas = 200, tad = 400 }));
        pricing.data.roomIntPrices.AddRange(((PricingChart.RIType[])Enum.GetValues(typeof(PricingChart.RIType))).Select(t => new RoomIntPricing { type = t, tas = 100, tad = 200 }));
        // A straight line from 0 to 1.
        pricing.probCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
        // The expressions over heads (sleep, heal, drunk, angry, music, vomit, research, fight, confused), each a particle prefab.
        FindIn<FXPivotController>().particleFX.AddRange(((FXPivot.Particle[])Enum.GetValues(typeof(FXPivot.Particle))).Select(p => new Pivot { particleType = p, obj = Host.NewPrefab(p + "FX", typeof(ParticleSystem)) }));
        // The thought bubbles over heads: the bubble prefab and one expression per bubble type.
        var bubble = FindIn<Bubble>();
        bubble.thoughtBubbleObj = Host.NewPrefab("ThoughtBubble", typeof(RectTransform));
        AddTo(bubble.thoughtBubbleObj, typeof(ThoughtBubble));
        // The box over a diner's head showing the dish it orders.
        bubble.bubbleBoxObj = Host.NewPrefab("BubbleBox", typeof(RectTransform));
        AddTo(bubble.bubbleBoxObj, typeof(BubbleBox));
        // The box over whoever leaves the tavern.
        bubble.quitBoxObj = Host.NewPrefab("QuitBox", typeof(RectTransform));
        AddTo(bubble.quitBoxObj, typeof(QuitBox));
        // One sprite per Bubble.ExpType, in the enum's order.
        bubble.expressions = Enum.GetNames(typeof(Bubble.ExpType)).Select(n => Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero)).ToArray();
        FindIn<AvatarBox>().isRoot = true;
        // The buff icons, one per buff the game starts by index.
        var buffController = FindIn<BuffController>();
        // Twelve buffs, 0 to 11; the office takes 9 to 11 below.
        buffController.buffs = Enumerable.Range(0, 12).Select(i => AddTo<Buff>(Child<RectTransform>(buffController, "Buff" + i))).ToArray();
        // The blue and red potions' buffs (0, 1): each potion speeds the research for its cycle.
        (buffController.buffs[0].cycleTime, buffController.buffs[1].cycleTime) = (20f, 20f);
        // The out-of-money buff (6) runs its own script: a cycle's reputation loss while gold stays below zero.
        (buffController.buffs[6].customBuff, buffController.buffs[6].cycleTime) = (true, 10f);
        AddTo<BuffOutOfMoney>(buffController.buffs[6]);
        // The jackpot buff (7): for its minute, losing at the slot machines costs guests no happiness.
        buffController.buffs[7].cycleTime = 60f;
        // The first six months' buff (5) lasts six months of 110 s; the lost-and-found buff (8), a guest's lost bag, a minute.
        (buffController.buffs[5].cycleTime, buffController.buffs[8].cycleTime) = (660f, 60f);
        // The admin office: its groups of bars (the coupons, the bard and jester discounts, the protection scroll), each bar with its name,
        // cost and duration, open from the first stage; the office's buffs (9 to 11) carry the bar's name as their tip and end their group.
        var office = FindIn<OfficeController>();
        // Group g is OfficeController.GroupType g: five coupons, two discounts and one scroll.
        var officeBars = new[] { new[] { "Drink", "Gym", "ArcaneStudy", "Archery", "Spa" }, new[] { "Bard", "Jester" }, new[] { "Protection" } };
        office.groups = officeBars.Select((names, g) => new OfficeController.Group
        {
            description = ((OfficeController.GroupType)g).ToString(),
            unlockStage = new int[names.Length],
            groupBars = names.Select((n, i) =>
            {
                var bar = AddTo<AdminBar>(Child<RectTransform>(office.builtPanel, n + "Bar"));
                (bar.group, bar.refNum, bar.buffName, bar.goldCost, bar.duration) = ((OfficeController.GroupType)g, i, n + (g == 2 ? " Scroll" : g == 1 ? " Discount" : " Coupon"), 300, 60f);
                bar.tickObj = new[] { "Tick", "Cross" }.Select(t => Child<Image>(bar, t).gameObject).ToArray();
                // Enum.Parse throws unless AdminBar.CouponType has a member named after each
                // coupon and discount bar. The scroll group has none.
                if (g < 2) bar.couponType = (AdminBar.CouponType)Enum.Parse(typeof(AdminBar.CouponType), n);
                return bar;
            }).ToArray()
        }).ToArray();
        // Buffs 9, 10 and 11 go to groups 0, 1 and 2.
        for (int i = 9; i < 12; i++)
        {
            AddTo<Tip>(buffController.buffs[i]);
            (buffController.buffs[i].isAdminBuff, buffController.buffs[i].groupType) = (true, (OfficeController.GroupType)(i - 9));
        }
        // The annual report: two animated panels behind a curtain, each with its button on.
        var report = FindIn<MidGameReport>();
        report.firstPanel.gameObject.AddComponent<RectTransform>();
        report.secondPanel.gameObject.AddComponent<RectTransform>();
        Child<Button>(report.firstPanel, "Next").onClick.AddListener(report.MoveToSecondPanel);
        Child<Button>(report.secondPanel, "Return").onClick.AddListener(report.ReturnToGame);
        report.curtain.alpha = report.cg.alpha = 0f;
        report.curtain.blocksRaycasts = report.cg.interactable = report.cg.blocksRaycasts = false;
        // The mailbox: one view for each mail type, in Mail.Type order from StaffRaise, and the mail bar prefab of its list.
        var mailbox = FindIn<MailController>();
        // The order must follow Mail.Type. A type's view sits at its value less one, which is how
        // the end-of-round and invasion lookups read it.
        mailbox.cgType = new[] { typeof(Mail_StaffRaise), typeof(Mail_AgentOffer), typeof(Mail_VipVisit), typeof(Mail_EndOfRound), typeof(Mail_Letter), typeof(Mail_StatusReport), typeof(Mail_Emergency),
            typeof(Mail_Magazine), typeof(Mail_StraightScam), typeof(Mail_ProbabilityScam), typeof(Mail_Invader), typeof(Mail_RewardScam), typeof(Mail_InspectionResult), typeof(Mail_Recipe) }
            .Select(view => { var cg = AddTo<CanvasGroup>(Child<RectTransform>(mailbox, view.Name)); AddTo(cg.gameObject, view); return cg; }).ToArray();
        mailbox.mailbarObj = Host.NewPrefab("MailBar", typeof(RectTransform));
        // A mail's view slides in from the left and grows to its full size.
        mailbox.slideCurve = mailbox.horizontalPressCurve = new AnimationCurve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(0.5f, 1f, 0f, 0f));
        AddTo<MailBar>(mailbox.mailbarObj.transform);
        var jobOffer = mailbox.cgType[(int)Mail.Type.EndOfRound - 1].GetComponent<Mail_EndOfRound>();
        Child<Button>(jobOffer, "NextStage").onClick.AddListener(jobOffer.BtnEndRound);
        // The lord's inspector: the agent the VIP visit sends (Level.inspector picks it), the visit letter, and the results' comments and
        // reputation (-1 to 1) by the average point (1 to 5).
        var thirdParty = FindIn<ThirdParty>();
        var agent = Host.NewPrefab("Agent", typeof(Animator), typeof(Apex.Units.UnitComponent), typeof(Apex.Steering.SteerableUnitComponent),
            typeof(Apex.Steering.Components.HumanoidSpeedComponent), typeof(Apex.Steering.Components.SteerForPathComponent));
        ((AIController)AddTo(agent, typeof(AIController))).type = AIController.Type.Agent;
        AddTo(agent, typeof(Navigate));
        ((AI_agent)AddTo(agent, typeof(AI_agent))).waitTime = 2f;
        thirdParty.agentObj = new[] { agent };
        (thirdParty.titleStrings, thirdParty.mainStrings) = (new[] { "A visit from the lord" }, new[] { "I wish to inspect your tavern this month." });
        thirdParty.addCommentString = thirdParty.earlyString = new[] { "Dreadful.", "Poor.", "Fair.", "Good.", "Splendid." };
        thirdParty.earlyDescString = "A young tavern is judged gently.";
        // A straight line from point 1 to 5 (tangent 1 = 4 / 4). An average of 3 picks string 2,
        // "Fair."
        thirdParty.addCommentCurve = thirdParty.earlyCurve = new AnimationCurve(new Keyframe(1f, 0f, 1f, 1f), new Keyframe(5f, 4f, 1f, 1f));
        // Also a straight line (0.5 = 2 / 4): an average of 3 gives reputation 0.
        thirdParty.repCurve = thirdParty.earlyRepCurve = new AnimationCurve(new Keyframe(1f, -1f, 0.5f, 0.5f), new Keyframe(5f, 1f, 0.5f, 0.5f));
        // What the inspector measures against: dust, mead, recipe levels, pots, benches, activities and staff couches a staff member;
        // and the potion chances by the average point.
        var details = FindIn<ThirdPartyDetails>();
        (details.minDirtCurve, details.rangeDirtCurve, details.rangeMeadCurve, details.rangeFoodCurve) = (new AnimationCurve(new Keyframe(0f, 0f)), new AnimationCurve(new Keyframe(0f, 10f)), new AnimationCurve(new Keyframe(0f, 100f)), new AnimationCurve(new Keyframe(0f, 1f)));
        (details.rangePotCurve, details.rangeBenchCurve, details.rangeObjCurve, details.rangeWECurve) = (new AnimationCurve(new Keyframe(0f, 4f)), new AnimationCurve(new Keyframe(0f, 4f)), new AnimationCurve(new Keyframe(0f, 4f)), new AnimationCurve(new Keyframe(0f, 0.25f)));
        // A straight line (0.25 = 1 / 4): an average of 3 gives 0.5.
        details.sixMonthBlueCurve = details.sixMonthRedCurve = details.blueCurve = details.redCurve = new AnimationCurve(new Keyframe(1f, 0f, 0.25f, 0.25f), new Keyframe(5f, 1f, 0.25f, 0.25f));
        loader.GetComponent<LoadAnimator>().tipTexts.Add("Keep the guests happy.");
        // The order counts. AddInvasion reads the mail views made above, and the tutorial below
        // reads the item placer and blueprint panels that AddItems sets.
        AddBuilding(panel);
        AddItems(panel);
        AddInvasion(panel);
        // The tutorial points at the panels the player opens.
        var tutorial = FindIn<TutorialController>();
        tutorial.furniturePanel = panel.panels[1];
        tutorial.staffPanel = panel.panels[2];
        tutorial.itemPlacerPanel = panel.itemPlacerPanel;
        tutorial.blueprintPanel = panel.blueprintPanel;
    }

    // The build panel's zone buttons, in Level.availableZones order, with the furniture each room takes (its RoomInt's tag).
    static readonly (string name, Room.RoomType type, string[] furniture)[] zones =
    {
        ("Guest Room", Room.RoomType.GuestRoom, new[] { "Bed" }), ("Restroom", Room.RoomType.RestRoom, new[] { "Toilet" }),
        ("Kitchen", Room.RoomType.Kitchen, new[] { "PrepTable" }), ("Staff Room", Room.RoomType.StaffRoom, new[] { "StaffCouch" }),
        ("Arcane Study", Room.RoomType.Study, new[] { "StudyDesk", "RuneStage" }), ("Gymnasium", Room.RoomType.Gymnasium, new[] { "BenchPress", "TrainingDummy", "ExerciseMat" }),
        ("Workshop", Room.RoomType.Workshop, new[] { "ResearchOven", "ResearchBarrel" }), ("Spa", Room.RoomType.Spa, new[] { "SpaBath", "ChangeBooth" }),
        ("Item Shop", Room.RoomType.ItemShop, new[] { "ShopCounter", "ShopTable" }), ("Gambling Den", Room.RoomType.GamblingDen, new[] { "GamblingTable", "GamblingBox" }),
        ("Archery Range", Room.RoomType.ArcheryRange, new[] { "RangePad", "RangeTarget" }), ("Shared Room", Room.RoomType.SharedGuestRoom, new[] { "BunkBed", "KeyHolder" }),
        ("Admin Office", Room.RoomType.Office, new[] { "OfficeDesk" }), ("Staff Training Room", Room.RoomType.StaffTrainingRoom, new[] { "StaffCubicle" }),
    };
    // Room building: the zone buttons and the prefabs they hold (walls, column, door, floor, furniture), the room and
    // roombox prefabs, the drag box over the grid, the blueprint's furniture bars and the room quick panel.
    void AddBuilding(Panel panel)
    {
        // 1 << 10 = 1024, the grid panels' layer alone.
        const int gridMask = 1 << GridLayer;
        FindIn<GridController>().gridMask = gridMask;
        FindIn<DeskDirector>().gridMask = gridMask;
        var zone = FindIn<Zone>();
        zone.wallAnimSpeed = 2f;
        zone.roomObj = Host.NewPrefab("Room", typeof(MeshDistort.Distort), typeof(MeshDistort.AnimatedDistort));
        zone.roomObj.GetComponent<MeshDistort.Distort>().distort.Add(new MeshDistort.DistortLayer());
        zone.roomBoxObj = Host.NewPrefab("Roombox", typeof(BoxCollider), typeof(Roombox), typeof(ReflectionProbe));
        zone.roomBoxObj.GetComponent<BoxCollider>().enabled = false;
        zone.roomBoxObj.GetComponent<Roombox>().r = PrefabChild(zone.roomBoxObj, "mesh").AddComponent<MeshRenderer>();
        zone.roomBoxObj.GetComponent<Roombox>().rp = zone.roomBoxObj.GetComponent<ReflectionProbe>();
        // The drag box rests off the grid until a zone is dragged; it fills the room's grid through the panels' triggers.
        zone.cubeGridSelector.tag = "DragBox";
        // Layer 2 is Unity's Ignore Raycast, so mouse rays pass through the drag box.
        zone.cubeGridSelector.gameObject.layer = 2;
        zone.cubeGridSelector.position = Global.defaultVector;
        zone.cubeGridSelector.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        // Unity reports trigger contacts only when one side has a Rigidbody. Being kinematic, the
        // box moves only where it is placed.
        zone.cubeGridSelector.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        // The ground under the lot, its top at height 0 on a layer of its own: the point under the mouse where a carried
        // staff member goes, where a zone dragged past the grid's edge ends, and where the cursor light shines.
        var ground = Add<BoxCollider>("Ground");
        ground.gameObject.layer = GroundLayer;
        (ground.transform.position, ground.size) = (new Vector3(0f, -0.05f, 0f), new Vector3(200f, 0.1f, 200f));
        // 1 << 30, the ground's layer alone.
        zone.zeroHeightLayer = 1 << GroundLayer;

        // A wall module: its first child is the nav obstacle the door takes over.
        var wall = Host.NewPrefab("Wall", typeof(MeshRenderer), typeof(BoxCollider), typeof(NavMeshObstacle), typeof(WallOwner), typeof(DetectionCube));
        wall.tag = "Wall";
        // One tile wide, two high and 0.2 thick.
        wall.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.2f);
        var owner = wall.GetComponent<WallOwner>();
        owner.owners = new System.Collections.Generic.List<Room>();
        owner.obs = PrefabChild(wall, "obs");
        var detection = wall.GetComponent<DetectionCube>();
        detection.mesh = wall.GetComponent<MeshRenderer>();
        // The detection cube and the wall owner hold the same obstacle child.
        detection.obs = owner.obs;
        detection.gridLayer = gridMask;
        var column = Host.NewPrefab("Column", typeof(MeshRenderer));
        var door = Host.NewPrefab("Door", typeof(MeshRenderer), typeof(AudioSource), typeof(Door));
        var doorComponent = door.GetComponent<Door>();
        doorComponent.speaker = door.GetComponent<AudioSource>();
        doorComponent.doorAnim = PrefabChild(door, "door").AddComponent<Animator>();
        doorComponent.doorAnim.gameObject.SetActive(false);
        doorComponent.entryPoint = PrefabChild(door, "entryPoint").transform;
        doorComponent.entryExitPoint = PrefabChild(door, "entryExitPoint").transform;
        doorComponent.exitPoint = PrefabChild(door, "exitPoint").transform;
        doorComponent.exitExitPoint = PrefabChild(door, "exitExitPoint").transform;
        doorComponent.furnitureDetectQuad = PrefabChild(door, "furnitureDetectQuad").transform;
        PrefabChild(doorComponent.furnitureDetectQuad.gameObject, "outside").transform.localPosition = new Vector3(0f, 0f, 1f);
        PrefabChild(doorComponent.furnitureDetectQuad.gameObject, "inside").transform.localPosition = new Vector3(0f, 0f, -1f);
        var zoneFloor = Host.NewPrefab("ZoneFloor", typeof(MeshFilter), typeof(MeshRenderer));
        zoneFloor.GetComponent<MeshFilter>().sharedMesh = new Mesh();
        var floorDecal = Host.NewPrefab("FloorDecal", typeof(ThreeEyedGames.Decal));

        var blueprint = FindIn<Blueprint>();
        level.availableZones = new bool[zones.Length];
        zone.zoneConfigs = new GameObject[zones.Length];
        for (int i = 0; i < zones.Length; i++)
        {
            var button = Child<RectTransform>(panel.panels[0], "Zone" + i);
            var config = button.gameObject.AddComponent<ZoneConfig>();
            // The listener captures config, which is declared inside the loop, so each button
            // builds its own zone.
            button.gameObject.AddComponent<Button>().onClick.AddListener(() => blueprint.BuildZone(config));
            zone.zoneConfigs[i] = button.gameObject;
            (config.roomName, config.type, config.panelLine) = (zones[i].name, zones[i].type, i % 2);
            (config.perBlockPrice, config.roomUnitValue, config.minRoomSize) = (50, 100, new Vector2(2f, 2f));
            (config.wall, config.column, config.door, config.zoneFloor, config.floorDecal) = (new[] { wall }, column, door, zoneFloor, floorDecal);
            config.furniture = zones[i].furniture.Select(FurniturePrefab).ToArray();
            // Each piece of furniture may be built more than once.
            config.canBuildMultiple = config.furniture.Select(f => true).ToArray();
        }
        // The workshop's research oven and barrel, with their working sound.
        foreach (var research in zone.zoneConfigs.SelectMany(z => z.GetComponent<ZoneConfig>().furniture).Where(f => f.CompareTag("ResearchOven") || f.CompareTag("ResearchBarrel")))
        {
            AddTo(research, research.CompareTag("ResearchOven") ? typeof(ResearchOven) : typeof(ResearchBarrel));
            research.GetComponent<RoomInt>().sounds = new[] { AudioClip.Create(research.tag, 22050, 1, 44100, false) };
        }
        // The guests' room furniture: the toilet's door, flush and seat, the spa bath's way out and the changing booth's curtain, the bench
        // press's weight, the study desk's book, the range pad's bow and arrows and its target, the kitchen's fire, each with its sounds.
        foreach (var f in zone.zoneConfigs.SelectMany(z => z.GetComponent<ZoneConfig>().furniture))
        {
            var ri = f.GetComponent<RoomInt>();
            if (f.CompareTag("ChangeBooth") || f.CompareTag("RangePad") || f.CompareTag("RangeTarget")) ri.sounds = Enumerable.Range(0, 3).Select(i => AudioClip.Create(f.tag + i, 22050, 1, 44100, false)).ToArray();
            if (f.CompareTag("Toilet") || f.CompareTag("SpaBath")) ri.exitPoint = PrefabChild(f, "exitPoint").transform;
            if (f.CompareTag("Toilet") || f.CompareTag("PrepTable")) ri.fx = PrefabChild(f, "fx").AddComponent<ParticleSystem>();
            if (f.CompareTag("Toilet")) (ri.doorAnim, ri.recoveryAdd, ri.sound) = (PrefabChild(f, "door").AddComponent<Animator>(), 20f, AudioClip.Create("Flush", 22050, 1, 44100, false));
            if (f.CompareTag("Toilet") || f.CompareTag("ChangeBooth")) ri.obj = PrefabChild(f, "obj").transform;
            if (f.CompareTag("StudyDesk")) ri.obj = PrefabChild(PrefabChild(f, "book").AddComponent<Animator>().gameObject, "glow").transform;
            if (f.CompareTag("BenchPress")) (ri.obj, ri.objDefault) = (PrefabChild(f, "weight").transform, PrefabChild(f, "weightDefault").transform);
            if (f.CompareTag("BenchPress")) AddTo(f, typeof(BenchPress));
            if (f.CompareTag("TrainingDummy")) AddTo(f, typeof(TrainingDummy));
            if (f.CompareTag("RangeTarget")) AddTo(f, typeof(RangeTarget));
            if (f.CompareTag("RangePad")) ((RangePad)AddTo(f, typeof(RangePad))).arrowSpeed = 20f;
            // The training cubicle's board shows the perk in training (hidden until then), its sparkle runs meanwhile.
            if (f.CompareTag("StaffCubicle")) ((TrainingCubicle)AddTo(f, typeof(TrainingCubicle))).boardDecal.gameObject.SetActive(false);
            // This runs after obj is set above. obj stays shown except on the toilet and the study
            // desk, where it starts hidden.
            if (ri.obj) ri.obj.gameObject.SetActive(!f.CompareTag("Toilet") && !f.CompareTag("StudyDesk"));
        }
        // Each perk's icon and the board its cubicle shows while it is trained.
        foreach (var perk in FindIn<Staff>().staffPerkData.perks) (perk.icon, perk.cubicleDecal) = (Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero), new Material((Shader)null) { name = perk.perkName });
        // The rune stage's effects, one of each FXInterface.FxType: the sword dropping from the sky, the guest morphed, the summoned dragon.
        FindIn<Humour>().fxObjs = ((FXInterface.FxType[])Enum.GetValues(typeof(FXInterface.FxType))).Select(StudyFX).ToArray();
        // Furniture of several places: the gambling table's three guests' seats (each with its cards, dealt from the fourth) round the
        // dealer's place, where the table's five cards lie; the bunk bed's lower and upper bed (up its ladder by obj).
        foreach (var f in zone.zoneConfigs.SelectMany(z => z.GetComponent<ZoneConfig>().furniture).Where(f => f.CompareTag("GamblingTable") || f.CompareTag("BunkBed")))
        {
            // DestroyImmediate, not Destroy, so the single RoomInt is gone at once and
            // RoomIntMulti takes its place on the same prefab.
            Object.DestroyImmediate(f.GetComponent<RoomInt>());
            var places = f.AddComponent<RoomIntMulti>();
            places.roomInts = f.CompareTag("BunkBed") ? new[] { Place(f, f.tag, "bed_0"), Place(f, f.tag, "bed_1") }
                : new[] { Place(f, f.tag, "seat0"), Place(f, f.tag, "seat1"), Place(f, f.tag, "seat2"), Place(f, "GamblingServe", "dealer") };
            if (!f.CompareTag("GamblingTable")) continue;
            var table = places.roomInts[3].gameObject.AddComponent<GamblingTable>();
            (table.rim, table.cardMat) = (places, new[] { new Material((Shader)null) { name = "Card" } });
            table.cards = Enumerable.Range(0, 5).Select(i => PrefabChild(table.gameObject, "card" + i).AddComponent<ThreeEyedGames.Decal>()).ToArray();
            foreach (var seat in places.roomInts.Take(3)) seat.rootRoomInt = places.roomInts[3];
        }
        // The loader's room builder shares the zone's roots, drag box and roombox prefab; its configs go by room type.
        var loadZone = loader.GetComponent<LoadZone>();
        (loadZone.roomRoot, loadZone.internRoomRoot, loadZone.boxRoot, loadZone.cubeGridSelector, loadZone.roomBoxObj, loadZone.gridLayer) =
            (zone.roomRoot, zone.internRoomRoot, zone.boxRoot, zone.cubeGridSelector, zone.roomBoxObj, gridMask);
        // Configs are indexed by the type's value, so every RoomType must be below the count of
        // its values. Types with no config stay null.
        loadZone.zcArr = new ZoneConfig[Enum.GetValues(typeof(Room.RoomType)).Length];
        foreach (var config in zone.zoneConfigs.Select(z => z.GetComponent<ZoneConfig>())) loadZone.zcArr[(int)config.type] = config;
        // The portal and storage rooms are not on the build panel: a stage's prebuilt rooms of these kinds are built from their configs (the
        // guest room's walls and door). The portal has the point guests step out at, its ring and sparks, and the holder its arrival runs on;
        // the storage shelf shows a stored bag (obj).
        var guestRoomZone = loadZone.zcArr[(int)Room.RoomType.GuestRoom];
        foreach (var (type, furnitureTag) in new[] { (Room.RoomType.Portal, "Portal"), (Room.RoomType.Storage, "StorageShelf") })
        {
            var prebuiltZone = Host.NewPrefab(type + "Zone", typeof(ZoneConfig)).GetComponent<ZoneConfig>();
            (prebuiltZone.roomName, prebuiltZone.type, prebuiltZone.perBlockPrice, prebuiltZone.roomUnitValue, prebuiltZone.minRoomSize) = (type.ToString(), type, 50, 100, new Vector2(2f, 2f));
            (prebuiltZone.wall, prebuiltZone.column, prebuiltZone.door, prebuiltZone.zoneFloor, prebuiltZone.floorDecal) = (guestRoomZone.wall, guestRoomZone.column, guestRoomZone.door, guestRoomZone.zoneFloor, guestRoomZone.floorDecal);
            (prebuiltZone.furniture, prebuiltZone.canBuildMultiple) = (new[] { FurniturePrefab(furnitureTag) }, new[] { true });
            loadZone.zcArr[(int)type] = prebuiltZone;
        }
        // Prebuilt configs hold a single piece of furniture, so index 0 is the portal and the
        // shelf.
        var portal = (Portal)AddTo(loadZone.zcArr[(int)Room.RoomType.Portal].furniture[0], typeof(Portal));
        (portal.ri, portal.spawnPoint.localPosition) = (portal.GetComponent<RoomInt>(), new Vector3(0f, 0f, 0.5f));
        var shelf = loadZone.zcArr[(int)Room.RoomType.Storage].furniture[0].GetComponent<RoomInt>();
        shelf.obj = PrefabChild(shelf.gameObject, "storedBag").transform;
        // The stored bag shows only while a bag is stored.
        shelf.obj.gameObject.SetActive(false);
        // The bags guests carry, by BaggageController.bType.
        FindIn<BaggageController>().baggageObj = Enum.GetNames(typeof(BaggageController.bType)).Select(n => Host.NewPrefab(n + "Bag", typeof(MeshRenderer))).ToArray();

        // The blueprint's furniture list: one bar per furniture, holding its name, price and add button; its pop-ups start hidden.
        foreach (var popup in new[] { blueprint.furniturePanel, blueprint.editPanel, blueprint.pathCheckFailMsg, blueprint.waitingForVacancyPanel }) popup.SetActive(false);
        for (int i = 0; i < blueprint.furnitureText.Length; i++)
        {
            var bar = Child<RectTransform>(blueprint.furniturePanel.transform, "FurnitureBar" + i);
            // Bar i takes the text, price and button of index i, so the price and button arrays
            // must be at least as long as the text array.
            foreach (Component part in new Component[] { blueprint.furnitureText[i], blueprint.furniturePriceText[i], blueprint.addFurnitureBtn[i] }) part.transform.SetParent(bar, false);
        }

        // The quick panel: item, room and furniture panels; the room panel's info and waiting pages and its fee boxes.
        var quick = FindIn<QuickPanelController>();
        quick.panels = new[] { "ItemPanel", "RoomPanel", "FurniturePanel" }.Select(n => Child<RectTransform>(quick.itemCG, n).gameObject).ToArray();
        quick.roomPanels = new[] { "RoomInfo", "RoomWaiting" }.Select(n => Child<RectTransform>(quick.panels[1].transform, n).gameObject).ToArray();
        // Five boxes; the third (index 2) is the den's.
        quick.clickBoxController = Enumerable.Range(0, 5).Select(i => Child<ClickBox>(quick.clickBoxRoot.transform, "ClickBox" + i)).ToArray();
        foreach (var box in quick.clickBoxController) box.isQuick = true;
        // The third box holds the den's win odds when a gambling den is open.
        quick.clickBoxController[2].isGamblingWinProb = true;
    }

    // A furniture prefab: its mesh, the one-tile spacer that finds its grid, and the RoomInt tagged for DeskDirector.
    static GameObject FurniturePrefab(string tag)
    {
        var prefab = Host.NewPrefab(tag, typeof(Furniture), typeof(RoomInt), typeof(BoxCollider), typeof(AudioSource));
        prefab.tag = tag;
        var collider = prefab.GetComponent<BoxCollider>();
        (collider.isTrigger, collider.enabled, collider.size, collider.center) = (true, false, new Vector3(1.6f, 1f, 1.6f), new Vector3(0f, 0.5f, 0f));
        var furniture = prefab.GetComponent<Furniture>();
        (furniture.fName, furniture.price, furniture.hp, furniture.hpMax) = (tag, 100, 300f, 300f);
        furniture.mesh = PrefabChild(prefab, "mesh").AddComponent<MeshRenderer>();
        furniture.furnitureSpacer = PrefabChild(prefab, "furnitureSpacer");
        PrefabChild(furniture.furnitureSpacer, "spacer");
        // Masks are 1 << 13 = 8192 for the furniture and 1024 for the grid.
        furniture.layer = 1 << 13;
        furniture.dLayer = 1 << GridLayer;
        prefab.GetComponent<RoomInt>().speaker = prefab.GetComponent<AudioSource>();
        // Where its user enters, sits and stands.
        var roomInt = prefab.GetComponent<RoomInt>();
        (roomInt.entryPoint, roomInt.sitPoint, roomInt.standPoint) = (PrefabChild(prefab, "entryPoint").transform, PrefabChild(prefab, "sitPoint").transform, PrefabChild(prefab, "standPoint").transform);
        // The shop counter: its swing door, the way behind it (exitPoint, back out by obj) and where its guest stands.
        if (tag == "ShopCounter")
        {
            var counter = prefab.AddComponent<ShopCounter>();
            (counter.anim, counter.guestPoint) = (PrefabChild(prefab, "door").AddComponent<Animator>(), PrefabChild(prefab, "guestPoint").transform);
            (roomInt.exitPoint, roomInt.obj) = (PrefabChild(prefab, "exitPoint").transform, PrefabChild(prefab, "obj").transform);
        }
        // The shop table: its display piece and the product box a shopper carries, showing one of the four goods.
        if (tag == "ShopTable")
        {
            var table = prefab.AddComponent<ShopTable>();
            (table.displayObj, table.displayTrans, table.pBoxObj) = (new[] { Host.NewPrefab("ShopDisplay") }, PrefabChild(prefab, "display").transform, Host.NewPrefab("ShopBox", typeof(ShopBox)));
            table.pBoxObj.GetComponent<ShopBox>().mr = Enumerable.Range(0, 4).Select(i => PrefabChild(table.pBoxObj, "good" + i).AddComponent<MeshRenderer>()).ToArray();
        }
        // The slot machine: its three reels and its handle.
        if (tag == "GamblingBox")
        {
            var slot = prefab.AddComponent<gdBox>();
            (slot.roll, slot.handle, slot.spinSpeed) = (Enumerable.Range(0, 3).Select(i => PrefabChild(prefab, "roll" + i).transform).ToArray(), PrefabChild(prefab, "handle").AddComponent<Animator>(), 360f);
        }
        // The shared room's key board: where its guests stand to hang and take their keys, and its five keys.
        if (tag == "KeyHolder")
        {
            var keys = prefab.AddComponent<KeyHolder>();
            (keys.speaker, keys.hangKeySound, keys.pickupKeySound) = (prefab.GetComponent<AudioSource>(), AudioClip.Create("HangKey", 22050, 1, 44100, false), AudioClip.Create("PickUpKey", 22050, 1, 44100, false));
            keys.keyHolderStandPosition = new[] { PrefabChild(prefab, "standLeft").transform, PrefabChild(prefab, "standRight").transform };
            keys.keys = Enumerable.Range(0, 5).Select(i => PrefabChild(prefab, "key" + i)).ToArray();
        }
        return prefab;
    }

    // A rune-stage effect prefab: its kind, its parts (hidden until the effect shows them; the sword's light holds a Light), its sounds on
    // its own speaker, and the sword light's curves.
    static GameObject StudyFX(FXInterface.FxType type)
    {
        // The script is picked by the type's value, so SwordDrop, Morph and Summon must follow
        // FXInterface.FxType's order.
        var prefab = Host.NewPrefab(type + "FX", typeof(FXInterface), typeof(AudioSource), new[] { typeof(SwordDropFX), typeof(MorphFX), typeof(SummonFX) }[(int)type]);
        prefab.GetComponent<FXInterface>().type = type;
        // The last MonoBehaviour is taken as the effect's script, so it must be listed after
        // FXInterface.
        var fx = prefab.GetComponents<MonoBehaviour>().Last();
        foreach (var f in fx.GetType().GetFields())
        {
            // Each GameObject field gets a child named after it, so the sword's lightObj is one of
            // the parts hidden below.
            if (f.FieldType == typeof(GameObject)) f.SetValue(fx, PrefabChild(prefab, f.Name));
            if (f.FieldType == typeof(AudioClip)) f.SetValue(fx, AudioClip.Create(f.Name, 22050, 1, 44100, false));
            if (f.FieldType == typeof(AudioSource)) f.SetValue(fx, prefab.GetComponent<AudioSource>());
            // A straight line from 0 to 2 over one unit (tangent 2 = the slope).
            if (f.FieldType == typeof(AnimationCurve)) f.SetValue(fx, new AnimationCurve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(1f, 2f, 2f, 2f)));
        }
        foreach (Transform part in prefab.transform) part.gameObject.SetActive(false);
        // This comes after the hiding, so the light sits on a hidden part until the effect shows
        // it.
        if (fx is SwordDropFX sword) sword.lightObj.AddComponent<Light>();
        return prefab;
    }

    // One place of a furniture of several: its tag for DeskDirector, where its user enters, sits and stands, and its obj.
    static RoomInt Place(GameObject furniture, string tag, string name)
    {
        var place = PrefabChild(furniture, name);
        place.tag = tag;
        var roomInt = place.AddComponent<RoomInt>();
        (roomInt.entryPoint, roomInt.sitPoint, roomInt.standPoint, roomInt.obj) = (PrefabChild(place, "entryPoint").transform, PrefabChild(place, "sitPoint").transform, PrefabChild(place, "standPoint").transform, PrefabChild(place, "obj").transform);
        return roomInt;
    }

    static GameObject PrefabChild(GameObject parent, string name)
    {
        var go = new GameObject(name);
        // With worldPositionStays false, the new child sits at its parent's origin with no offset.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // The item kinds in the item panel's order (Item.itemRef), each with the component its prefab holds (none known for 4 to 6);
    // the standing clock (15) unlocks the game speed.
    static readonly Type[] itemKinds =
    {
        typeof(Table), typeof(Bar), typeof(ReceptionDesk), typeof(Bench), null, null, null, typeof(PotPlant), typeof(Piano),
        typeof(PerformStage), typeof(Shelf), typeof(SwordStone), typeof(Adboard), typeof(ChessTable), typeof(InfoDesk), typeof(StandingClock)
    };
    // Items: the item bars' prefabs, the item placer's panel and kind bars, the gold popup, the repair bubble, a property lot left of the
    // grid, and the heat-pipe tool with its pipe pieces.
    void AddItems(Panel panel)
    {
        var itemPanel = panel.panels[1].GetComponent<ItemPanel>();
        // Bar i's prefab becomes kind i, since the bars were made in that order.
        for (int i = 0; i < itemPanel.itemListRoot.childCount; i++) ItemPrefab(itemPanel.itemListRoot.GetChild(i).GetComponent<UI_ItemBar>().itemObj, i);
        // The loader holds the bars' own prefabs in the same order, so kind i is the same prefab
        // in both.
        loader.GetComponent<LoadItemPlacer>().itemObj = itemPanel.itemListRoot.Cast<Transform>().Select(b => b.GetComponent<UI_ItemBar>().itemObj).ToArray();
        var placer = FindIn<ItemPlacer>();
        panel.itemPlacerPanel = Hidden(AddTo<CanvasGroup>(placer));
        panel.blueprintPanel = Hidden(AddTo<CanvasGroup>(FindIn<Blueprint>()));
        // One kind bar per item kind, 16 in all, each with a name and a count.
        placer.itemBar = Enumerable.Range(0, itemKinds.Length).Select(i => Child<RectTransform>(placer, "KindBar" + i).gameObject).ToArray();
        placer.itemText = placer.itemBar.Select(b => Child<Text>(b.transform, "name")).ToArray();
        placer.itemCount = placer.itemBar.Select(b => Child<Text>(b.transform, "count")).ToArray();
        placer.itemRef = new int[itemKinds.Length];
        var goldbar = Host.NewPrefab("Goldbar", typeof(RectTransform));
        // The popup's coin for gold paid and for a tip.
        ((Goldbar)AddTo(goldbar, typeof(Goldbar))).goldImg = Enumerable.Range(0, 2).Select(i => Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero)).ToArray();
        loader.GetComponent<Money>().goldbarPrefab = goldbar;
        // The popup pops up to its full size.
        loader.GetComponent<Money>().goldBarCurve = new AnimationCurve(new Keyframe(0f, 0f, 5f, 5f), new Keyframe(0.2f, 1f, 0f, 0f));
        var statusBox = Host.NewPrefab("ItemStatusBox", typeof(RectTransform));
        var status = (ItemStatusBox)AddTo(statusBox, typeof(ItemStatusBox));
        // Its icons: the warning of a worn item and the repair call of a broken one.
        (status.warningT, status.repairT) = (Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero), Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero));
        FindIn<Bubble>().itemStatusObj = statusBox;

        // The lot: 2 x 2 tiles, inactive until bought, its collider over them, its floors and its gate.
        var property = Add<Property>("Property_A");
        property.tag = "Property";
        // The lot's tiles sit at x −4 and −2, z 0 and 2, so (−3, 1) is their centre; the lot
        // object stands 2 up.
        property.transform.position = new Vector3(-3f, 2f, 1f);
        property.size = "2 X 2";
        Object.DestroyImmediate(property.mc.gameObject);
        property.mc = AddTo<MeshCollider>(property);
        // Its two vertices span ±2 in x and z, the lot's 4 × 4 units.
        property.mc.sharedMesh = new Mesh { vertices = new[] { new Vector3(-2f, -0.05f, -2f), new Vector3(2f, 0.05f, 2f) } };
        property.preFloor.transform.localPosition = new Vector3(0f, -2f, 0f);
        property.subFloor.enabled = false;
        property.illuminationObj.SetActive(false);
        var gate = Add<MainDoor>("Gate_A");
        AddTo<Animator>(gate);
        AddTo<AudioSource>(gate);
        property.subGates = new[] { gate };
        var lot = new System.Collections.Generic.Dictionary<(int, int), GridPanel>();
        // x −2 and −1 in tile steps, left of the grid's first column.
        for (int x = -2; x < 0; x++)
            for (int z = 0; z < 2; z++)
            {
                // Under the same root as the main grid's tiles.
                var tile = lot[(x, z)] = Child<GridPanel>(grid[0, 0].transform.parent, "Grid_" + x + "_" + z);
                tile.transform.position = new Vector3(2f * x, 0.1f, 2f * z);
                tile.gameObject.layer = GridLayer;
                AddTo<BoxCollider>(tile).size = new Vector3(2f, 0.1f, 2f);
                tile.previewFloor.AddComponent<MeshRenderer>();
                tile.property = property;
                property.gp.Add(tile);
            }
        // Looks for a lot tile first, then the main grid, and otherwise gives null.
        GridPanel At(int x, int z) => lot.TryGetValue((x, z), out var t) ? t : x >= 0 && z >= 0 && x < grid.GetLength(0) && z < grid.GetLength(1) ? grid[x, z] : null;
        foreach (var ((x, z), tile) in lot)
        {
            tile.nextTo = new[] { At(x - 1, z), At(x, z + 1), At(x + 1, z), At(x, z - 1) };
            // Index 0 is the x − 1 side, so grid[0, 0] and grid[0, 1] now reach the lot on their
            // left, as the lot reaches them through At(0, z).
            if (x == -1) grid[0, z].nextTo[0] = tile;
            // Inactive until the lot is bought.
            tile.gameObject.SetActive(false);
        }
        level.properties.Add(property);

        // The heat pipes: the tile's pipe holder, and the pieces by the number of neighbouring pipes (lone, straight, corner, tee, cross).
        var infrastructure = Add<Infrastructure>("Infrastructure");
        infrastructure.heatPipeObj = Host.NewPrefab("HeatPipe", typeof(HeatPipe));
        infrastructure.pipe = new[] { "Lone", "Straight", "Corner", "Tee", "Cross" }.Select(n => Host.NewPrefab("Pipe" + n, typeof(MeshRenderer))).ToArray();
        infrastructure.connectorPipe = Host.NewPrefab("PipeConnector", typeof(MeshRenderer));
        // Hidden until pipe laying starts.
        infrastructure.infraQuad.gameObject.SetActive(false);
    }

    // An item prefab: its kind, price and wear, its footprint tiles under itemSpacer (two for the bar), its mesh and
    // placer arrow, its click box, its kind's component and, for what can break, its repair point.
    void ItemPrefab(GameObject prefab, int kind)
    {
        var item = prefab.GetComponent<Item>();
        prefab.tag = "Item";
        (item.itemRef, item.iName, item.price) = (kind, prefab.name, 100 * (kind + 1));
        (item.hp, item.hpMax, item.originalMaxHP, item.minMaxHP, item.damageAmount) = (100f, 100f, 100f, 40f, 1f);
        // The pot plant (7) is the only kind that cannot break, so it gets no RepairController
        // below.
        item.canBreak = kind != 7;
        item.itemSpacer = prefab.transform.Find("itemSpacer").gameObject;
        int tiles = kind == 1 ? 2 : 1;
        // Tiles are 2 units apart along x, so the bar's second tile is at x 2.
        for (int i = 0; i < tiles; i++) PrefabChild(item.itemSpacer, "tile" + i).transform.localPosition = new Vector3(2f * i, 0f, 0f);
        item.mainMesh = PrefabChild(prefab, "mesh").AddComponent<MeshRenderer>();
        item.subRenderer = new Renderer[0];
        item.placerAndArrow = new Renderer[] { PrefabChild(prefab, "arrow").AddComponent<MeshRenderer>() };
        item.relatedAI = new System.Collections.Generic.List<AIController>();
        item.multi = new ItemProxy[0];
        var box = prefab.AddComponent<BoxCollider>();
        (box.isTrigger, box.size, box.center) = (true, new Vector3(2f * tiles - 0.4f, 1f, 1.6f), new Vector3(tiles - 1f, 0.5f, 0f));
        // Kinds 4 to 6 have no component to add.
        if (itemKinds[kind] != null) AddTo(prefab, itemKinds[kind]);
        // Whatever can break has a place for an attacker at each of its attack points.
        if (item.canBreak) { var rc = (RepairController)AddTo(prefab, typeof(RepairController)); rc.attackPointsTaken = new AI_Enemy[rc.attackPoints.Length]; }
        // Only the bar has seats; every other kind keeps the empty array set above.
        if (kind == 1) item.multi = new[] { "seat0", "seat1" }.Select(n => PrefabChild(prefab, n).AddComponent<ItemProxy>()).ToArray();
        // A table's two sides, each with its diner and plate.
        if (kind == 0) (prefab.GetComponent<Table>().posted, prefab.GetComponent<Table>().plate) = (new AIController[2], new FoodPlate[2]);
        // Each bar seat: where its guest comes to sit, and where the bartender serves it from behind the bar.
        foreach (var seat in item.multi) (seat.root, seat.entryPoint, seat.secondaryPoint) = (item, PrefabChild(seat.gameObject, "entryPoint").transform, PrefabChild(seat.gameObject, "secondaryPoint").transform);
        // The chess table's two players.
        if (kind == 13) prefab.GetComponent<ChessTable>().posted = new AIController[2];
        // The piano's music: the sphere about it that blesses the guests whose "D" it takes in while someone plays. It keeps
        // its own layer when the item is placed, and lets the mouse through.
        if (kind == 8)
        {
            var piano = prefab.GetComponent<Piano>();
            foreach (var made in new Component[] { piano.rm.item, piano.rm.detectionSphere }) Object.DestroyImmediate(made.gameObject);
            (piano.rm.item, piano.rm.piano, piano.rm.rType, piano.rm.effectiveDist) = (item, piano, RangedMusic.RootType.Piano, 20f);
            // A trigger sphere whose radius of 20 matches effectiveDist; the kinematic Rigidbody
            // below lets it report contacts.
            piano.rm.detectionSphere = piano.rm.gameObject.AddComponent<SphereCollider>();
            (piano.rm.detectionSphere.isTrigger, piano.rm.detectionSphere.radius) = (true, 20f);
            piano.rm.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            (piano.rm.gameObject.layer, piano.rm.tag) = (2, "FreezeLayer");
        }
        // Only the pot plant goes on past this point.
        if (kind != 7) return;
        var pot = prefab.GetComponent<PotPlant>();
        pot.plant = PrefabChild(prefab, "plant").transform;
        // Four leaf materials.
        pot.levelMat = Enumerable.Range(0, 4).Select(i => new Material((Shader)null) { name = "Leaf" + i }).ToArray();
    }

    // A guest prefab: its class with the guest scripts, a visit script for each want, the navigation and Apex unit components,
    // the "D" child that music and hearths detect it by, and its Animator's clips with their events.
    GameObject GuestPrefab(AI_guest.AIClass aiClass)
    {
        var prefab = Host.NewPrefab(aiClass.ToString(), typeof(Animator), typeof(Apex.Units.UnitComponent), typeof(Apex.Steering.SteerableUnitComponent),
            typeof(Apex.Steering.Components.HumanoidSpeedComponent), typeof(Apex.Steering.Components.SteerForPathComponent), typeof(CapsuleCollider), typeof(AudioSource));
        var ai = (AIController)AddTo(prefab, typeof(AIController));
        ai.type = AIController.Type.Guest;
        // The pivot over its head that holds its expressions (drunk, vomit, angry ...).
        Object.DestroyImmediate(ai.fxPivot);
        ai.fxPivot = Host.NewPrefab("GuestFXPivot");
        AddTo(ai.fxPivot, typeof(FXPivot));
        foreach (var type in new[] { typeof(Navigate), typeof(TirednessController), typeof(Look), typeof(AI_Sound), typeof(AI_Maestro), typeof(AI_Fight),
            typeof(AI_Bar), typeof(AI_Dine), typeof(AI_RestRoom), typeof(AI_Spa), typeof(AI_Gym), typeof(AI_Study), typeof(AI_Range), typeof(AI_Buy),
            typeof(AI_Gamble), typeof(AI_Activity), typeof(AI_Music), typeof(AI_ReceptionDesk), typeof(AI_GuestRoom) }) AddTo(prefab, type);
        ((AI_guest)AddTo(prefab, typeof(AI_guest))).aiClass = aiClass;
        var detect = PrefabChild(prefab, "D");
        // A trigger, so music and hearths detect it without pushing it.
        detect.AddComponent<SphereCollider>().isTrigger = true;
        detect.AddComponent<AIDetect>().aic = ai;
        // Guests sit on benches while they wait or roam.
        prefab.GetComponent<Navigate>().canSitAtBench = true;
        // Its body's mesh (the archer's bow goes in and out of it), the skinned renderer its class's skin goes on with its body and the
        // body a workout pumps up, and the magic its hands cast on the study's rune stage.
        var guest = prefab.GetComponent<AI_guest>();
        Object.DestroyImmediate(guest.r.gameObject);
        // The skinned renderer goes on the AIController's mesh object, in place of the one
        // removed.
        guest.r = ai.mesh.AddComponent<SkinnedMeshRenderer>();
        (guest.originalMesh, guest.pumpedMesh) = (new Mesh { name = aiClass + "Body" }, new Mesh { name = aiClass + "Pumped" });
        ((SkinnedMeshRenderer)guest.r).sharedMesh = guest.originalMesh;
        // The sounds of its drinking and eating, and the archer's body with the bow on its back and in its hand.
        (prefab.GetComponent<AI_Bar>().drinkingSound, prefab.GetComponent<AI_Dine>().eatingSound) = (AudioClip.Create("Drinking", 22050, 1, 44100, false), AudioClip.Create("Eating", 22050, 1, 44100, false));
        (prefab.GetComponent<AI_Range>().bowBackMesh, prefab.GetComponent<AI_Range>().bowInHandMesh) = (new Mesh { name = aiClass + "BowBack" }, new Mesh { name = aiClass + "BowInHand" });
        AddTo(prefab, typeof(Action_Magic));
        var pickUpMug = new AnimationClip { name = "PickUpMug" };
        // GrabMug fires 0.3 s into the clip.
        pickUpMug.AddEvent(new AnimationEvent { functionName = "GrabMug", time = 0.3f });
        prefab.GetComponent<Animator>().AddClip("PickUpMug", pickUpMug);
        // A fighter's blow lands mid-way through each attack.
        foreach (var attack in new[] { "AttackOne", "AttackTwo", "AttackThree", "AttackFour" })
        {
            var clip = new AnimationClip { name = attack };
            clip.AddEvent(new AnimationEvent { functionName = "OnHitSound", time = 0.3f });
            prefab.GetComponent<Animator>().AddClip(attack, clip);
        }
        return prefab;
    }

    // A walker who is no guest: the navigation and Apex unit components, its body and its role.
    GameObject WalkerPrefab(string name, Type role)
    {
        var prefab = Host.NewPrefab(name, typeof(Animator), typeof(Apex.Units.UnitComponent), typeof(Apex.Steering.SteerableUnitComponent),
            typeof(Apex.Steering.Components.HumanoidSpeedComponent), typeof(Apex.Steering.Components.SteerForPathComponent), typeof(CapsuleCollider), typeof(AudioSource));
        // The capsule's centre is 1 up, so it stands on the floor.
        prefab.GetComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
        foreach (var type in new[] { typeof(AIController), typeof(Navigate), role }) AddTo(prefab, type);
        return prefab;
    }

    // The pieces that fly off a thrown-out walker; the kids' clothes hold their own sound.
    static GameObject PartsPrefab(string name, int count, bool withSound)
    {
        var prefab = Host.NewPrefab(name, typeof(KidClothParts));
        var parts = prefab.GetComponent<KidClothParts>();
        parts.parts = Enumerable.Range(0, count).Select(i => PrefabChild(prefab, "part" + i)).ToArray();
        foreach (var part in parts.parts)
        {
            part.AddComponent<Rigidbody>();
            part.AddComponent<MeshCollider>();
        }
        if (withSound) (parts.speaker, parts.sounds) = (prefab.AddComponent<AudioSource>(), new[] { AudioClip.Create(name, 22050, 1, 44100, false) });
        return prefab;
    }

    // The staff drop plane's layer.
    public const int StaffDropLayer = 9;
    // The ground's layer.
    public const int GroundLayer = 30;

    // A staff prefab: its job's tag and role script with the staff scripts, the navigation and Apex unit components, and its
    // Animator's clips with their events (the maiden puts the dish down mid-way through DropDish).
    GameObject StaffPrefab(Type role, string tag, int staffRef)
    {
        var prefab = Host.NewPrefab(tag, typeof(Animator), typeof(Apex.Units.UnitComponent), typeof(Apex.Steering.SteerableUnitComponent),
            typeof(Apex.Steering.Components.HumanoidSpeedComponent), typeof(Apex.Steering.Components.SteerForPathComponent));
        prefab.tag = tag;
        var body = prefab.AddComponent<BoxCollider>();
        (body.size, body.center) = (new Vector3(0.8f, 1.8f, 0.8f), new Vector3(0f, 0.9f, 0f));
        var ai = (AIController)AddTo(prefab, typeof(AIController));
        ai.type = AIController.Type.Staff;
        // A straight line, since the tangent 0.004 = 2 / 500. Ability 250 gives 3.
        ai.abilitySpeed = new AnimationCurve(new Keyframe(0f, 2f, 0.004f, 0.004f), new Keyframe(500f, 4f, 0.004f, 0.004f));
        Object.DestroyImmediate(ai.fxPivot);
        ai.fxPivot = Host.NewPrefab("FXPivot");
        AddTo(ai.fxPivot, typeof(FXPivot));
        AddTo(prefab, typeof(Navigate));
        ((AI_staff)AddTo(prefab, typeof(AI_staff))).staffRef = staffRef;
        foreach (var type in new[] { role, typeof(AI_StaffRoom), typeof(AI_Workshop), typeof(Look) }) AddTo(prefab, type);
        // Research speed by ability.
        prefab.GetComponent<AI_Workshop>().rAbility = new AnimationCurve(new Keyframe(0f, 10f, 0.02f, 0.02f), new Keyframe(500f, 20f, 0.02f, 0.02f));
        // What a staff member works at or with (its room, counter, couch, guest) is found at run time.
        foreach (var c in prefab.GetComponents<MonoBehaviour>())
            foreach (var f in c.GetType().GetFields().Where(f => f.FieldType.Assembly == typeof(Global).Assembly && typeof(Component).IsAssignableFrom(f.FieldType)))
                if (f.GetValue(c) is Component held && held && held.gameObject != prefab)
                {
                    // Only fields typed as a game Component that hold one on another object are
                    // cleared. The prefab's own components, destroyed references and Unity's types
                    // stay.
                    Object.DestroyImmediate(held.gameObject);
                    f.SetValue(c, null);
                }
        // The bartender pours into a mug of the bar's: its body and the mead in it.
        if (role == typeof(AI_bartender))
        {
            var bartender = prefab.GetComponent<AI_bartender>();
            Object.DestroyImmediate(bartender.mugObj);
            var mug = (Mug)AddTo(Host.NewPrefab("Mug", typeof(MeshRenderer)), typeof(Mug));
            (mug.r, bartender.mugObj) = (mug.GetComponent<MeshRenderer>(), mug.gameObject);
        }
        // A fired handyman throws his broom: the thrown broom's body, and its handle's and head's colliders, off once it lies still.
        if (role == typeof(AI_handyman))
        {
            var handyman = prefab.GetComponent<AI_handyman>();
            Object.DestroyImmediate(handyman.throwBroomObj);
            var broom = handyman.throwBroomObj = Host.NewPrefab("ThrownBroom", typeof(Rigidbody), typeof(ThrownMops));
            var mops = broom.GetComponent<ThrownMops>();
            (mops.boxC1, mops.boxC2) = (PrefabChild(broom, "Handle").AddComponent<BoxCollider>(), PrefabChild(broom, "Head").AddComponent<BoxCollider>());
            (mops.boxC1.size, mops.boxC2.size) = (new Vector3(0.05f, 1.4f, 0.05f), new Vector3(0.4f, 0.2f, 0.1f));
        }
        if (role == typeof(AI_maiden))
        {
            var dropDish = new AnimationClip { name = "DropDish" };
            // OnDropDish fires 0.4 s into the clip.
            dropDish.AddEvent(new AnimationEvent { functionName = "OnDropDish", time = 0.4f });
            prefab.GetComponent<Animator>().AddClip("DropDish", dropDish);
        }
        return prefab;
    }

    // Invasions and champions: the goblin's drop (a chute whose clip, the enemy manager's goblinAC, lets the goblin off), the goblin
    // with its sight for champions and its escape, the invasion mail's four choices, the health and combat bars, the champions by
    // ChampionController.ChampType, and the manager list's champion bar with its hire, release, quest and call-back buttons.
    void AddInvasion(Panel panel)
    {
        var goblin = FighterPrefab("Goblin", AIController.Type.Enemy, typeof(AI_Enemy));
        var enemy = goblin.GetComponent<AI_Enemy>();
        (enemy.hp, enemy.hpMax, enemy.ap, enemy.delayTime) = (100, 100, 10, new[] { 0.3f, 0.2f, 0.3f });
        // Its body, which flashes the hit material when struck and then shows its own again.
        enemy.rendererToChange.sharedMaterials = enemy.originalMat = new[] { new Material((Shader)null) { name = "Goblin" } };
        enemy.hitMat = new[] { new Material((Shader)null) { name = "GoblinHit" } };
        var sight = PrefabChild(goblin, "ChampionDetect");
        var sightRange = sight.AddComponent<SphereCollider>();
        (sightRange.isTrigger, sightRange.radius) = (true, 20f);
        // A kinematic Rigidbody, so the trigger reports champions entering it.
        sight.AddComponent<Rigidbody>().isKinematic = true;
        var detect = sight.AddComponent<EnemyChampionDetect>();
        (detect.root, detect.rootEnemy) = (goblin.GetComponent<AIController>(), enemy);
        enemy.escapeObj = Host.NewPrefab("GoblinEscape");
        var escape = (GoblinEscape)AddTo(enemy.escapeObj, typeof(GoblinEscape));
        escape.lid.gameObject.AddComponent<BoxCollider>();
        // Lifts 20 over one unit of time, with flat tangents at both ends.
        escape.liftCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 20f));
        var enemyManager = loader.GetComponent<EnemyManager>();
        var drop = Host.NewPrefab("GoblinDrop", typeof(EnemySpawnSequencer), typeof(AudioSource));
        var sequencer = drop.GetComponent<EnemySpawnSequencer>();
        var chute = PrefabChild(drop, "Chute");
        // The chute starts hidden.
        chute.SetActive(false);
        (sequencer.controller, sequencer.anim, sequencer.jumpFX, sequencer.enemyObj, sequencer.speaker, sequencer.sounds) = (chute.AddComponent<Animator>(),
            PrefabChild(chute, "Goblin").AddComponent<Animator>(), PrefabChild(drop, "JumpFX"), goblin, drop.GetComponent<AudioSource>(), new[] { AudioClip.Create("Chute", 22050, 1, 44100, false) });
        chute.AddComponent<AnimationEventListener>().ess = sequencer;
        sequencer.controller.AddClip("", enemyManager.goblinAC);
        // Slot 0 stays empty; the drop is slot 1.
        enemyManager.enemyObj = new[] { null, drop };

        // Mail views sit at their type's value less one.
        var invader = FindIn<MailController>().cgType[(int)Mail.Type.Invasion - 1].GetComponent<Mail_Invader>();
        foreach (var (choice, action) in new (string, UnityEngine.Events.UnityAction)[] { ("Provoke", invader.Provoke), ("Reject", invader.Reject), ("Stall", invader.Stall), ("Accept", invader.Accept) })
            Child<Button>(invader, choice).onClick.AddListener(action);
        var invasionUI = FindIn<InvasionUIManager>();
        invasionUI.barObj = Host.NewPrefab("InvasionBar", typeof(RectTransform));
        AddTo(invasionUI.barObj, typeof(InvasionBar));
        invasionUI.combatUIBarObj = Host.NewPrefab("CombatUIBar", typeof(RectTransform));
        AddTo(invasionUI.combatUIBarObj, typeof(CombatUIBar));

        var champions = FindIn<ChampionManager>();
        // One slot per ChampionController.ChampType name; "None" gets null.
        champions.championObj = Enum.GetNames(typeof(ChampionController.ChampType)).Select(n => n == "None" ? null : FighterPrefab(n, AIController.Type.Champion, typeof(AI_Champion), typeof(Look))).ToArray();
        // Skip(1) passes over the null only if None is the enum's first name.
        foreach (var champion in champions.championObj.Skip(1).Select(c => c.GetComponent<AI_Champion>()))
        {
            // Named "D" like a guest's detect child.
            champion.dCollider.gameObject.name = "D";
            champion.dCollider.gameObject.AddComponent<AIDetect>().aic = champion.GetComponent<AIController>();
            champion.weapon = new[] { "Sheathed", "Drawn" }.Select(n => PrefabChild(champion.gameObject, n)).ToArray();
            champion.hitSound = AudioClip.Create("Hit", 22050, 1, 44100, false);
        }
        champions.skillTitle = Enum.GetNames(typeof(ChampionProfile.Skill));
        champions.skillDesc = champions.skillTitle.Select(n => n + ".").ToArray();
        (champions.questDifficultyText, champions.questDuration) = (new[] { "Old Mill", "Goblin Caves", "Dragon Peak" }, new[] { 30f, 60f, 90f });
        var staffManager = panel.panels[3].GetComponent<StaffManager>();
        AddTo<VerticalLayoutGroup>(staffManager.rootChampion);
        staffManager.championBarObj = Host.NewPrefab("ChampionBar", typeof(RectTransform));
        var bar = (ChampionBar)AddTo(staffManager.championBarObj, typeof(ChampionBar));
        (bar.slider.maxValue, bar.slider.wholeNumbers) = (2f, true);
        bar.slider.onValueChanged.AddPersistentListener(bar, "UpdateSlider", bar.slider);
        foreach (var (on, action) in new[] { (bar.hireBtn, "Hire"), (bar.fireBtn, "Release"), (bar.availQuestObj, "SendOnQuest"), (bar.midQuestObj, "CallBackFromQuest") })
            Child<Button>(on.transform, action).onClick.AddPersistentListener(bar, action);
    }

    // A fighter prefab: its kind of AIController, its scripts, and the navigation and Apex unit components.
    GameObject FighterPrefab(string name, AIController.Type type, params Type[] scripts)
    {
        var prefab = Host.NewPrefab(name, typeof(Animator), typeof(Apex.Units.UnitComponent), typeof(Apex.Steering.SteerableUnitComponent),
            typeof(Apex.Steering.Components.HumanoidSpeedComponent), typeof(Apex.Steering.Components.SteerForPathComponent));
        ((AIController)AddTo(prefab, typeof(AIController))).type = type;
        // Navigate goes on before the given scripts.
        foreach (var script in scripts.Prepend(typeof(Navigate))) AddTo(prefab, script);
        return prefab;
    }

    static Sprite[] JobIcons() => Enumerable.Range(0, 3).Select(i => Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero)).ToArray();

    /// <summary>
    /// A straight line, since the tangent 0.5 = 250 / 500. Ability 200 earns 150.
    /// </summary>
    static AnimationCurve WageCurve() => new AnimationCurve(new Keyframe(0f, 50f, 0.5f, 0.5f), new Keyframe(500f, 300f, 0.5f, 0.5f));

    /// <summary>
    /// Transparent, not interactable and not blocking raycasts.
    /// </summary>
    static CanvasGroup Hidden(CanvasGroup cg)
    {
        cg.alpha = 0f;
        cg.interactable = cg.blocksRaycasts = false;
        return cg;
    }

    // The stage opens: the instruction window drops, the player continues, and the game starts.
    public void Start()
    {
        Wake();
        // The instruction window becomes interactable once it has dropped in.
        Assert.True(Host.RunUntil(() => loader.instructionCG.interactable, 30f));
        Click(closeInstructions);
        Assert.True(Host.RunUntil(() => Global.tavern.gameStarted, 30f));
    }

    // A save bar as its prefab holds it: its slot number, and its texts for a slot in use and for an empty one.
    public static SaveGameBar SaveBarParts(SaveGameBar bar, int barRef)
    {
        bar._barRef = barRef;
        bar.textObj = new[] { "Saved", "Empty" }.Select(n => new GameObject(n)).ToArray();
        foreach (var t in bar.textObj) t.transform.SetParent(bar.transform, false);
        return bar;
    }

    // The eight save slots of a prompt's inspector array, each an empty save as Unity deserialises it.
    public static SaveData[] EmptySlots() => Enumerable.Range(0, 8).Select(_ => new SaveData()).ToArray();

    // The mouse over a point of the world, as the main camera shows it.
    public static void Point(Vector3 world)
    {
        // Camera.main is the enabled camera tagged MainCamera, the one built in the constructor.
        // Two frames let the hover register.
        Input.mousePosition = Camera.main.WorldToScreenPoint(world);
        GameScene.Frames(2);
    }

    public static void ClickMouse(int button)
    {
        // The button is down for one frame and up the next, so the game sees both the press and
        // the release.
        Input.SetMouseButton(button, true);
        GameScene.Frames(1);
        Input.SetMouseButton(button, false);
        GameScene.Frames(1);
    }

    /// <summary>
    /// The true includes inactive objects; First throws when no root holds a T.
    /// </summary>
    public T FindIn<T>() where T : Component => roots.Select(r => r.GetComponentInChildren<T>(true)).First(c => c != null);

    // Every manager the game registers in Global.
    static Type[] Managers() => typeof(Global).GetFields().Select(f => f.FieldType)
        .Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && t.Assembly == typeof(Global).Assembly).Distinct().ToArray();
}
