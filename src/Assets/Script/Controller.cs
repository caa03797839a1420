/*
 * Drives the in-game camera and game speed. Each frame, Update reads keyboard, screen-edge and
 * wheel input and turns it into three things: a clamped pan of camRig, snapped or free yaw turns,
 * and stepped zoom levels. It also scrolls two UI lists and handles Escape, right-click and editor
 * keys. Zoom, indicator and turn animations run as coroutines whose handles (SetCameraCo, ZUICo,
 * AnimRotCo) are stopped before a replacement starts, so one of each runs at a time. The speed
 * setters write Time.timeScale and fixedDeltaTime, fade chromatic aberration on the shared profile
 * and recolor the buttons. All animation advances by unscaled time, so it still moves while
 * paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Rendering;

public class Controller : MonoBehaviour
{
	/// <summary>
	/// Pan limits for camRig; Start overwrites these defaults with the current level's bounds, and
	/// Update clamps each new rig x and z into them.
	/// </summary>
	float xMin = -200;
	float xMax = 200;
	float zMin = -300;
	float zMax = 200;

	public float scrollSpeed = 10;
	public float rotateSpeed = 5;
	public float camZoomSpeed = 1;
	public float btnRotationSpeed = 6;

	/// <summary>
	/// Near-zero time scale used while in Paused mode, so things can still creep forward; see
	/// RequestPsuedoPause and RequestPsuedoPauseEnd.
	/// </summary>
	public float psuedoPause = 0.001f;
	public Vector3 keyboardInput = Vector3.zero;

	public PostProcessProfile ppp;

	public Transform camRig;
	public Camera mainCam;
	public Camera uiCam;
	public Camera antiJitterCam;
	/// <summary>
	/// Per-zoom-level tables indexed by zoomLevel. camSize.Length alone fixes the clamp range,
	/// while SetCameraCoroutine reads p_transform, p_camSize, p_clipNear and p_clipFar with the
	/// same index, so those need at least as many entries as camSize.
	/// </summary>
	public float[] camSize;
	public float[] clipNear;
	public float[] clipFar;
	public float[] p_camSize;
	public float[] p_clipNear;
	public float[] p_clipFar;
	public Transform[] p_transform;
	public int zoomLevel;

	public RectTransform managerScrollRect;
	public RectTransform mailScrollRect;

	public Transform camCenter;
	[HideInInspector] public Vector3 offSet;
	/// <summary>
	/// Viewport heights (the scroll rects' parents), read once in Start and used as the visible
	/// window when clamping manager and mail scrolling.
	/// </summary>
	[HideInInspector] float managerPanelHeight;
	[HideInInspector] float mailPanelHeight;

	Transform cursorLight;
	bool haveCursorLight;

	IEnumerator SetCameraCo;
	public Transform camRot;
	public enum TimeScaleMode {Paused, Normal, Fast};

	public bool mouseIsOverGameScene;


	private void Awake()
	{
		Global.segi = mainCam.GetComponent<SEGI>();

		Global.controller = this;
		Application.targetFrameRate = 60;

		// Records the rig's starting offset from camCenter before any pan moves it.
		offSet = camRig.position - camCenter.position;

		// The cursor light is optional; without a tagged object haveCursorLight stays false and
		// Update skips its raycast.
		GameObject cL = GameObject.FindGameObjectWithTag("CursorLight");
		if (cL != null)
		{
			cursorLight = cL.transform;
			haveCursorLight = true;
		}

		// Started by name in Awake; it loops for the component's lifetime, spinning whichever
		// speed icon is selected.
		StartCoroutine("TimeBtnAnimate");
	}

	void Start()
	{
		ReadyGame();

		// Pan, turn and Home input stay disabled from here until GameStart or LoadGameStart sets
		// this true.
		Mouse.canMove = false;

		// for inactive shit
		managerPanelHeight = managerScrollRect.transform.parent.GetComponent<RectTransform>().rect.height;
		mailPanelHeight = mailScrollRect.transform.parent.GetComponent<RectTransform>().rect.height;

		// The zoom indicator starts hidden and only appears during ZoomUICo.
		zoomCG.alpha = 0;

		zoomNavigation.SetLevelBox(zoomLevel);


		// Puts the shared profile's chromatic aberration at 0.03, the same value the Paused and
		// Normal speed changes fade to.
		ChromaticAberration ca = null;
		ppp.TryGetSettings(out ca);
		ca.intensity.value = 0.03f;

		xMin = Global.currentLevel.camXmin;
		xMax = Global.currentLevel.camXmax;
		zMin = Global.currentLevel.camZmin;
		zMax = Global.currentLevel.camZmax;
	}

	/// <summary>
	/// Copies mainCam's field of view onto antiJitterCam first, so the projection follows the
	/// current zoom, including mid-transition.
	/// </summary>
	public Vector3 WorldToScreen(Vector3 _pos)
	{
		antiJitterCam.fieldOfView = mainCam.fieldOfView;
		return antiJitterCam.WorldToScreenPoint(_pos);
	}


	public void GameStart()
	{
		Mouse.canMove = true;
	}

	void LoadGameStart()
	{
		Mouse.canMove = true;
	}

	public void ReadyGame()
	{
		Mouse.SetGameMouse();
	}



	/// <summary>
	/// Stops any running zoom transition first, so a new wheel step starts from wherever the camera
	/// currently is instead of two blends fighting.
	/// </summary>
	void SetCamera(int _level)
	{
		if (SetCameraCo != null) StopCoroutine(SetCameraCo);
		SetCameraCo = SetCameraCoroutine(_level);
		StartCoroutine(SetCameraCo);
	}

	/// <summary>
	/// Blends mainCam's position, rotation, field of view (from p_camSize) and clip planes from
	/// their current values toward level _level. i grows by unscaled delta times camZoomSpeed, so
	/// with camZoomSpeed 1 the blend takes about one second even at time scale 0. After the loop
	/// the values snap exactly to the target, and only then does uiCam receive the final field of
	/// view and clip planes.
	/// </summary>
	public IEnumerator SetCameraCoroutine(int _level)
	{
		Vector3 startingPos = mainCam.transform.position;
		Quaternion startingRot = mainCam.transform.rotation;
		float startingFOV = mainCam.fieldOfView;
		float startingNP = mainCam.nearClipPlane;
		float startingFP = mainCam.farClipPlane;

		for(float i = 0; i < 1f;)
		{
			mainCam.transform.position = Vector3.Lerp(startingPos, p_transform[_level].position, i);
			mainCam.transform.rotation = Quaternion.Lerp(startingRot, p_transform[_level].rotation, i);
			mainCam.fieldOfView = Mathf.Lerp(startingFOV, p_camSize[_level], i);
			mainCam.nearClipPlane = Mathf.Lerp(startingNP, p_clipNear[_level], i);
			mainCam.farClipPlane = Mathf.Lerp(startingFP, p_clipFar[_level], i);

			yield return null;
			i += Time.unscaledDeltaTime * camZoomSpeed;
		}

		mainCam.transform.position = p_transform[_level].position;
		mainCam.transform.rotation = p_transform[_level].rotation;
		mainCam.fieldOfView = p_camSize[_level];
		mainCam.nearClipPlane = p_clipNear[_level];
		mainCam.farClipPlane = p_clipFar[_level];
		uiCam.fieldOfView = p_camSize[_level];
		uiCam.nearClipPlane = p_clipNear[_level];
		uiCam.farClipPlane = p_clipFar[_level];
	}

	/// <summary>
	/// Wheel-up lowers the level, clamped to 0..camSize.Length-1. At level 0 another step stays at
	/// 0 but still restarts the camera blend and the indicator fade.
	/// </summary>
	void ZoomInLevel()
	{
		zoomLevel--;
		zoomLevel = Mathf.Clamp(zoomLevel, 0, camSize.Length-1);
		SetCamera(zoomLevel);
		zoomNavigation.SetLevelBox(zoomLevel);

		if (ZUICo != null) StopCoroutine(ZUICo);
		ZUICo = ZoomUICo();
		StartCoroutine(ZUICo);
	}

	/// <summary>
	/// Mirror of ZoomInLevel; for example, with three camSize entries, stepping out from level 2
	/// stays at 2.
	/// </summary>
	void ZoomOutLevel()
	{
		zoomLevel++;
		zoomLevel = Mathf.Clamp(zoomLevel, 0, camSize.Length - 1);
		SetCamera(zoomLevel);
		zoomNavigation.SetLevelBox(zoomLevel);

		if (ZUICo != null) StopCoroutine(ZUICo);
		ZUICo = ZoomUICo();
		StartCoroutine(ZUICo);
	}

	IEnumerator ZUICo;
	public ZoomNavigation zoomNavigation;
	public CanvasGroup zoomCG;
	/// <summary>
	/// Shows the indicator at full alpha, holds 0.65 seconds (scaled time), then fades it out over
	/// about one second of unscaled time. A new zoom step restarts it from full.
	/// </summary>
	public IEnumerator ZoomUICo()
	{
		zoomCG.alpha = 1;

		yield return new WaitForSeconds(0.65f);

		for(float i = 1; i > 0;)
		{
			zoomCG.alpha = i;
			yield return null;
			i -= Time.unscaledDeltaTime;
		}
		zoomCG.alpha = 0;
	}

	/// <summary>
	/// While the scroll-wheel key is held, the OS cursor is put back at lastPos each frame; Update
	/// saved lastPos when the key went down, so free rotation leaves the pointer where it was. F5
	/// toggles the FPS display.
	/// </summary>
	void LateUpdate()
	{
		// Cursor
		if (Input.GetKey(CursorControl.scrollWheelKey))
		{
			CursorControl.SetGlobalCursorPos(lastPos);
		}

		//ShowFPS
		if (Input.GetKeyDown(KeyCode.F5))
		{
			fpsShow.enabled = !fpsShow.enabled;
		}
	}

	float camRigRot;
	/// <summary>
	/// Set when the scroll-wheel key is released and consumed by the check right after it in the
	/// same Update.
	/// </summary>
	bool showCursorNextUpdate;
	bool rotationDirty = false;
	/// <summary>
	/// Direction of the most recent snap turn; used to retarget a turn that is still animating.
	/// </summary>
	bool isRotatingLeft;
	void Update()
	{
		// Casts from 5 to 300 units in front of the main camera, under the mouse, against the
		// zero-height layer. On a miss the light keeps its last place.
		if (haveCursorLight)
		{
			RaycastHit hit;
			Vector3 a = Camera.main.ScreenToWorldPoint(new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 5));
			Vector3 b = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 300));

			if (Physics.Linecast(a, b, out hit, Global.zone.zeroHeightLayer))
			{
				cursorLight.position = hit.point;
			}
		}

		// Editor-only keys: Y runs the competition simulation and opens the mid-game report, and 0
		// fails the round.
		if (Application.isEditor && Input.GetKeyDown(KeyCode.Y))
		{
			Global.competition.Simulate();
			Global.midGameReport.StartCoroutine(Global.midGameReport.CurtainCo(true));
		}

		if (Application.isEditor && Input.GetKeyDown(KeyCode.Alpha0))
		{
			Global.tavern.FailRoundNoRep();
		}

		// Cursor Lock
		if (Input.GetMouseButtonDown (0))
		{
			Cursor.lockState = CursorLockMode.Confined;
		}

		// Mouse UI Hover
		float yPos = Input.mousePosition.y;
		// The bottom 70 pixels count as UI; the rest of the screen counts as game scene.
		if (yPos >= 70)
		{
			mouseIsOverGameScene = true;
		}
		else if (yPos < 70)
		{
			mouseIsOverGameScene = false;
		}

		bool canManualTurn = true;

		if (Input.GetKeyDown(KeyCode.Mouse1))
		{
			Cursor.lockState = CursorLockMode.Confined;

			// Right-click closes every panel and clears the UI selection, except during a
			// tutorial, mid-game report or earthquake.
			if (Global.panel.somePanelIsOn && !Global.tutorialController.midTutorial &&
				!Global.midGameReport.isMidReporting && !Global.earthQuake.midQuake)
			{
				EventSystem.current.SetSelectedGameObject(null);

				Global.panel.HideAllPanels();
				Global.uiSound.PlayCancelSound();
			}
		}

		// Insert pressed while Delete is held clears the level; unlike the keys around it, this is
		// not limited to the editor.
		if (Input.GetKeyDown(KeyCode.Insert) && 
			Input.GetKey(KeyCode.Delete))
		{
			GetComponent<Tavern>().LevelClear();
		}

		if (Application.isEditor && Input.GetKeyDown(KeyCode.K))
		{
			Global.tavern.reputation = 50f;
		}

		// MOVEMENT/ROTATION
		bool isPanningLeft = false;
		bool isPanningRight = false;
		bool isPanningDown = false;
		bool isPanningUp = false;
		bool rotateLeft = false;
		bool rotateRight = false;
		float scrollInput = 0f;

		bool manualRotate = false;

		if (!Global.inGameMenu.menuIsOn)
		{
			// MANUAL TURNING
			if (Mouse.canMove && canManualTurn && 
				!Global.panel.somePanelIsOn &&
				!Global.midGameReport.isMidReporting &&
				!Global.earthQuake.midQuake &&
				!Global.relocate.isRelocating)
			{
				if (Input.GetKeyDown(KeyCode.Space) &&
					!Global.panel.blueprintPanelOn &&
					!Global.panel.itemPlacerPanelOn)
				{

				}

				// Holding the scroll-wheel key switches to free rotation and suppresses the
				// keyboard pan and snap-turn keys.
				manualRotate = Input.GetKey(CursorControl.scrollWheelKey);
				// Layout 0 maps W/A/S/D with E/Q turns and layout 1 maps Z/Q/S/D with E/A; any
				// other value leaves every flag false.
				if (Global.options.keyboard == 0) // QWERTY
				{
					if (!manualRotate)
					{
						isPanningUp = Input.GetKey(KeyCode.W);
						isPanningDown = Input.GetKey(KeyCode.S);
						isPanningLeft = Input.GetKey(KeyCode.A);
						isPanningRight = Input.GetKey(KeyCode.D);
						rotateLeft = Input.GetKeyDown(KeyCode.E);
						rotateRight = Input.GetKeyDown(KeyCode.Q);
					}
				}
				else if (Global.options.keyboard == 1) // AZERTY
				{
					if (!manualRotate)
					{
						isPanningUp = Input.GetKey(KeyCode.Z);
						isPanningDown = Input.GetKey(KeyCode.S);
						isPanningLeft = Input.GetKey(KeyCode.Q);
						isPanningRight = Input.GetKey(KeyCode.D);
						rotateLeft = Input.GetKeyDown(KeyCode.E);
						rotateRight = Input.GetKeyDown(KeyCode.A);
					}
				}

			}

			// SCROLL ZOOM
			// Ovanstående förhindrar att zooma med scrollwhel
			if (!manualRotate && !Global.panel.somePanelIsOn && !Global.inGameMenu.menuIsOn && !Global.midGameReport.isMidReporting)
			{
				// The wheel only drives zoom when no panel, menu, report or free rotation is
				// active and no earthquake is under way.
				if (!Global.earthQuake.midQuake)
				{
					scrollInput = Input.GetAxis("Mouse ScrollWheel");
				}
				else if (Global.panel.somePanelIsOn && Global.panel.panels[8].alpha != 0)
				{
					scrollInput = Input.GetAxis("Mouse ScrollWheel");
				}
			}
		}

		if (isPanningUp || isPanningDown || isPanningLeft || isPanningRight)
		{
			canManualTurn = false;
		}

		// Mouse Cam Control
		if (Input.GetKeyDown(CursorControl.scrollWheelKey) && Global.cursorAnimator.ms != CursorAnimator.MouseState.hide)
		{
			Cursor.visible = false;
			lastPos = CursorControl.GetGlobalCursorPos();
			Global.cursorAnimator.SetZoomCursor();
		}

		if (Input.GetKeyUp(CursorControl.scrollWheelKey))
		{
			showCursorNextUpdate = true;
			Global.cursorAnimator.SetLastCursor();
		}
		if (showCursorNextUpdate)
		{
			showCursorNextUpdate = false;
			if (Global.cursorAnimator.ms != CursorAnimator.MouseState.hide)
			{
				Cursor.visible = true;
			}
		}

		// AUTO-PAN - MOUSE
		if (Mouse.canMove && !manualRotate)
		{
			if (!rotationDirty && !Global.inGameMenu.menuIsOn && !Global.panel.somePanelIsOn)
			{
				Vector3 mPos = Input.mousePosition;

				if (mPos.x <= 0)
				{
					isPanningLeft = true;
				}
				if (mPos.x >= Screen.width - 1)
				{
					isPanningRight = true;
				}
				if (mPos.y <= 0)
				{
					isPanningDown = true;
				}
				if (mPos.y >= Screen.height - 1)
				{
					isPanningUp = true;
				}
			}
			// Once set, rotationDirty stays true while the mouse sits on a screen edge and clears
			// when it leaves, keeping edge panning off meanwhile.
			if (rotationDirty)
			{
				bool stuckToScreen = false;

				Vector3 mousePos = Input.mousePosition;
				if (mousePos.x <= 0)
				{
					stuckToScreen = true;
				}
				if (mousePos.x >= Screen.width -1)
				{
					stuckToScreen = true;
				}
				if (mousePos.y <= 0)
				{
					stuckToScreen = true;
				}
				if (mousePos.y >= Screen.height - 1)
				{
					stuckToScreen = true;
				}
				rotationDirty = stuckToScreen;
			}
		}

		// Directions are diagonals in rig space. Up plus left gives (2,0,0), which ClampMagnitude
		// cuts to length 1, so combined keys never pan faster than a single key. The vector is
		// then scaled by unscaled delta and Global.camMoveSpeed.
		Vector3 panDirection = Vector3.zero;
		if (isPanningUp)
		{
			panDirection += new Vector3(1, 0, -1);
		}
		if (isPanningDown)
		{
			panDirection += new Vector3(-1, 0, 1);
		}
		if (isPanningLeft)
		{
			panDirection += new Vector3(1, 0, 1);
		}
		if (isPanningRight)
		{
			panDirection += new Vector3(-1, 0, -1);
		}

		panDirection = Vector3.ClampMagnitude(panDirection, 1) *
			Time.unscaledDeltaTime * Global.camMoveSpeed;

		// AUTO-ROTATE
		if (!manualRotate && (rotateRight ^ rotateLeft))
		{
			camRigRot = Extended.ConvertEulerTo360(camRig.eulerAngles.y);

			if (rotateLeft)
			{
				camRigRot = Extended.FindClosestLeftRotationAngle(camRigRot);

				if (AnimRotCo != null)
				{
					StopCoroutine(AnimRotCo);

					if (!isRotatingLeft)
					{
						AnimRotCo = AnimateRotation(Extended.ConvertEulerTo360(camRigRot));
					}
					else if (isRotatingLeft)
					{
						AnimRotCo = AnimateRotation(Extended.ConvertEulerTo360(camRigRot - 90f));
					}
				}

				isRotatingLeft = true;
			}
			else if (rotateRight)
			{
				camRigRot = Extended.FindClosestRightRotationAngle(camRigRot);

				if (AnimRotCo != null)
				{
					StopCoroutine(AnimRotCo);

					if (isRotatingLeft)
					{
						AnimRotCo = AnimateRotation(Extended.ConvertEulerTo360(camRigRot));
					}
					else if (!isRotatingLeft)
					{
						AnimRotCo = AnimateRotation(Extended.ConvertEulerTo360(camRigRot + 90f));
					}
				}

				isRotatingLeft = false;
			}


			// With no running turn, a fresh animation to the nearest angle is created; either way
			// the stored handle starts here.
			if (AnimRotCo == null) AnimRotCo = AnimateRotation(camRigRot);
			StartCoroutine(AnimRotCo);
		}

		// MANUAL ROTATE
		if (manualRotate)
		{
			// Free rotation cancels any snap turn and clears its handle, then yaws the rig by
			// horizontal mouse movement, unscaled delta and the rotationSensitivity option.
			if (AnimRotCo != null)
			{
				StopCoroutine(AnimRotCo);
				AnimRotCo = null;
			}

			camRig.Rotate(new Vector3(0, Input.GetAxis("Mouse X"), 0) *
				Time.unscaledDeltaTime *
				Global.options.rotationSensitivity);
		}

		// ZOOM
		if (scrollInput != 0.0f)
		{
			if (scrollInput > 0f)
			{
				ZoomInLevel();
			}
			else if (scrollInput < 0f)
			{
				ZoomOutLevel();
			}
		}


		// MANAGER SCREEN SCROLL
		if (Global.panel.somePanelIsOn && Global.panel.panels[3].interactable)
		{
			Vector2 vec = managerScrollRect.anchoredPosition;
			vec.y -= Input.GetAxis("Mouse ScrollWheel") * scrollSpeed * Time.unscaledDeltaTime;

			if (managerScrollRect.rect.height > managerPanelHeight)
			{
				if (vec.y < 0f)
				{
					vec.y = 0f;
				}
				if (vec.y > managerScrollRect.rect.height - managerPanelHeight)
				{
					vec.y = managerScrollRect.rect.height - managerPanelHeight;
				}
				managerScrollRect.anchoredPosition = vec;
			}
		}

		// MAIL SCROLL
		if (Global.panel.somePanelIsOn && Global.panel.panels[4].interactable)
		{
			Vector2 vec = mailScrollRect.anchoredPosition;
			vec.y -= Input.GetAxis("Mouse ScrollWheel") * scrollSpeed * Time.unscaledDeltaTime;

			if (mailScrollRect.rect.height > mailPanelHeight)
			{
				if (vec.y < 0f)
				{
					vec.y = 0f;
				}
				if (vec.y > mailScrollRect.rect.height - mailPanelHeight)
				{
					vec.y = mailScrollRect.rect.height - mailPanelHeight;
				}

				mailScrollRect.anchoredPosition = vec;
			}
		}

		// KEYBOARD
		panDirection = Quaternion.Euler(camRig.eulerAngles) * panDirection;

		notMoving = false;
		if (panDirection.magnitude == 0)
		{
			notMoving = true;
		}

		// Only x and z are clamped to the level bounds; y is left as it is.
		Vector3 camPos = camRig.position + panDirection;
		camPos.x = Mathf.Clamp(camPos.x, xMin, xMax);
		camPos.z = Mathf.Clamp(camPos.z, zMin, zMax);

		camRig.position = camPos;

		// Velocity estimate: half the distance moved since last frame per second, eased into
		// frameVel by 10% each frame, and frozen during a center or focus move. With no pan input
		// the rig keeps gliding by frameVel, which then decays: for example, frameVel 10 measures
		// 5 on the next frame, and 10 + 0.1 × (5 − 10) gives 9.5.
		Vector3 animSpot = (camRig.position - prevPosition) / Time.unscaledDeltaTime * 0.5f;
		if (isMovingCamToCenter == false)
		{
			frameVel = Vector3.Lerp(frameVel, animSpot, 0.1f);
		}

		if (notMoving)
		{
			camRig.position += frameVel * Time.unscaledDeltaTime;
			point.anchoredPosition3D = frameVel;
		}
		prevPosition = camRig.position;
		
		// CENTER BUTTON
		if (Mouse.canMove &&
			!Global.panel.somePanelIsOn && !Global.earthQuake.midQuake &&
			!Global.midGameReport.isMidReporting &&
			Input.GetKeyDown(KeyCode.Home) && 
			!isMovingCamToCenter)
		{
			StartCoroutine(MoveCameraToCenter());
		}

		// Time Scale

		if (Application.isEditor)
		{
			if (Input.GetKeyDown(KeyCode.F1))
			{
				Time.timeScale = 1f;
			}
			if (Input.GetKeyDown(KeyCode.F10))
			{
				Time.timeScale = 2f;
			}
			if (Input.GetKeyDown(KeyCode.F11))
			{
				Time.timeScale = 7f;
			}
			if (Input.GetKeyDown(KeyCode.F12))
			{
				Time.timeScale = 20f;
			}
		}

		// Inging BTN

		if (!Global.panel.somePanelIsOn && 
			!Global.midGameReport.isMidReporting &&
			Input.GetKeyDown(KeyCode.Escape))
		{
			bool toggleMenu = true;

			if (Global.inGameMenu.menuIsOn && toggleMenu)
			{
				Global.inGameMenu.HideMenu();
				toggleMenu = false;
			}

			if (toggleMenu && 
				!Global.panel.blueprintPanelOn && 
				!Global.panel.itemPlacerPanelOn)
			{	
				Global.inGameMenu.ShowMenu();
				toggleMenu = false;
			}
		}
	}


	public IEnumerator DeployIC()
	{
		yield return null;
	}

	/// <summary>
	/// Lerps the rig to the origin over about 0.25 seconds of unscaled time. While it runs,
	/// isMovingCamToCenter freezes Update's velocity smoothing and blocks another Home press.
	/// </summary>
	public IEnumerator MoveCameraToCenter()
	{
		isMovingCamToCenter = true;

		Vector3 startPos = camRig.position;
		Vector3 endPos = Vector3.zero;

		for (float i = 0; i < 1;)
		{
			camRig.position = Vector3.Lerp(startPos, endPos, i);

			yield return null;
			i += Time.unscaledDeltaTime * 4;
		}

		camRig.position = endPos;

		isMovingCamToCenter = false;
	}
	/// <summary>
	/// Like MoveCameraToCenter but aims one unit above _t; _t's position is read once, so later
	/// motion of _t is not followed.
	/// </summary>
	public IEnumerator MoveCameraToTransform(Transform _t)
	{
		isMovingCamToCenter = true;

		Vector3 startPos = camRig.position;
		Vector3 endPos = _t.position + Vector3.up;

		for (float i = 0; i < 1;)
		{
			camRig.position = Vector3.Lerp(startPos, endPos, i);

			yield return null;
			i += Time.unscaledDeltaTime * 4;
		}

		camRig.position = endPos;

		isMovingCamToCenter = false;
	}
	/// <summary>
	/// Half-speed variant: i advances at twice unscaled time, so about half a second.
	/// </summary>
	public IEnumerator MoveCameraToTransformSlow(Transform _t)
	{
		isMovingCamToCenter = true;

		Vector3 startPos = camRig.position;
		Vector3 endPos = _t.position + Vector3.up;

		for (float i = 0; i < 1;)
		{
			camRig.position = Vector3.Lerp(startPos, endPos, i);

			yield return null;
			i += Time.unscaledDeltaTime * 2;
		}

		camRig.position = endPos;

		isMovingCamToCenter = false;
	}


	// start
	Vector2 lastPos;
	public FPS fpsShow;
	/// <summary>
	/// Receives frameVel as its anchored position whenever the rig glides without input.
	/// </summary>
	public RectTransform point;
	public bool notMoving;
	Vector3 prevPosition;
	Vector3 frameVel;
	public Vector3 camVector;
	bool isMovingCamToCenter;
	public Image[] timeIcon;
	public Image[] btnIcon;
	public Color[] btnColor;
	public Color selectedColor;
	public Color deselectedColor;
	int selectedBtn;
	/// <summary>
	/// Current speed mode, written by the speed setters and read by ReturnToGameSpeed, the
	/// pseudo-pause pair and UpdateAnimatorCulling.
	/// </summary>
	public TimeScaleMode t;
	public FlagAnimator flag;

	public ChainAnimator speedPanel;
	public int numOfClocks;

	/// <summary>
	/// Highlights button _selected and dims the others. btnIcon needs as many entries as timeIcon,
	/// and btnColor needs two: [0] for selected, [1] for the rest. The index is stored for
	/// TimeBtnAnimate to spin.
	/// </summary>
	void ReflectColorChange(int _selected)
	{
		for (int i = 0; i < timeIcon.Length; i++)
		{
			if (i == _selected)
			{
				timeIcon[i].color = selectedColor;
				btnIcon[i].color = btnColor[0];
			}
			else if (i != _selected)
			{
				timeIcon[i].color = deselectedColor;
				btnIcon[i].color = btnColor[1];
			}
		}

		selectedBtn = _selected;
	}

	/// <summary>
	/// Endless loop that spins the selected speed icon around z by btnRotationSpeed degrees per
	/// unscaled second.
	/// </summary>
	public IEnumerator TimeBtnAnimate()
	{
		yield return null;
		while (true)
		{
			timeIcon[selectedBtn].transform.Rotate(Vector3.forward * btnRotationSpeed * Time.unscaledDeltaTime);
			if (timeIcon[selectedBtn].transform.localEulerAngles.z > 360)
			{
				Vector3 z = timeIcon[selectedBtn].transform.localEulerAngles;
				z.z -= 360;
				timeIcon[selectedBtn].transform.localEulerAngles = z;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Acts only in Paused mode when the scale is exactly 0, so repeat calls change nothing. The
	/// End call restores 0 only if the scale still equals psuedoPause, leaving any speed set
	/// meanwhile alone.
	/// </summary>
	public void RequestPsuedoPause()
	{
		if (Global.controller.t == TimeScaleMode.Paused)
		{
			if (Time.timeScale == 0)
			{
				Time.timeScale = Global.controller.psuedoPause;
			}
		}
	}
	public void RequestPsuedoPauseEnd()
	{
		if (Global.controller.t == TimeScaleMode.Paused)
		{
			if (Time.timeScale == Global.controller.psuedoPause)
			{
				Time.timeScale = 0;
			}
		}
	}

	/// <summary>
	/// Reapplies the time pair for the stored mode without animation, sound or button changes: Fast
	/// uses 4 and 0.01, Normal 1 and 0.02, Paused 0 and 0.00001.
	/// </summary>
	public void ReturnToGameSpeed()
	{
		if (t == TimeScaleMode.Fast)
		{
			Time.timeScale = 4;
			Time.fixedDeltaTime = 0.01f;
		}

		if (t == TimeScaleMode.Normal)
		{
			Time.timeScale = 1;
			Time.fixedDeltaTime = 0.02f;
		}

		if (t == TimeScaleMode.Paused)
		{
			Time.timeScale = 0.0f;
			Time.fixedDeltaTime = 0.00001f;
		}

	}

	/// <summary>
	/// Only a real mode change sets the time values, fades chromatic aberration to 0.03 over about
	/// one second, records t, updates culling, and plays the sound and flag animation. The button
	/// highlight is refreshed even when the mode is unchanged.
	/// </summary>
	public void SetPauseSpeed()
	{
		if (t != TimeScaleMode.Paused)
		{
			Time.timeScale = 0;
			Time.fixedDeltaTime = 0.00001f;
			StartCoroutine(AnimateLA(0.03f, 1));
			t = TimeScaleMode.Paused;
			UpdateAnimatorCulling(false);

			Global.uiSound.PlaySpeedChange(0);
			flag.SetPauseAnim();
		}

		ReflectColorChange(0);
	}

	public void SetNormalSpeed()
	{
		if (t != TimeScaleMode.Normal)
		{
			Time.timeScale = 1;
			Time.fixedDeltaTime = 0.02f;
			StartCoroutine(AnimateLA(0.03f, 1));
			t = TimeScaleMode.Normal;
			UpdateAnimatorCulling(false);

			Global.uiSound.PlaySpeedChange(1);
			flag.SetNormalAnim();
		}

		ReflectColorChange(1);
	}
	/// <summary>
	/// Runs time at Normal without sound or flag animation and passes true to culling, yet
	/// highlights button 0, so the buttons still show pause.
	/// </summary>
	public void SetTemporaryNormalSpeed()
	{
		if (t != TimeScaleMode.Normal)
		{
			Time.timeScale = 1;
			Time.fixedDeltaTime = 0.02f;
			StartCoroutine(AnimateLA(0.03f, 1));
			t = TimeScaleMode.Normal;
			UpdateAnimatorCulling(true);
		}

		ReflectColorChange(0);
	}
	/// <summary>
	/// In Paused mode, or outside it when _temp is false, every staff and guest animator gets
	/// CullUpdateTransforms. A temporary switch leaves the animators as they are.
	/// </summary>
	void UpdateAnimatorCulling(bool _temp)
	{
		if (t == TimeScaleMode.Paused)
		{
			foreach (AIController ai in Global.staff.staffList)
			{
				ai.anim.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
			}
			foreach (AIController ai in Global.guest.guestList)
			{
				ai.anim.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
			}
		}
		else if (t != TimeScaleMode.Paused)
		{
			if (!_temp)
			{
				foreach (AIController ai in Global.staff.staffList)
				{
					ai.anim.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
				}
				foreach (AIController ai in Global.guest.guestList)
				{
					ai.anim.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
				}
			}
		}

	}

	/// <summary>
	/// Fast mode runs four times quicker; a fixedDeltaTime of 0.01 gives 100 physics steps per game
	/// second instead of 50. Aberration ramps to 0.5 in about half a second.
	/// </summary>
	public void SetFastSpeed()
	{
		if (t != TimeScaleMode.Fast)
		{
			Time.timeScale = 4;
			Time.fixedDeltaTime = 0.01f;
			StartCoroutine(AnimateLA(0.5f, 2));
			t = TimeScaleMode.Fast;
			UpdateAnimatorCulling(false);

			Global.uiSound.PlaySpeedChange(2);
			flag.SetFastAnim();
		}

		ReflectColorChange(2);
	}

	/// <summary>
	/// Sets the time scale to 0 only; t, fixedDeltaTime and the buttons are left unchanged.
	/// </summary>
	public void SetUISpeed ()
	{
		Time.timeScale = 0;
	}

	/// <summary>
	/// Fades the profile's aberration from its current value to _end. i grows by unscaled delta
	/// times _speed, so the fade lasts about 1/_speed seconds before snapping to _end.
	/// </summary>
	public IEnumerator AnimateLA(float _end, float _speed)
	{
		ChromaticAberration ca = null;
		ppp.TryGetSettings(out ca);
		float curIntensity = ca.intensity.value;

		for (float i = 0; i < 1;)
		{
			ca.intensity.value = Mathf.Lerp(curIntensity, _end, i);
			yield return null;
			i += Time.unscaledDeltaTime * _speed;
		}
		ca.intensity.value = _end;
	}

	/// <summary>
	/// The first clock (count above 0 while the panel is hidden) reveals the speed panel and posts
	/// the purchase message.
	/// </summary>
	public void AddClock()
	{
		numOfClocks++;

		if (numOfClocks > 0 && 
			!speedPanel.speedPanelShowing)
		{
			speedPanel.EnableSpeedPanel();
			Global.messageCenter.PurchasedClockMsg();
		}
	}

	/// <summary>
	/// The count is clamped to 0..1000. At 0, with the panel showing, the panel hides, a message is
	/// posted and speed returns to Normal.
	/// </summary>
	public void RemoveClock()
	{
		numOfClocks--;
		numOfClocks = Mathf.Clamp(numOfClocks, 0, 1000);

		if (numOfClocks <= 0
			&& speedPanel.speedPanelShowing)
		{
			speedPanel.DisableSpeedPanel();
			Global.messageCenter.NoClockMsg();
			SetNormalSpeed();
		}
	}

	// Camera Rotation

	IEnumerator AnimRotCo;

	/// <summary>
	/// Turns the rig's yaw from its current value to _targetRot the shorter way round (LerpAngle),
	/// in about 0.38 seconds of unscaled time (1/2.6). It then snaps to the target with x and z set
	/// to 0 and clears AnimRotCo, which tells Update that no turn is running.
	/// </summary>
	public IEnumerator AnimateRotation (float _targetRot)
	{
		float currentRot = camRig.eulerAngles.y;

		for (float i = 0; i < 1;)
		{
			camRig.eulerAngles = new Vector3(0, Mathf.LerpAngle(currentRot, _targetRot, i), 0);

			yield return null;
			i += Time.unscaledDeltaTime * 2.6f;
		}

		camRig.eulerAngles = new Vector3(0, _targetRot, 0);
		AnimRotCo = null;
	}
}
