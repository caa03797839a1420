/*
 * Holds static references through which scene components reach each other without searching for
 * them. Components fill them in themselves: GamblingController assigns gamblingController in
 * Awake, while Goldbar reads controller and money at runtime. Each field stays null until its
 * owner has assigned it, so readers depend on that order. Static fields keep their value across
 * scene loads, so an old reference stays until a new component overwrites it. The class also holds
 * a few tuning values and helpers that show or hide canvas groups and restore normal game speed.
 */
using UnityEngine;
using CnControls;

public static class Global{

	public static GameObject fluidObj;

	public static SaveLoadManager saveLoadManager;
	public static LoadAnimator loadAnimator;
	public static Controller controller;
	public static InGameMenu inGameMenu;
	public static Zone zone;
	public static Panel panel;
	public static GridController grid;
	public static CursorAnimator cursorAnimator;
	public static Relocate relocate;
	public static Tooltip tooltip;
	public static Staff staff;
	public static StaffPanel staffPanel;
	public static ObjectNavigation objectNavigation;
	public static Guest guest;
	public static ProspectiveStaff prospectiveStaff;
	public static Blueprint blueprint;
	public static ItemPlacer itemPlacer;
	public static Money money;
	public static Date date;
	public static Dirt dirt;
	public static Tavern tavern;
	public static Helper helper;
	public static UISound uiSound;
	public static StaffManager staffManager;
	public static Policy policy;
	public static SteamController steamController;
	public static ThirdParty thirdParty;
	public static MessageCenter messageCenter;
	public static OptionData options;
	public static ParticleFX pFX;
	public static bool optionFed;
	public static MailController mailController;
	public static SpotCamController spotCamController;
	public static Level currentLevel;
	public static Track track;
	public static Statistics statistics;
	public static Guilds guilds;
	public static Research research;
	public static int loadAnimRef;

	public static Bubble bubble;
	public static int levelToLoad;

	public static PropertyController propertyController;

	public static bool playTutorial = false;

	public static Lobby.UserData userData;
	public static int currentDifficulty;

	public static Feedback feedback;
	public static SaveData currentSaveData;

	public static Difficulty difficulty;
	public static Wasabi wasabi;

	public static TutorialController tutorialController;

	public static Competition competition;
	public static LevelTracks levelTracks;

	public static AutoSaveController autoSaveController;

	public static DynamicProps dynamicProps;
	public static AIQueue aiQueue;

	public static MagazineController magazineController;

	public static ScamController scamController;
	public static AI ai;
	public static AIReset aiReset;

	public static DeskDirector deskDirector;

	/// <summary>
	/// Refund rates as named: the wall rate (0.6) is lower than the two furniture rates (0.7).
	/// </summary>
	public static float itemRefundAmount = 0.7f;
	public static float roomFurnitureRefundAmount = 0.7f;
	public static float roomWallRefundAmount = 0.6f;

	public static float camMoveSpeed = 25f;

	public static FoodOrderQueue foodOrderQueue;

	//Versions

	public static string buildVersion = "Tavern Tycoon Version 1.0";
	public static string compVersion = "1.0";
	public static string configVersion = "1.0";

	public static Lobby lobby;

	public static AvatarBox avatarBox;

	public static OfficeController officeController;

	public static MidGameReport midGameReport;

	public static WorldDetail worldDetail;

	public static Repair repair;

	public static FXPivotController fxPivotController;

	public static EarthQuake earthQuake;

	public static MaestroList maestroList;

	public static WaitLeave waitLeave;

	public static PricingChart pricingChart;

	public static SEGI segi;

	public static Milestone mileStone;

	public static PortalController portalController;

	public static BaggageController baggageController;

	public static ChampionController championController;

	public static ChampionManager championManager;

	public static QuickMsgController quickMsgController;

	public static EnemyController enemyController;

	public static EnemyManager enemyManager;

	public static UnityEngine.Grid gridComponent;

	public static InvasionUIManager invasionUI;

	public static Humour humour;

	public static CurveBank curve;

	public static int cLanguage;

    public static ThirdPartyDetails thirdPartyDetails;

	public static UIAnimation uiAnimation;

	public static QuickPanelController quickPanelController;

	public static Vector3 defaultVector = new Vector3(0,100, 0);
	/// <summary>
	/// Negative screen coordinates (-500,-500) place a UI element outside the visible screen area,
	/// because screen space starts at 0.
	/// </summary>
	public static Vector3 offScreenPos = new Vector3(-500,-500, 0);

	public static System.DateTime timeOfRelease = new System.DateTime(2019, 3, 11, 10, 30, 0);

	public static System.DateTime timeOfNextRelease = new System.DateTime(2019, 3, 16, 15, 30, 0);

	public static AIQuickPanel aiQuickPanel;
	public static BuffController buffController;

	public static LevelHappiness levelHappiness;
	public static AudioSource horseGallop;

	/// <summary>
	/// Setting alpha to 0 only makes the group invisible. Clearing blocksRaycasts and interactable
	/// as well stops a hidden panel from catching clicks or input meant for what lies behind it.
	/// ShowCG restores all three together.
	/// </summary>
	public static void HideCG(CanvasGroup _cg){
		_cg.alpha = 0;
		_cg.blocksRaycasts = false;
		_cg.interactable = false;
	}

	public static void ShowCG(CanvasGroup _cg){
		_cg.alpha = 1;
		_cg.blocksRaycasts = true;
		_cg.interactable = true;
	}

	public static float brokenSoundChecker;

	/// <summary>
	/// Sets timeScale and the fixed physics step together, because fixedDeltaTime is not derived
	/// from timeScale. A step of 0.02 s gives 50 physics updates per second at speed 1.
	/// </summary>
	public static void SetNormalSpeed(){
		Time.timeScale = 1f;
		Time.fixedDeltaTime = 0.02f;
	}

	public static GamblingController gamblingController;

	public static LevelMagazine levelMagazine;

	public static LevelPrebuiltController levelPrebuilt;

	public static LoadZone lz;
	public static LoadItemPlacer lip;

	public static PathChecker pathChecker;

	public static EndlessModeClass elmc;
}
