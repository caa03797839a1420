/*
 * Drives level startup and the in-level exit paths. Awake finds the Level-tagged object for
 * Global.currentLevel and picks one of four start coroutines, by endless mode and by whether
 * Global.currentSaveData exists. New-game paths show the intro window and wait until
 * CloseInitialInstructions sets closeInstruction. Load paths restore save data, then owned
 * properties, rooms through LoadZone, items through LoadItemPlacer and guests, in that order,
 * before lifting the curtain. Loading progress goes through la.SetLoadFill in rising ranges.
 * Restart, exit and return to lobby each raise the curtain, reset the time scale and leave the
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using System.Collections;
using TMPro;

public class Loader : MonoBehaviour {

	public CanvasGroup instructionCG;
	public SpriteAnimator bannerAnimator;
	public TMP_Text instructionText;
	public TMP_Text instructionTitleText;
	public Text levelTitle;
	public RectTransform instructionWindow;
	public Material blurMat;
	public ICManager icManager;
	/// <summary>
	/// Off-screen anchored position computed in Awake; MoveWindow slides the instruction window
	/// between this point and zero.
	/// </summary>
	Vector2 hidePos;
	public SaveLoadManager slm;
	public AudioMixer master;
	/// <summary>
	/// Set only by CloseInitialInstructions; the start coroutines poll it every frame before going
	/// past the intro window.
	/// </summary>
	bool closeInstruction;
	public LoadAnimator la;
	public Text menuObjectiveText;
	public AnimationCurve instructionDropCurve;
	public AnimationCurve instructionLiftCurve;
	public bool levelLoadingStarted;
	public bool isNewGame = true;


	void Awake () {
		// Half the screen height plus half the window height plus a 20 margin; a 1080-high screen
		// and a 400-high window give 540 + 200 + 20 = 760.
		float _hideY = Screen.height / 2f + instructionWindow.sizeDelta.y / 2f + 20f;
		hidePos = new Vector2 (0f, _hideY);
		instructionWindow.anchoredPosition = hidePos;

		// Needs a GameObject tagged Level in the scene; without one, _levelObj is null and
		// GetComponent throws.
		GameObject _levelObj = GameObject.FindGameObjectWithTag ("Level");
		Global.currentLevel = _levelObj.GetComponent<Level> ();
		System.GC.Collect ();

		// Non-null save data means a saved game is being resumed, which selects a load coroutine
		// below.
		if (Global.currentSaveData != null) {
			isNewGame = false;
		}

		// Mouse movement stays locked until CloseInitialInstructions turns it back on.
		Mouse.canMove = false;
		if (!Global.currentLevel.isEndlessMode) {
			if (isNewGame) {
				StartCoroutine ("NewGameThread");
			} else {
				StartCoroutine ("LoadGameThread");
			}
		} else {
			if (isNewGame) {
				StartCoroutine ("NewGameThreadEndless");
			} else {
				StartCoroutine ("LoadGameThreadEndless");
			}
		}
	}


	#region Endless

	/// <summary>
	/// Copies the endless-mode options in Global.elmc onto the current level and the policy. Most
	/// options are indices 0 to 4 mapped through switch tables; an index outside that range leaves
	/// the level's authored value in place, except the reservation size, which falls back to 5.
	/// </summary>
	void ApplyEndlessSettings () {
		Global.currentDifficulty = Global.elmc.difficulty;
		Global.policy.interestRate = Global.difficulty.interestRate [Global.currentDifficulty];
		Global.currentLevel.startingLoan = Global.elmc.startingLoan;
		// Stored starting gold leaves out the loan; 1000 starting gold with a 300 loan gives
		// levelStartingGold 700.
		Global.currentLevel.levelStartingGold = Global.elmc.startingGold - Global.currentLevel.startingLoan;
		Global.currentLevel.levelStartingReputation = Global.elmc.startingReputation;
		Global.currentLevel.winReputation = Global.elmc.goalReputation;
		Global.currentLevel.maxLoan = Global.elmc.maximumLoan;
		Global.currentLevel.startingMeadLevel = Global.elmc.meadQualityLevel;

		// -1 means no match, so an unknown inspectionAwards value leaves both potion counts as
		// authored; option 2 gives 3 red and 3 blue.
		int _potions = -1;
		switch (Global.elmc.inspectionAwards) {
		case 0:
			_potions = 0;
			break;
		case 1:
			_potions = 1;
			break;
		case 2:
			_potions = 3;
			break;
		case 3:
			_potions = 5;
			break;
		case 4:
			_potions = 6;
			break;
		}
		if (_potions >= 0) {
			Global.currentLevel.bluePotionStart = _potions;
			Global.currentLevel.redPotionStart = _potions;
		}

		// Only the first recipesUnlocked entries get recipeLevel; with 3 unlocked out of 6,
		// indices 0 to 2 change and 3 to 5 keep their authored values.
		for (int i = 0; i < Global.currentLevel.recipes.Length; i++) {
			if (i < Global.elmc.recipesUnlocked) {
				Global.currentLevel.recipes [i] = Global.elmc.recipeLevel;
			}
		}

		// The default of 5 makes an unmatched groupReservation act like option 0; the chosen size
		// goes to every emergency entry.
		int _reservationSize = 5;
		switch (Global.elmc.groupReservation) {
		case 0:
			_reservationSize = 5;
			break;
		case 1:
			_reservationSize = 8;
			break;
		case 2:
			_reservationSize = 10;
			break;
		case 3:
			_reservationSize = 13;
			break;
		case 4:
			_reservationSize = 18;
			break;
		}
		for (int i = 0; i < Global.currentLevel.emergencies.Count; i++) {
			Global.currentLevel.emergencies [i].num = _reservationSize;
		}

		switch (Global.elmc.maxmimumGuests) {
		case 0:
			Global.currentLevel.guestCritical = 50;
			break;
		case 1:
			Global.currentLevel.guestCritical = 100;
			break;
		case 2:
			Global.currentLevel.guestCritical = 150;
			break;
		case 3:
			Global.currentLevel.guestCritical = 200;
			break;
		case 4:
			Global.currentLevel.guestCritical = 260;
			break;
		}

		// Option 0 removes all quakes. Options 1 to 4 set every quake's time from 600 down to 300
		// in steps of 100. The -1 default skips the loop for option 0 and for unmatched values.
		float _quakeTime = -1f;
		switch (Global.elmc.earthQuakeFrequency) {
		case 0:
			Global.currentLevel.quakes.Clear ();
			break;
		case 1:
			_quakeTime = 600f;
			break;
		case 2:
			_quakeTime = 500f;
			break;
		case 3:
			_quakeTime = 400f;
			break;
		case 4:
			_quakeTime = 300f;
			break;
		}
		if (_quakeTime > 0f) {
			for (int i = 0; i < Global.currentLevel.quakes.Count; i++) {
				Global.currentLevel.quakes [i].time = _quakeTime;
			}
		}
	}

	/// <summary>
	/// Same sequence as NewGameThread, except that ApplyEndlessSettings takes the place of the 1.5
	/// s realtime wait and the prebuilt-level step.
	/// </summary>
	public IEnumerator NewGameThreadEndless () {
		la.SetLoadFill (20, 45, true);
		yield return null;

		icManager.BeginICManage (true);
		yield return null;

		ApplyEndlessSettings ();
		yield return null;

		la.SetLoadFill (45, 99, true);
		bannerAnimator.StartAnimation ();
		instructionText.text = Global.currentLevel.levelIntroMessage;
		instructionTitleText.text = Global.currentLevel.levelIntroTitleMessage;
		levelTitle.text = "Continue to '" + Global.currentLevel.levelTitle + "'";
		yield return null;

		Global.ShowCG (instructionCG);
		blurMat.SetFloat ("_Size", 5f);
		menuObjectiveText.text = Global.currentLevel.levelIntroMessage;
		la.SetLoadFill (100, 100, false);
		// Yielding on the coroutine started on la waits for KillCurtain to finish before the
		// cursor and magazine appear.
		yield return la.StartCoroutine ("KillCurtain");

		Global.cursorAnimator.SetIdleCursor ();
		yield return null;

		Global.levelMagazine.AddLevelMagazine ();
		yield return new WaitForSeconds (0.3f);

		Global.uiSound.PlayInstructionStart ();
		yield return StartCoroutine (MoveWindow (true, 1.8f));
		bannerAnimator.SetDelay (0.005f, 0.06f, 1f, 0);
		yield return null;

		// Holds here, one frame at a time, until CloseInitialInstructions is called.
		while (!closeInstruction) {
			yield return null;
		}

		GetComponent<Track> ().StartMusic ();
		instructionCG.interactable = false;
		yield return null;

		bannerAnimator.SetDelay (0.06f, 0.005f, 1f, 0);
		yield return StartCoroutine (MoveWindow (false, 2.5f));

		// Fades alpha and blur together from 1 to 0 in about half a second, because each frame
		// subtracts twice the frame time.
		for (float i = 1f; i > 0f; i -= Time.deltaTime * 2f) {
			instructionCG.alpha = i;
			blurMat.SetFloat ("_Size", i * 5f);
			yield return null;
		}

		Global.HideCG (instructionCG);
		bannerAnimator.StopAnimation ();
		yield return new WaitForEndOfFrame ();

		instructionCG.gameObject.SetActive (false);
		blurMat.SetFloat ("_Size", 0f);
		yield return null;

		// SendMessage calls GameStart on every component of this GameObject that defines it,
		// before the policy starts.
		SendMessage ("GameStart");
		Global.policy.GameStart ();
		yield return null;

		// Tutorial value 0 starts the tutorial; any other value hides the tutorial UI.
		if (Global.currentLevel.tutorial == 0) {
			Global.tutorialController.StartTutorial ();
		} else {
			Global.tutorialController.DisableTutorialUI ();
		}

		StartCoroutine ("LetterFromLord");
		Global.tavern.CalculateTavernValue ();
		if (Global.currentLevel.allowFirstSixMonthBuff) {
			Global.buffController.StartSixMonthBuff ();
		}
	}

	/// <summary>
	/// Mirrors LoadGameThread, but applies endless settings right after BeginICManage(false)
	/// instead of waiting 1.5 s.
	/// </summary>
	public IEnumerator LoadGameThreadEndless () {
		la.SetLoadFill (20, 45, true);
		yield return null;

		icManager.BeginICManage (false);
		ApplyEndlessSettings ();
		yield return null;

		yield return StartCoroutine ("ReflectSaveData");
		la.SetLoadFill (45, 50, true);
		yield return null;

		// Save flags run parallel to Global.currentLevel.properties by index, so the level needs
		// at least as many properties as the save has flags. Each true flag loads its property,
		// one coroutine after another.
		for (int i = 0; i < Global.currentSaveData.properties.Length; i++) {
			if (Global.currentSaveData.properties [i]) {
				yield return Global.propertyController.StartCoroutine ("LoadPropertyCo", Global.currentLevel.properties [i]);
			}
		}
		yield return new WaitForSeconds (2f);

		la.SetLoadFill (50, 55, true);
		Global.baggageController.normalPopulateBaggageCanBeCalled = false;
		yield return GetComponent<LoadZone> ().StartCoroutine ("RoomCo");
		yield return null;

		la.SetLoadFill (55, 65, true);
		// Items are placed only after RoomCo has rebuilt the rooms, and guests are restored after
		// the items.
		yield return GetComponent<LoadItemPlacer> ().StartCoroutine ("ItemPlacerCo");
		yield return null;

		Global.tavern.haveClearedLevel = Global.currentSaveData.haveCleared;
		Global.buffController.LoadBuffFromSave ();
		la.SetLoadFill (65, 75, true);

		// Restores policy, scams and guests, then sends LoadGameStart to this GameObject and waits
		// 3 s of scaled time.
		if (!isNewGame) {
			Global.policy.LoadGameStart ();
			Global.scamController.LoadGameStart ();
			la.SetLoadFill (75, 95, true);
			yield return StartCoroutine (Global.guest.LoadGameThreadCo ());
			la.SetLoadFill (95, 99, true);
			SendMessage ("LoadGameStart");
			yield return new WaitForSeconds (3f);
		}

		menuObjectiveText.text = Global.currentLevel.levelIntroMessage;

		if (isNewGame) {
			instructionText.text = Global.currentLevel.levelIntroMessage;
			instructionTitleText.text = Global.currentLevel.levelIntroTitleMessage;
			levelTitle.text = "Continue to '" + Global.currentLevel.levelTitle + "'";
			yield return null;

			Global.ShowCG (instructionCG);
			blurMat.SetFloat ("_Size", 5f);
			menuObjectiveText.text = Global.currentLevel.levelIntroMessage;
			la.SetLoadFill (100, 100, false);
			yield return la.StartCoroutine ("KillCurtain");

			Global.cursorAnimator.SetIdleCursor ();
			yield return null;

			Global.levelMagazine.AddLevelMagazine ();
			yield return StartCoroutine (MoveWindow (true, 3f));
			yield return null;

			GetComponent<Track> ().StartMusic ();
			Global.policy.LoadGameStart ();

			while (!closeInstruction) {
				yield return null;
			}

			SendMessage ("LoadGameStart");
			yield return null;

			yield return StartCoroutine (MoveWindow (false, 4f));

			for (float i = 1f; i > 0f; i -= Time.deltaTime * 2f) {
				instructionCG.alpha = i;
				blurMat.SetFloat ("_Size", i * 5f);
				yield return null;
			}

			Global.HideCG (instructionCG);
			blurMat.SetFloat ("_Size", 0f);
			yield return null;

			StartCoroutine ("LetterFromLord");
		} else if (!isNewGame) {
			la.SetLoadFill (100, 100, false);
			yield return la.StartCoroutine ("KillCurtain");

			Global.cursorAnimator.SetIdleCursor ();
			Global.tavern.gameStarted = true;
			yield return null;

			yield return StartCoroutine (MoveWindow (true, 3f));
			GetComponent<Track> ().StartMusic ();
		}

		yield return null;
		Global.tavern.CalculateTavernValue ();
	}
	#endregion


	/// <summary>
	/// Releases the wait loops in the start coroutines, restores normal game speed and unlocks
	/// mouse movement.
	/// </summary>
	public void CloseInitialInstructions () {
		closeInstruction = true;
		Global.controller.SetNormalSpeed ();
		Mouse.canMove = true;
	}


	#region Normal

	/// <summary>
	/// Starts a fresh non-endless level. The 1.5 s wait uses real time, so Time.timeScale does not
	/// affect it. Then the prebuilt-level thread runs if one with data exists, the intro window
	/// opens and closes, and the game, tutorial, lord's letter and optional six-month buff start.
	/// </summary>
	public IEnumerator NewGameThread () {
		la.SetLoadFill (20, 45, true);
		yield return null;

		icManager.BeginICManage (true);
		yield return new WaitForSecondsRealtime (1.5f);

		// Both checks matter: a missing levelPrebuilt, or one without data, skips prebuilt
		// placement.
		if (Global.levelPrebuilt != null && Global.levelPrebuilt.data != null) {
			yield return Global.levelPrebuilt.StartCoroutine (Global.levelPrebuilt.Thread ());
		}

		la.SetLoadFill (45, 99, true);
		bannerAnimator.StartAnimation ();
		instructionText.text = Global.currentLevel.levelIntroMessage;
		instructionTitleText.text = Global.currentLevel.levelIntroTitleMessage;
		levelTitle.text = "Continue to '" + Global.currentLevel.levelTitle + "'";
		yield return null;

		Global.ShowCG (instructionCG);
		blurMat.SetFloat ("_Size", 5f);
		menuObjectiveText.text = Global.currentLevel.levelIntroMessage;
		la.SetLoadFill (100, 100, false);
		yield return la.StartCoroutine ("KillCurtain");

		Global.cursorAnimator.SetIdleCursor ();
		yield return null;

		Global.levelMagazine.AddLevelMagazine ();
		yield return new WaitForSeconds (0.3f);

		Global.uiSound.PlayInstructionStart ();
		// Speed 1.8 makes the drop last about 1 / 1.8 ≈ 0.56 s.
		yield return StartCoroutine (MoveWindow (true, 1.8f));
		bannerAnimator.SetDelay (0.005f, 0.06f, 1f, 0);
		yield return null;

		while (!closeInstruction) {
			yield return null;
		}

		GetComponent<Track> ().StartMusic ();
		instructionCG.interactable = false;
		yield return null;

		bannerAnimator.SetDelay (0.06f, 0.005f, 1f, 0);
		yield return StartCoroutine (MoveWindow (false, 2.5f));

		for (float i = 1f; i > 0f; i -= Time.deltaTime * 2f) {
			instructionCG.alpha = i;
			blurMat.SetFloat ("_Size", i * 5f);
			yield return null;
		}

		Global.HideCG (instructionCG);
		bannerAnimator.StopAnimation ();
		yield return new WaitForEndOfFrame ();

		instructionCG.gameObject.SetActive (false);
		blurMat.SetFloat ("_Size", 0f);
		yield return null;

		SendMessage ("GameStart");
		Global.policy.GameStart ();
		yield return null;

		if (Global.currentLevel.tutorial == 0) {
			Global.tutorialController.StartTutorial ();
		} else {
			Global.tutorialController.DisableTutorialUI ();
		}

		StartCoroutine ("LetterFromLord");
		Global.tavern.CalculateTavernValue ();
		if (Global.currentLevel.allowFirstSixMonthBuff) {
			Global.buffController.StartSixMonthBuff ();
		}
	}

	/// <summary>
	/// Restores a saved non-endless game in a fixed order: camera and tavern name, owned
	/// properties, rooms, items, buffs, then policy, scams and guests. Load progress climbs from 20
	/// to 99 across these stages.
	/// </summary>
	public IEnumerator LoadGameThread () {
		la.SetLoadFill (20, 45, true);
		yield return null;

		icManager.BeginICManage (false);
		// Unlike the realtime wait in NewGameThread, this wait uses scaled time.
		yield return new WaitForSeconds (1.5f);

		yield return StartCoroutine ("ReflectSaveData");
		la.SetLoadFill (45, 50, true);
		yield return null;

		for (int i = 0; i < Global.currentSaveData.properties.Length; i++) {
			if (Global.currentSaveData.properties [i]) {
				yield return Global.propertyController.StartCoroutine ("LoadPropertyCo", Global.currentLevel.properties [i]);
			}
		}
		yield return new WaitForSeconds (2f);

		la.SetLoadFill (50, 55, true);
		Global.baggageController.normalPopulateBaggageCanBeCalled = false;
		yield return GetComponent<LoadZone> ().StartCoroutine ("RoomCo");
		yield return null;

		la.SetLoadFill (55, 65, true);
		yield return GetComponent<LoadItemPlacer> ().StartCoroutine ("ItemPlacerCo");
		yield return null;

		Global.tavern.haveClearedLevel = Global.currentSaveData.haveCleared;
		Global.buffController.LoadBuffFromSave ();
		la.SetLoadFill (65, 75, true);

		if (!isNewGame) {
			Global.policy.LoadGameStart ();
			Global.scamController.LoadGameStart ();
			la.SetLoadFill (75, 95, true);
			yield return StartCoroutine (Global.guest.LoadGameThreadCo ());
			la.SetLoadFill (95, 99, true);
			SendMessage ("LoadGameStart");
			yield return new WaitForSeconds (3f);
		}

		menuObjectiveText.text = Global.currentLevel.levelIntroMessage;

		if (isNewGame) {
			instructionText.text = Global.currentLevel.levelIntroMessage;
			instructionTitleText.text = Global.currentLevel.levelIntroTitleMessage;
			levelTitle.text = "Continue to '" + Global.currentLevel.levelTitle + "'";
			yield return null;

			Global.ShowCG (instructionCG);
			blurMat.SetFloat ("_Size", 5f);
			menuObjectiveText.text = Global.currentLevel.levelIntroMessage;
			la.SetLoadFill (100, 100, false);
			yield return la.StartCoroutine ("KillCurtain");

			Global.cursorAnimator.SetIdleCursor ();
			yield return null;

			Global.levelMagazine.AddLevelMagazine ();
			yield return StartCoroutine (MoveWindow (true, 3f));
			yield return null;

			GetComponent<Track> ().StartMusic ();
			Global.policy.LoadGameStart ();

			while (!closeInstruction) {
				yield return null;
			}

			SendMessage ("LoadGameStart");
			yield return null;

			yield return StartCoroutine (MoveWindow (false, 4f));

			for (float i = 1f; i > 0f; i -= Time.deltaTime * 2f) {
				instructionCG.alpha = i;
				blurMat.SetFloat ("_Size", i * 5f);
				yield return null;
			}

			Global.HideCG (instructionCG);
			blurMat.SetFloat ("_Size", 0f);
			yield return null;

			StartCoroutine ("LetterFromLord");
		} else if (!isNewGame) {
			la.SetLoadFill (100, 100, false);
			yield return la.StartCoroutine ("KillCurtain");

			Global.cursorAnimator.SetIdleCursor ();
			Global.tavern.gameStarted = true;
			yield return null;

			yield return StartCoroutine (MoveWindow (true, 3f));
			GetComponent<Track> ().StartMusic ();
		}

		yield return null;
		Global.tavern.CalculateTavernValue ();
	}
	#endregion


	/// <summary>
	/// After a random wait of 5 to 10 s, mails the level's lord letter dated with the current date.
	/// Then, for each starting potion count above zero, it posts a quick message and adds that many
	/// potions to research. A count of 1 reads "1 red research potion." and 3 reads "3 red research
	/// potions.".
	/// </summary>
	public IEnumerator LetterFromLord () {
		yield return null;

		// With float arguments, Random.Range can return either end of the range.
		float _randWait = Random.Range (5f, 10f);
		yield return new WaitForSeconds (_randWait);

		Mail _letter = new Mail ();
		_letter.type = Mail.Type.Letter;
		_letter.fromString = Global.currentLevel.lordName;
		_letter.titleString = Global.currentLevel.letterFromLordTitle;
		_letter.dateString = Global.date._exactDate.tipText;
		_letter.mainString = Global.currentLevel.letterFromLord;
		Global.mailController.AddMail (_letter);

		if (Global.currentLevel.redPotionStart > 0) {
			QuickMsg _redMsg = new QuickMsg ();
			_redMsg.colorRef = 1;
			string _suffix = ".";
			if (Global.currentLevel.redPotionStart > 1) {
				_suffix = "s.";
			}
			_redMsg.textContent = Global.currentLevel.lordName + " sent " + Global.currentLevel.redPotionStart.ToString () + " red research potion" + _suffix;
			Global.quickMsgController.AddMsg (_redMsg);
			Global.research.redPotion += Global.currentLevel.redPotionStart;
		}

		if (Global.currentLevel.bluePotionStart > 0) {
			QuickMsg _blueMsg = new QuickMsg ();
			_blueMsg.colorRef = 1;
			string _suffix = ".";
			if (Global.currentLevel.bluePotionStart > 1) {
				_suffix = "s.";
			}
			_blueMsg.textContent = Global.currentLevel.lordName + " sent " + Global.currentLevel.bluePotionStart.ToString () + " blue research potion" + _suffix;
			Global.quickMsgController.AddMsg (_blueMsg);
			Global.research.bluePotion += Global.currentLevel.bluePotionStart;
		}
	}


	public void RestartLevel () {
		StartCoroutine ("RestartLevelCo");
	}

	public void ExitToDesktop () {
		StartCoroutine ("ExitToDesktopCo");
	}

	public void ReturnToLobby () {
		// Save data is cleared at once, before the curtain coroutine starts.
		Global.currentSaveData = null;
		StartCoroutine ("ReturnToLobbyCo");
	}

	public IEnumerator RestartLevelCo () {
		yield return la.StartCoroutine ("ShowCurtainOnly");
		// With the save cleared, Awake in the reloaded scene takes a new-game path.
		Global.currentSaveData = null;
		// Time.timeScale persists across scene loads, so it is reset to 1 before leaving; a paused
		// or sped-up value would otherwise carry over.
		Time.timeScale = 1f;
		SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
	}

	public IEnumerator ExitToDesktopCo () {
		yield return la.StartCoroutine ("ShowCurtainOnly");
		Time.timeScale = 1f;
		Application.Quit ();
	}

	public IEnumerator ReturnToLobbyCo () {
		yield return la.StartCoroutine ("ShowCurtainOnly");
		Time.timeScale = 1f;
		SceneManager.LoadScene ("Lobby");
	}


	/// <summary>
	/// Animates instructionWindow. Showing goes from hidePos to zero on the drop curve, and hiding
	/// goes from zero to hidePos on the lift curve. The parameter advances by smoothDeltaTime ×
	/// _speed each frame, so a move lasts about 1/_speed seconds. LerpUnclamped lets curve values
	/// outside 0..1 overshoot the ends.
	/// </summary>
	public IEnumerator MoveWindow (bool _show, float _speed) {
		yield return null;

		Vector2 _from = Vector2.zero;
		Vector2 _to = Vector2.zero;
		AnimationCurve _curve = null;

		if (_show) {
			_from = hidePos;
			_curve = instructionDropCurve;
		} else {
			_to = hidePos;
			_curve = instructionLiftCurve;
		}

		for (float i = 0f; i < 1f; i += Time.smoothDeltaTime * _speed) {
			instructionWindow.anchoredPosition = Vector2.LerpUnclamped (_from, _to, _curve.Evaluate (i));
			yield return null;
		}

		// The loop stops before i reaches 1, so this snaps the window exactly onto the target.
		instructionWindow.anchoredPosition = _to;
	}


	/// <summary>
	/// Moves the camera rig to the saved position and restores both tavern names. Then it writes
	/// the shown name on every longboard, using "- - -" when the name is null or empty.
	/// </summary>
	public IEnumerator ReflectSaveData () {
		yield return null;

		Global.controller.camRig.position = ConvertFToV3 (Global.currentSaveData.camPos);
		Global.tavern.tavernName = Global.currentSaveData.tavernName;
		Global.tavern.tavernShowName = Global.currentSaveData.tavernShowName;
		Global.uiAnimation.ReflectTavernName ();

		foreach (Longboard _board in Global.currentLevel.longBoards) {
			if (string.IsNullOrEmpty (Global.tavern.tavernShowName)) {
				_board.t.text = "- - -";
			} else {
				_board.t.text = Global.tavern.tavernShowName;
			}
		}
	}


	/// <summary>
	/// Reads indices 0 to 2; extra elements are ignored and fewer than three throws.
	/// </summary>
	public static Vector3 ConvertFToV3 (float[] _v) {
		Vector3 _result = Vector3.zero;
		_result.x = _v [0];
		_result.y = _v [1];
		_result.z = _v [2];
		return _result;
	}

	/// <summary>
	/// Copies four components in x, y, z, w order without normalizing; needs at least four
	/// elements.
	/// </summary>
	public static Quaternion ConvertFToQ (float[] _q) {
		Quaternion _result = Quaternion.identity;
		_result.x = _q [0];
		_result.y = _q [1];
		_result.z = _q [2];
		_result.w = _q [3];
		return _result;
	}
}
