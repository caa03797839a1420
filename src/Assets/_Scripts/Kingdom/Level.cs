/*
 * Holds one scene's level configuration, from spawn points and staff odds to weather, emergencies
 * and win thresholds, and registers itself as Global.currentLevel in Awake so other scripts read
 * settings from it. The Detect methods run from inspector context menus and rebuild the point,
 * gate and property lists from the scene hierarchy, tags and names. At runtime
 * CheckQuakeTriggerByValue starts quakes once a value reaches their threshold. CheckWinCondition
 * tests the enabled win thresholds against global tavern and money state.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Level : MonoBehaviour
{
	public enum EmergencyType
	{
		Once,
		Repeat,
	}

	[Header("Primary Settings")]
	public string levelObjectiveMessage = "";
	public int inspector;
	public bool isEndlessMode;
	public bool isRain;

	/// <summary>
	/// Each of the four lists marked this way offers Detect Points in its inspector context menu,
	/// and every one of them calls DetectPoints, which rebuilds all four together with ratPoints,
	/// longBoards and gridCount.
	/// </summary>
	[ContextMenuItem("Detect Points", "DetectPoints")]
	public List<Transform> spawnPoints = new List<Transform>();
	[ContextMenuItem("Detect Points", "DetectPoints")]
	public List<Transform> gatePoints = new List<Transform>();
	[ContextMenuItem("Detect Points", "DetectPoints")]
	public List<Transform> exitPoints = new List<Transform>();
	[ContextMenuItem("Detect Points", "DetectPoints")]
	public List<GameObject> signBoards = new List<GameObject>();
	public List<Transform> ratPoints = new List<Transform>();
	public List<Longboard> longBoards = new List<Longboard>();
	public int gridCount;
	public int tutorial;

	[Header("Guest Spawning Range")]
	public float minSpawn = 10f;
	public float maxSpawn = 50f;

	[Header("Storage Config")]
	public List<LevelPerks> availablePerks = new List<LevelPerks>();
	[HideInInspector]
	public bool[] trainablePerks = new bool[32]; //Equals PerkEnumLength

	[Header("Award Requirement")]
	public int plantAwardRequirement;
	public int staffAwardRequirement;
	public int levelInt;

	[Header("Strings")]
	public string levelTitle;
	public string levelIntroMessage;
	public string levelIntroTitleMessage;
	public int levelStartingGold;
	public int levelStartingReputation;

	[Header("Incoming Money Prediction")]
	public int areaWealth;

	[Header("Staff Talent")]
	public float[] maidenPotentialProb = new float[8];
	public int maidenRarityMin;
	public int maidenRarityMax;

	public float[] bartenderPotentialProb = new float[8];
	public int bartenderRarityMin;
	public int bartenderRarityMax;

	public float[] handymanPotentialProb = new float[8];
	public int handymanRarityMin;
	public int handymanRarityMax;

	public float[] clerkPotentialProb = new float[8];
	public int clerkRarityMin;
	public int clerkRarityMax;

	[Header("Story Letters")]
	public string letterFromLordTitle;
	public string letterFromLord;
	public string levelClearLetter;

	public string lastNavMeshBake;

	[Header("Light")]
	public float drySpeed;
	public float lightIntensity;
	public float giLightIntensity;
	public Color sunColor;

	[Header("Mist Processing")]
	public bool haveSun = true;
	public bool hasNoOuterWall; //If true, cam control will be restricted around 44 ~ 60
	public bool allowFirstSixMonthBuff;
	public float rainProbability;
	public float rainDuration;
	public float rainVariation;
	public int sunToRainProportion;
	public int barFight;
	public int guestCritical;

	/// <summary>
	/// The context menu entry calls DetectMainGates, which replaces this list with every active
	/// object tagged MainGate.
	/// </summary>
	[ContextMenuItem("Detect Mainloaz", "DetectMainGates")]
	public List<GameObject> mainGates = new List<GameObject>();

	public bool quakeDirty;
	/// <summary>
	/// Filled by DetectProperties with the Property component of each active object tagged
	/// Property.
	/// </summary>
	[ContextMenuItem("Detect Properties", "DetectProperties")]
	public List<Property> properties = new List<Property>();
	/// <summary>
	/// Only entries of type OnceByValue are checked by CheckQuakeTriggerByValue.
	/// </summary>
	public List<Quake> quakes = new List<Quake>();

	public float camZmin;
	public float camZmax;
	public float camXmin;
	public float camXmax;

	public float minPortalArrival;
	public float maxPortalArrival;

	[Header("Others")]
	public float startingMeadLevel;
	public int bluePotionStart;
	public int redPotionStart;
	public bool inspectorAwardsBluePotion;
	public bool inspectorAwardsRedPotion;
	public bool oneTimeFinancialBailOut;
	public int financialBailOutAmount;

	[Header("Misson 3")]
	public bool[] availableZones = new bool[12]; //Equal zone count

	[Header("Mission 4")]
	public StaffPerkData pData;

	[Header("Mission 8")]
	public bool spawnLocalGuest;
	public bool spawnWizard;
	public bool spawnMage;
	public bool spawnKnight;
	public bool spawnBarbarian;
	public bool spawnBard;
	public bool spawnRogue;
	public bool spawnJester;

	public int probLocalGuest;
	public int probWizard;
	public int probMage;
	public int probKnight;
	public int probBarbarian;
	public int probBard;
	public int probRogue;
	public int probJester;

	public int bardContractMonthMin = 1;
	public int bardPriceMin = 1;
	public int bardContractMonthMax = 1;
	public int bardPriceMax = 10;

	[Header("Mission 9")]
	public bool[] availableItems = new bool[15];

	[Header("Spinning Wheel Probability")]
	public float spaProbability = 100f;
	public float studyProbability = 100f;
	public float gymProbability = 100f;
	public float rangeProbability = 100f;
	public float shopProbability = 100f;
	public float gambleProbability = 100f;

	public float bardMaestroProbability = 20f;
	public int bardMaestroMax = 7;

	public int startingLoan;
	public string lordName;
	public string bailOutLetterFromLord = "";
	public List<GameObject> treeObj = new List<GameObject>();
	public List<GameObject> rockObj = new List<GameObject>();

	[Header("Recipes")]
	public int[] recipes = new int[8];
	public int[] recipeProb = new int[8];

	[Header("Coming Attractions")]
	public bool[] attLocalGuests = new bool[10];
	public bool[] attWizards = new bool[10];
	public bool[] attKnights = new bool[10];
	public bool[] attBarbarians = new bool[10];
	public bool[] attBards = new bool[10];
	public bool[] attMages = new bool[10];
	public bool[] attRogues = new bool[10];
	public bool[] attJester = new bool[10];
	public Baggage bagLocalGuest = new Baggage();
	public Baggage bagWizard = new Baggage();
	public Baggage bagMage = new Baggage();
	public Baggage bagKnight = new Baggage();
	public Baggage bagBarbarian = new Baggage();
	public Baggage bagBard = new Baggage();
	public Baggage bagRogue = new Baggage();
	public Baggage bagJester = new Baggage();

	[Header("Kid Spawn")]
	public bool kidAppear;
	public int kidFirstAppear;
	public int kidAppearInterval;

	[Header("Guard Spawn")]
	public bool guardAppear;
	public int guardFirstAppear;
	public int guardAppearInterval;

	public bool emergencyDirty;

	[Header("Emergency")]
	public bool rodentWarning;
	public int rodentWarningTime;

	public bool kidWarning;
	public int kidWarningTime;

	public bool researchWarning;
	public int researchWarningTime;

	public List<Emergency> emergencies = new List<Emergency>();

	[Header("Emergency Penalty")]
	//When setting it to 0, partially emergency will be 0 as well.
	public float roomPenalty = 1f;
	public float drinkPenalty = 7f;
	public float foodPenalty = 5f;
	public float studyPenalty = 3f;
	public float spaPenalty = 3f;
	public float workoutPenalty = 3f;

	[Header("Win Condition")]
	public bool gameOverNoMoney = true;
	public bool gameOverNoReputation = true;

	//Max Loan allowed
	public int maxLoan = 10000;

	public bool isWinReputation = true;
	public int winReputation = 500;

	public bool isWinMoney = true;
	public int winMoney = 1000;

	public bool isWinValue = true;
	public int winValue = 30000;

	public bool isWinDrink = true;
	public int winDrink = 300;

	public bool isWinFood = true;
	public int winFood = 200;

	[HideInInspector]
	public string tavernFullName = System.String.Empty;

	[HideInInspector]
	public string tavernShowName = System.String.Empty;

	/// <summary>
	/// Running in Awake makes Global.currentLevel available before any Start method reads it.
	/// </summary>
	void Awake()
	{
		Global.currentLevel = this;
		// Caps the frame rate at 60 only when running inside the Unity editor; builds are left
		// unchanged here.
		if (Application.isEditor)
		{
			Application.targetFrameRate = 60;
		}
	}

	/// <summary>
	/// Starts every OnceByValue quake not yet marked done whose time threshold is at or below
	/// _amount. For example, with _amount 500 a quake with time 400 starts and one with time 600
	/// waits. Nothing in this method sets done, so whether repeat calls start the same quake again
	/// depends on StartEarthQuake.
	/// </summary>
	public void CheckQuakeTriggerByValue(int _amount)
	{
		// Skips all checks while the earthquake controller is missing or still loading, so calls
		// made in that window start nothing.
		if (Global.earthQuake != null && Global.earthQuake.doneLoading)
		{
			foreach (Quake q in quakes)
			{
				if (q.type == Quake.Type.OnceByValue && !q.done)
				{
					if (_amount >= q.time)
					{
						Global.earthQuake.StartEarthQuake(q);
					}
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the scene point lists from scratch; each list is cleared first so repeated runs do
	/// not duplicate entries. Spawn, gate and exit points come from direct children of a first
	/// child named points, matched by exact name, and a transform matching none is ignored. Sign
	/// boards, rat points and long boards come from tag searches, which return only active objects.
	/// </summary>
	public void DetectPoints()
	{
		Debug.Log("DetectingPoints");
		spawnPoints.Clear();
		gatePoints.Clear();
		exitPoints.Clear();
		signBoards.Clear();
		ratPoints.Clear();
		longBoards.Clear();

		// The level object needs at least one child, since the first child is read with no check;
		// if that child is not named points, the three point lists stay empty.
		Transform environment = transform.GetChild(0);
		if (environment.name.Equals("points"))
		{
			// Only direct children are visited, so points nested deeper are not found.
			foreach (Transform t in environment)
			{
				if (t.name.Equals("GatePoint"))
				{
					gatePoints.Add(t);
				}
				if (t.name.Equals("SpawnPoint"))
				{
					spawnPoints.Add(t);
				}
				if (t.name.Equals("ExitPoint"))
				{
					exitPoints.Add(t);
				}
			}
		}

		GameObject[] objs = GameObject.FindGameObjectsWithTag("Signboards");
		foreach (GameObject obj in objs)
		{
			signBoards.Add(obj);
		}

		GameObject[] objs2 = GameObject.FindGameObjectsWithTag("RatPoints");
		foreach (GameObject obj in objs2)
		{
			ratPoints.Add(obj.transform);
		}
		GameObject[] objs3 = GameObject.FindGameObjectsWithTag("LongSignboard");
		foreach (GameObject obj in objs3)
		{
			// Adds the Longboard component of each tagged object; an object lacking it adds a null
			// entry.
			longBoards.Add(obj.GetComponent<Longboard>());
		}
		// gridCount counts only the direct children of gridRoot; if no such object is found, the
		// previous value is kept.
		GameObject gr = GameObject.Find("gridRoot");
		if (gr != null)
		{
			gridCount = gr.transform.childCount;
		}
		Debug.Log("End of point detection");
	}

	/// <summary>
	/// Replaces mainGates with every active MainGate-tagged object, logging each name.
	/// </summary>
	public void DetectMainGates()
	{
		mainGates.Clear();
		GameObject[] objs = GameObject.FindGameObjectsWithTag("MainGate");
		for (int i = 0; i < objs.Length; i++)
		{
			mainGates.Add(objs[i]);
			Debug.Log(objs[i].name);
		}
	}

	public void DetectProperties()
	{
		properties.Clear();
		GameObject[] objs = GameObject.FindGameObjectsWithTag("Property");
		for (int i = 0; i < objs.Length; i++)
		{
			properties.Add(objs[i].GetComponent<Property>());
		}
	}

	/// <summary>
	/// Passes only when every enabled condition meets its threshold; a disabled one is skipped, so
	/// with all five disabled the level counts as won. Each check is an at-least test, so gold 1000
	/// against a winMoney of 1000 passes.
	/// </summary>
	public void CheckWinCondition()
	{
		bool winCon = true;

		//Reputation Win Condtion
		if (isWinReputation)
		{
			// Reputation is cast to int before comparing, so the fraction is dropped: 499.9
			// becomes 499 and fails a winReputation of 500.
			if ((int)Global.tavern.reputation < winReputation)
			{
				winCon = false;
			}
		}

		//Money Win Condtion
		if (isWinMoney)
		{
			if (Global.money.gold < winMoney)
			{
				winCon = false;
			}
		}

		//Value Win Condition
		if (isWinValue)
		{
			if (Global.tavern.value < winValue)
			{
				winCon = false;
			}
		}

		//Drink Win Condtion
		if (isWinDrink)
		{
			if (Global.tavern.drinkServed < winDrink)
			{
				winCon = false;
			}
		}

		//Food Win Condtion
		if (isWinFood)
		{
			if (Global.tavern.foodServed < winFood)
			{
				winCon = false;
			}
		}

		// A win is only logged here; no other state changes.
		if (winCon)
		{
			Debug.Log("Win");
		}
	}
}
