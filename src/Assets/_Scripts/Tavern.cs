/*
 * Runs one round of the tavern: it tracks reputation, tavern value and the tavern's names, counts
 * down to opening, opens the tavern, and ends the round with either a level clear or a game over.
 * GameStart or LoadGameStart starts the countdown, competition and reputation coroutines.
 * Reputation changes go through AddRep; both AddRep and CalculateTavernValue finish with
 * CheckLevelClear. Most other systems are reached through the static Global class, where Awake
 * also registers this instance. Naming is a separate flow: NamePrompt opens the prompt, the
 * input-field callbacks enable the confirm button, and CloseNamePrompt commits or reverts the
 * names.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DigitalRuby;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.UI;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System;

public class Tavern : MonoBehaviour
{
	public bool isOpen;
	public Signboard[] sb;

	/// <summary>
	/// While tavernName is empty, AddRep blocks gains. An empty name also triggers the naming
	/// reminder near the end of the countdown.
	/// </summary>
	public string tavernName="NoName";
	public string tavernShowName=string.Empty;

	public int tavernValue;

	public float reputation;
	public Image repBar;
	public CanvasGroup[] repArrow;
	public Vector3[] repAlpha;
	public Transform repTrans;
	public Tip repTip;

	public int value;
	public int drinkServed;
	public int foodServed;

	/// <summary>
	/// Holds up to 10 reputation samples; ReputationThread averages them to choose the trend
	/// arrow's direction.
	/// </summary>
	public List<float> recRep = new List<float>();

	/// <summary>
	/// Real time of the last reputation change; the arrows animate only within 5 seconds of it.
	/// </summary>
	float lastRepAdded;

	public AnimationCurve[] valCurve;
	public AnimationCurve[] repCurve;
	public AnimationCurve[] guestCurve;
	public AnimationCurve[] finCurve;
	public AnimationCurve[] salaryCurve;
	public Tip tavernValText;

	public float repSpeed;

	[HideInInspector]
	public bool gameStarted;

	public float startingTimerAmount=120f;
	[HideInInspector]
	public float remainingTimer;

	public bool haveNotifiedToChooseName;

	/// <summary>
	/// Kept so OpenTavern and TavernIsAlreadyOpen can stop the countdown.
	/// </summary>
	IEnumerator timerCo;

	/// <summary>
	/// Speeds up the countdown. At 30, a 120-second timer runs out in 4 seconds of scaled time.
	/// </summary>
	public float timerSpeedMultiplier=1f;

	public FireWorksManager fireworks;

	/// <summary>
	/// endCounter measures how long End is held. Once gameOvered is set, the failure paths do
	/// nothing.
	/// </summary>
	float endCounter=0f;
	bool gameOvered=false;

	public AudioMixer masterMixer;

	[HideInInspector]
	public bool haveClearedLevel=false;

	public CanvasGroup tnMask;
	public CanvasGroup boxCG;
	[HideInInspector]
	public bool nameSettingNow=false;
	/// <summary>
	/// Saved when the prompt opens and restored if it is cancelled.
	/// </summary>
	string oldTavernName;
	string oldTavernShowName="- - -";

	/// <summary>
	/// Snapshot of the field texts, which ClosePrompt compares against to detect changes.
	/// </summary>
	string nameAtPromptStart;
	string showNameAtPromptStart="- - -";

	bool checkTabCounter;

	public InputField tnIF;
	public InputField sbIF;
	public GameObject firstTick;
	public GameObject secondTick;
	public Button nameSetButton;

	void Awake()
	{
		Global.tavern=this;

		// Master volume starts at 0 dB, the level FadeMasterSound fades down from.
		masterMixer.SetFloat("MasterVol", 0f);

		firstTick.SetActive(false);
		secondTick.SetActive(false);

		// Both prompt canvases start hidden and ignore clicks until NamePrompt fades them in.
		boxCG.alpha=0f;
		boxCG.interactable=false;
		boxCG.blocksRaycasts=false;
		tnMask.alpha=0f;
		tnMask.interactable=false;
		tnMask.blocksRaycasts=false;

		// Signboard order is whatever FindGameObjectsWithTag returns. Each signboard index is
		// paired with the main gate at the same index, so mainGates needs at least as many entries
		// as sb.
		GameObject[] sbs = GameObject.FindGameObjectsWithTag("Signboards");

		sb = new Signboard[sbs.Length];
		for(int i=0; i<sbs.Length; i++)
		{
			sb[i]=sbs[i].GetComponent<Signboard>();
		}
	}

	public void CalculateTavernValue()
	{
		// The value starts at 12500, adds placed rooms, purchased properties, items and awards,
		// then subtracts the remaining loan. Example: a room worth 3000, an item worth 500 and a
		// loan of 2000 give 12500 + 3000 + 500 - 2000 = 14000.
		int v=12500;

		foreach(Transform room in Global.zone.roomRoot)
		{
			Room r = room.GetComponent<Room>();
			// Unplaced rooms do not count. A placed room with value 0 is logged as an error but
			// still added.
			if(r!=null && r.placed)
			{
				if(r.value == 0)
				{
					Debug.LogError("Room Value Error", r.gameObject);
				}
				v += r.value;
			}
		}

		for(int i=0; i<Global.currentLevel.properties.Count; i++)
		{
			if(Global.currentLevel.properties[i].purchased)
			{
				v += Global.currentLevel.properties[i].price;
			}
		}

		foreach(Transform item in Global.itemPlacer.itemRoot)
		{
			if(item!=null)
			{
				Item it= item.GetComponent<Item>();
				if(it!=null)
				{
					v += it.price;
				}
			}
		}

		for(int i=0; i<Global.thirdParty.awarded.Length; i++)
		{
			if(Global.thirdParty.awarded[i])
			{
				v += Global.thirdParty.awardValue[i];
			}
		}

		v-= Global.policy.remainingLoan;

		tavernValue = v;

		// The new value feeds both the quake trigger and the value win condition.
		Global.currentLevel.CheckQuakeTriggerByValue(tavernValue);
		CheckLevelClear();
	}

	[ContextMenu ("Test Add Rep")]
	public void AddTestRep()
	{
		AddRep(10);
	}

	/// <summary>
	/// Does the same update as AddRep, but returns the amount after the naming clamp and before the
	/// range clamp.
	/// </summary>
	public float AddRepAndReturn(float _amount)
	{
		float a=_amount;
		if(string.IsNullOrEmpty(tavernName))
		{
			// With no tavern name, gains become 0 and losses are capped at 12. For example, +8
			// becomes 0 and -30 becomes -12.
			a= Mathf.Clamp (a, -12, 0);
		}

		reputation += a;

		// Reputation is kept between 0 and winReputation. Reaching 0 calls FailRoundNoRep.
		reputation=Mathf.Clamp(reputation,0,Global.currentLevel.winReputation);

		repBar.fillAmount=reputation/Global.currentLevel.winReputation;

		repTip.tipText="Reputation: " + reputation.ToString("F0") +"/" + Global.currentLevel.winReputation.ToString("F0");

		if(reputation==0)
		{
			FailRoundNoRep();
		}

		lastRepAdded=Time.realtimeSinceStartup;

		CheckLevelClear();

		return a;
	}

	/// <summary>
	/// Applies a reputation change with the same clamps, bar and tooltip update, failure check and
	/// level-clear check as AddRepAndReturn.
	/// </summary>
	public void AddRep(float _amount)
	{
		float a=_amount;
		if(string.IsNullOrEmpty(tavernName))
		{
			a= Mathf.Clamp (a, -12, 0);
		}

		reputation += a;
		
		reputation=Mathf.Clamp(reputation,0,Global.currentLevel.winReputation);

		repBar.fillAmount=reputation/Global.currentLevel.winReputation;

		repTip.tipText="Reputation: " + reputation.ToString("F0") +"/" + Global.currentLevel.winReputation.ToString("F0");

		if(reputation==0)
		{
			FailRoundNoRep();
		}

		lastRepAdded=Time.realtimeSinceStartup;

		CheckLevelClear();
	}

	public IEnumerator ReputationThread()
	{
		yield return null;

		// The window is seeded with the starting reputation so the first comparison has a
		// baseline.
		float lastKnownRep = 1f * Global.currentLevel.levelStartingReputation;
		recRep.Add(lastKnownRep);

		while(true)
		{
			yield return null;

			// Once 10 samples are held, the oldest is dropped, so the average covers the last 10
			// cycles.
			if (recRep.Count >= 10)
			{
				recRep.RemoveAt(0);
			}
			recRep.Add(reputation);

			float avgRep = 0;
			foreach(float r in recRep)
			{
				avgRep += r;
			}

			avgRep /= recRep.Count;

			yield return null;
			// A rising average shows the arrow normally and a falling one mirrors it on x; an
			// unchanged average keeps the previous direction.
			if(avgRep > lastKnownRep)
			{
				repTrans.localScale = Vector3.one;
			}
			if(avgRep < lastKnownRep)
			{
				repTrans.localScale = new Vector3(-1,1,1);
			}
			yield return null;

			lastKnownRep = avgRep;

			yield return null;

			// Within 5 seconds of a change, the three arrows step through the six repAlpha entries
			// at 0.1 s each; otherwise the loop waits the same 0.6 s. Each cycle lasts about 1.1 s
			// of real time, independent of timeScale.
			if(Time.realtimeSinceStartup - lastRepAdded <= 5f)
			{
				for(int i=0; i<6; i++)
				{
					repArrow[0].alpha = repAlpha[i].x;
					repArrow[1].alpha = repAlpha[i].y;
					repArrow[2].alpha = repAlpha[i].z;

					yield return new WaitForSecondsRealtime(0.1f);
				}
			}
			else if(Time.realtimeSinceStartup - lastRepAdded > 5f)
			{
				yield return new WaitForSecondsRealtime(0.6f);
			}

			yield return new WaitForSecondsRealtime(0.5f);
		}
	}

	void GameStart()
	{
		gameStarted=true;
		// Sets timeScale to 1 so the round starts at normal speed.
		Time.timeScale = 1;

		reputation=Global.currentLevel.levelStartingReputation*1.0f;

		timerCo=timerThread(startingTimerAmount);
		StartCoroutine(timerCo);
		StartCoroutine("CompetitionThread");
		// Refreshes the bar and tooltip and runs the level-clear check. If the starting reputation
		// is 0, it also runs the no-reputation failure.
		AddRep(0);
		StartCoroutine("ReputationThread");

		CalculateTavernValue();
	}

	/// <summary>
	/// Restores a saved round. Reputation and remaining countdown come from the save data, so a
	/// saved timer of 0 or less opens the tavern immediately through TavernIsAlreadyOpen.
	/// </summary>
	void LoadGameStart()
	{
        Debug.Log("GameStarted");
		Global.controller.SetNormalSpeed();

		reputation = Global.currentSaveData.reputation;

		timerCo=timerThread(Global.currentSaveData.remainingTimer);
		StartCoroutine(timerCo);


		// Competitor state is loaded before CompetitionThread starts opening more competitors.
		Global.competition.ReadFromSaveData();


		StartCoroutine("CompetitionThread");

		AddRep(0);
		StartCoroutine(ReputationThread());

	}
	


	public IEnumerator timerThread(float _amount)
	{

		// Waits 2 s of scaled time, then waits until any running tutorial finishes.
		yield return new WaitForSeconds(2);

		if(Global.tutorialController.midTutorial)
		{
			while(Global.tutorialController.midTutorial)
			{
				yield return null;
			}
		}

		yield return null;
		if(_amount>0)
		{
			for(int i=0; i<sb.Length; i++)
			{
				// The signboards start from startingTimerAmount; the per-frame SetTimer calls then
				// show the actual remaining time t.
				sb[i].StartTimer(startingTimerAmount);
			}

			float t=_amount;

			while(t>0)
			{
				if(!haveNotifiedToChooseName)
				{
					// The naming reminder fires once, on the first frame with under 20 s left
					// while either name is empty.
					if(t<20)
					{
						if(string.IsNullOrEmpty(tavernName) || string.IsNullOrEmpty(tavernShowName))
						{
							haveNotifiedToChooseName = true;
							Global.messageCenter.AskToSetTavernName();
						}
					}
				}
				for(int i=0; i<sb.Length; i++)
				{
					sb[i].SetTimer(t);
				}
				remainingTimer=t;
				yield return null;
				// The decrement uses scaled frame time, so a timeScale of 0 pauses the countdown.
				t-= Time.deltaTime * timerSpeedMultiplier;
			}

			yield return null;

			// When the countdown ends, each signboard stops its timer and the main gate at the
			// same index opens.
			for(int i=0; i<sb.Length; i++)
			{
				sb[i].EndTimer();

				Global.currentLevel.mainGates[i].GetComponent<MainDoor>().OpenDoor();
			}
			remainingTimer=0;

			OpenTavern();
		}
		else if(_amount<=0)
		{
			// A zero or negative amount means the countdown already ran out in the saved game.
			TavernIsAlreadyOpen();
		}
	}

	void OpenTavern()
	{
		// Stops the countdown if it is still running, marks every signboard open, starts guest
		// arrivals, and shows the fireworks and the opening message.
		if(timerCo!=null)
		{
			StopCoroutine(timerCo);
		}

		isOpen=true;
		for(int i=0; i<sb.Length; i++)
		{	
			sb[i].ShowTavernStatus(isOpen);		
		}


		Global.guest.StartGuestThread();
		Global.messageCenter.TavernOpen();

		fireworks.PlayFireWork();

		QuickMsg m=new QuickMsg();
		m.colorRef = 4;
		m.textContent="Your Tavern is now open! Congratulations and good luck!";
		Global.quickMsgController.AddMsg(m);
	}

	/// <summary>
	/// Opening path for a resumed game: the same state changes as OpenTavern plus opening the
	/// gates, but with no fireworks or messages.
	/// </summary>
	void TavernIsAlreadyOpen()
	{
		if(timerCo!=null)
		{
			StopCoroutine(timerCo);
		}

		isOpen=true;
		for(int i=0; i<sb.Length; i++)
		{	
			sb[i].ShowTavernStatus(isOpen);
			sb[i].EndTimer();

			Global.currentLevel.mainGates[i].GetComponent<MainDoor>().OpenDoor();
		}


		Global.guest.StartGuestThread();
	}

	void Update()
	{
		// Holding PageDown and pressing PageUp adds 50000 gold. Holding End for more than 7
		// unscaled seconds clears the level; releasing End resets the count.
		if(Input.GetKeyDown(KeyCode.PageUp) && Input.GetKey(KeyCode.PageDown))
		{
			Global.money.AddGold(50000);
		}

		if(Input.GetKey(KeyCode.End))
		{
			endCounter += Time.unscaledDeltaTime;
			if(endCounter>7)
			{
				endCounter=0;
				LevelClear();
			}
		}
		if(Input.GetKeyUp(KeyCode.End))
		{
			endCounter=0;
		}

	}

	public void SpeedUp()
	{
		// The countdown runs 30 times faster; NormalSpeed restores it to 1.
		timerSpeedMultiplier=30f;
	}

	public void NormalSpeed()
	{
		timerSpeedMultiplier=1f;
	}

	public IEnumerator CompetitionThread()
	{
        yield return new WaitForSeconds(2);

		if (Global.tutorialController.midTutorial)
        {
            while (Global.tutorialController.midTutorial)
            {
                yield return null;
            }
        }

        yield return new WaitForSeconds(10);

        // Opens eight competitors in total: the first about 12 s after the tutorial ends, the rest
        // 30 to 80 s apart. The coroutine ends after the eighth wait.
        for (int i = 0; i < 8; i++)
        {
            Global.competition.OpenRandomCompetitor();
            float rand = UnityEngine.Random.Range(30f, 80f);
            yield return new WaitForSeconds(rand);
            yield return null;
            
        }
	}

	public void FailRoundNoRep()
	{
		if(!gameOvered)
		{
			Debug.Log("Game Over: No Reputation Left");
			// Zero reputation ends the game only on levels that enable gameOverNoReputation;
			// otherwise the event is only logged.
			if(Global.currentLevel.gameOverNoReputation)
			{
				StartCoroutine("GameOver");
			}
		}
	}

	public void FailRoundNoMoney()
	{
		if(!gameOvered)
		{
			Debug.Log("Game Over: No Money");
			if(Global.currentLevel.gameOverNoMoney)
			{
				StartCoroutine("GameOver");
			}
		}
	}

	public IEnumerator GameOver()
	{
		// Setting gameOvered first makes later failure calls do nothing. Save data is cleared
		// before the curtain and the scene load.
		gameOvered=true;

        Global.currentSaveData = null;

		StartCoroutine("FadeMasterSound");

		// Waits for the curtain coroutine on LoadAnimator before loading the next scene
		// asynchronously.
		yield return GetComponent<LoadAnimator>().StartCoroutine("ShowCurtainOnly");

		AsyncOperation ao = SceneManager.LoadSceneAsync("GameOver");

		while(!ao.isDone)
		{
			yield return null;
		}
	}

	public IEnumerator FadeMasterSound()
	{
		yield return null;
		// Fades from 0 to -80 dB at 50 dB per second of scaled time, which takes about 1.6 s. The
		// final SetFloat makes any overshoot irrelevant.
		for(float i=0; i>-80;)
		{
			masterMixer.SetFloat("MasterVol", i);
			yield return null;
			i-= Time.deltaTime * 50;
		}
		masterMixer.SetFloat("MasterVol", -80);
	}

	public void CheckLevelClear()
	{
		// Endless levels never clear. Otherwise every enabled condition must hold; with no
		// condition enabled, the level clears on the first check.
		if(!Global.currentLevel.isEndlessMode)
		{
			bool allClear=true;

			// For example, with winMoney 10000 and 9000 gold, the level does not clear whatever
			// the reputation.
			if(Global.currentLevel.isWinMoney)
			{
				if(Global.money.gold < Global.currentLevel.winMoney)
				{
					allClear=false;
				}
			}
			if(Global.currentLevel.isWinReputation)
			{
				if(reputation < Global.currentLevel.winReputation)
				{
					allClear=false;
				}
			}
			if(Global.currentLevel.isWinValue)
			{
				if(tavernValue < Global.currentLevel.winValue)
				{
					allClear=false;
				}
			}

			if(allClear)
			{
				LevelClear();
			}
		}
	}

	public void LevelClear()
	{
		// haveClearedLevel ensures this runs once per round, whether reached through the win check
		// or the End key.
		if(!haveClearedLevel)
		{
			Debug.Log("Cleared Level");
			haveClearedLevel=true;

			Global.mileStone.ClearLevel();

			GetComponent<EndLevel>().ShowEndScroll();

			// Without user data, a placeholder profile is created so the save below has something
			// to write. It uses the Steam player name when one is available.
			if(Global.userData == null)
			{
				Debug.Log("User Data Not Found, Replacing with name: Unknown Player");
				Global.userData = new Lobby.UserData();
				Global.userData.nickName = "Unknown Player";
				Global.userData.lastLevelUnlocked = Global.currentLevel.levelInt;

				if(Global.steamController != null && !string.IsNullOrEmpty(Global.steamController.playerName))
				{
					Global.userData.nickName = Global.steamController.playerName;
					Debug.Log("name replaced with steam playerName");
				}
			}

			// Unlocks the next level only if its index is below 10 and above the current unlock.
			// Clearing level 3 sets lastLevelUnlocked to 4 unless it is already 4 or higher.
			if (Global.userData != null && Global.userData.lastLevelUnlocked < Global.currentLevel.levelInt + 1)
			{
				if (Global.currentLevel.levelInt + 1 < 10)
				{
					Global.userData.lastLevelUnlocked = Global.currentLevel.levelInt + 1;
					Debug.Log("Unlocked level " + (Global.userData.lastLevelUnlocked + 1).ToString());
				}
				else if (Global.currentLevel.levelInt + 1 >= 10)
				{
					Debug.Log("No more levels to unlock");
				}
			}

			BinaryFormatter bf = new BinaryFormatter();

			// Overwrites User.dat in the folder above Application.dataPath with the profile.
			string path=Application.dataPath + "/../User.dat";
			FileStream file = File.Create(path);
			bf.Serialize(file, Global.userData);
			file.Close();


			// Queues an end-of-round mail from the level's lord, dated with the in-game date.
			Mail m = new Mail();
			m.type = Mail.Type.EndOfRound;
			m.fromString= Global.currentLevel.lordName;
			m.titleString = "New Job Offer";
			m.dateString=Global.date._exactDate.tipText;
			m.mainString=Global.currentLevel.levelClearLetter;
			
			Global.mailController.AddMail(m);
		}
	}

	/// <summary>
	/// Works like GameOver, but restores normal speed, sets the next level index and loads the
	/// Transition scene.
	/// </summary>
	public IEnumerator ToNextLevel()
	{
		gameOvered = true;

        Global.currentSaveData = null;

		StartCoroutine("FadeMasterSound");


		Global.controller.SetNormalSpeed();

		yield return GetComponent<LoadAnimator>().StartCoroutine("ShowCurtainOnly");

		Global.levelToLoad = Global.currentLevel.levelInt + 1;

		AsyncOperation ao = SceneManager.LoadSceneAsync("Transition");

		while (!ao.isDone)
		{
			yield return null;
		}
	}

	public void SetTavernName(string _name)
	{
		tavernName=_name;
	}

	public void ShowTavernNameSetPrompt(Transform _transform)
	{
		// Ignored while a prompt is open, so repeated clicks do not start a second NamePrompt.
		if(!nameSettingNow)
		{
			StartCoroutine("NamePrompt", _transform);
		}
	}

	public IEnumerator NamePrompt(Transform _transform)
	{
		// The fields start with the current names, which are also saved for a cancel.
		tnIF.text=tavernName;
		sbIF.text=tavernShowName;
		oldTavernName = tavernName;
		oldTavernShowName= tavernShowName;

		// Mouse.canMove is cleared and the mask blocks clicks while the prompt is shown.
		Mouse.canMove=false;
		nameSettingNow=true;

		tnMask.blocksRaycasts=true;

		Global.controller.StartCoroutine("MoveCameraToTransform",_transform);

		// The mask fades in over about 0.7 s and the box over about 0.55 s of unscaled time, so
		// both fades work while the game is paused.
		for(float i=0; i<1;)
		{
			tnMask.alpha=i;
			yield return null;
			i+= Time.unscaledDeltaTime * 1.4f;
		}
		tnMask.alpha=1f;

		CheckIfNameButtonEnable();

		// Recorded after the mask fade; ClosePrompt compares these to decide whether to show the
		// NiceName message.
		nameAtPromptStart= tnIF.text;
		showNameAtPromptStart=sbIF.text;

		yield return new WaitForSecondsRealtime(0.2f);

		for(float i=0; i<1; )
		{
			boxCG.alpha=i;
			yield return null;
			i+= Time.unscaledDeltaTime * 1.8f;
		}
		boxCG.alpha=1f;

		tnMask.interactable=true;
		boxCG.interactable=true;
		boxCG.blocksRaycasts=true;

		tnIF.Select();

		// CheckTab loops until CloseNamePrompt clears checkTabCounter.
		StartCoroutine(CheckTab());

		Global.uiAnimation.ReflectTavernName();
	}

	public IEnumerator CheckTab()
	{
		checkTabCounter=true;
		while(checkTabCounter)
		{
			// Tab moves focus between the two fields.
			if(Input.GetKeyDown(KeyCode.Tab))
			{
				if(tnIF.isFocused)
				{
					sbIF.Select();
				}
				else if (sbIF.isFocused)
				{
					tnIF.Select();
				}
			}
			yield return null;
		}
	}

	public void CloseNamePrompt(bool _new)
	{
		checkTabCounter=false;
		StartCoroutine("ClosePrompt", _new);
	}

	public IEnumerator ClosePrompt(bool _new)
	{
		// true commits the field texts; false restores the names saved when the prompt opened.
		if(_new)
		{
			tavernName=tnIF.text;
			tavernShowName=sbIF.text;
		}
		else if(!_new)
		{
			tavernName=oldTavernName;
			tavernShowName = oldTavernShowName;
		}

		foreach(Longboard l in Global.currentLevel.longBoards)
		{
			// Longboards show "- - -" when there is no display name.
			if(!string.IsNullOrEmpty(tavernShowName))
			{
				l.t.text=tavernShowName;
			}
			else if(string.IsNullOrEmpty(tavernShowName))
			{
				l.t.text="- - -";
			}	
		}

		boxCG.interactable=false;
		for(float i=1; i>0; )
		{
			boxCG.alpha=i;
			yield return null;
			i-= Time.unscaledDeltaTime * 2.2f;
		}
		boxCG.alpha=0f;

		yield return new WaitForSecondsRealtime(0.2f);

		for(float i=1; i>0;)
		{
			tnMask.alpha=i;
			yield return null;
			i-= Time.unscaledDeltaTime * 2.5f;
		}

		// The NiceName message needs both names longer than 3 characters and at least one field
		// changed since the prompt opened.
		if(tavernName.Length>3 && tavernShowName.Length > 3)
		{
			bool change = false;

			if(!string.Equals(tnIF.text, nameAtPromptStart))
			{
				change=true;
			}

			if(!string.Equals(sbIF.text, showNameAtPromptStart))
			{
				change = true;
			}

			if(change)
			{
				Global.messageCenter.NiceName();
			}
		}

		tnMask.alpha=0f;
		Mouse.canMove=true;
		nameSettingNow=false;

		tnMask.interactable=false;
		tnMask.blocksRaycasts=false;

		boxCG.blocksRaycasts=false;

		// The fields are cleared only after the comparison above has read them.
		tnIF.text=string.Empty;
		sbIF.text=string.Empty;

		nameSettingNow=false;
	}

	public void CheckFirstIF()
	{
		// A field counts as filled at 3 or more characters; the confirm button needs both ticks.
		if(tnIF.text.Length>2)
		{
			firstTick.SetActive(true);
		}
		else if(tnIF.text.Length<=2)
		{
			firstTick.SetActive(false);
		}

		CheckIfNameButtonEnable();
	}

	public void CheckSecondIF()
	{
		if(sbIF.text.Length>2)
		{
			secondTick.SetActive(true);
		}
		else if(sbIF.text.Length<=2)
		{
			secondTick.SetActive(false);
		}

		// While the prompt is open, the longboards preview the display name as it is typed.
		foreach(Longboard l in Global.currentLevel.longBoards)
		{
			if(nameSettingNow)
			{
				l.t.text=sbIF.text;
			}
		}

		CheckIfNameButtonEnable();
	}

	public void CheckIfNameButtonEnable()
	{
		if(firstTick.activeSelf && secondTick.activeSelf)
		{
			nameSetButton.interactable=true;
		}
		else
		{
			nameSetButton.interactable=false;
		}
	}
}
