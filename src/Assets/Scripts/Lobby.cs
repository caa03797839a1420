/*
 * Runs the title-screen lobby: curtain fades, loading or creating the player profile, menu and
 * sub-panel transitions, level loading and quitting. Start calls Read. If no profile file exists,
 * NameCo asks for a nickname, writes the file and calls Read again; otherwise Load fills
 * Global.userData and starts ShowMenu. Most transitions are coroutines started by name that scale
 * and fade CanvasGroups along the animation curves over elapsed time. Awake registers the instance
 * as Global.lobby, and Global.userData is shared with stage selection and Save.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine.EventSystems;


public class Lobby : MonoBehaviour
{
    public AnimationCurve showCurve;
    public AnimationCurve alphaCurve;
    public AnimationCurve hideCurve;
    public AnimationCurve hideAlphaCurve;
    public CanvasGroup busyBlock;
    public CanvasGroup cg;
    public CanvasGroup[] panels;

    public RectTransform namePrompt;
    /// <summary>
    /// Width and height that NameCo grows the name prompt from and to.
    /// </summary>
    Vector2 nameStartSize = new Vector2(40, 100);
    Vector2 nameEndSize = new Vector2(600, 100);
    public Text nnText;
    public Text apiText;
    public Text versionText;

    public AudioMixer masterMixer;
    public GameObject botBar;

    public Text notificationText;

    public bool isEarlyAccess;
    string path;

    public InputField inputF;

    public StageBar[] stageBars;
    public bool unlockDev;
    public int unlockStage = 0;

    public AchievementPanel aPanel;
    public SaveLoadManager slm;

    public CanvasGroup menuCG;

    [HideInInspector]
    public Vector2[] topVector;

    public Image blocker;

    public CanvasGroup freeze;

    [HideInInspector]
    public bool levelLoadingStarted;

    public AudioSource musicSpeaker;
    public AudioSource voiceSpeaker;

    public Button[] stageBarsBtn;

    /// <summary>
    /// Index into panels of the panel opened last. It stays -1 until PanelCo or GoToGameStartSelect
    /// sets it, so BackToMenuCo must not run before either of them.
    /// </summary>
    public int currentPanel = -1;

    /// <summary>
    /// Profile kept in User.dat beside the data folder through BinaryFormatter: the nickname, the
    /// highest unlocked stage index and whether the menu animation plays.
    /// </summary>
    [System.Serializable]
    public class UserData
    {
        public string nickName;
        public int lastLevelUnlocked = 0;
        public bool showMenuAnimation = true;
    }

    /// <summary>
    /// During deserialization this resolves only the UserData type name and throws
    /// SerializationException for any other type named in the stream, so Load fails on such a file.
    /// </summary>
    sealed class UserDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(UserData).FullName)
            {
                return typeof(UserData);
            }
            throw new SerializationException("Unexpected type in user data: " + typeName);
        }
    }

    /// <summary>
    /// Sets normal speed, caps the frame rate at 60 and sets the exposed MasterVol mixer parameter
    /// to 0. It then shows the build and graphics API text and sizes topVector to match panels.
    /// </summary>
    void Awake()
    {
        Global.SetNormalSpeed();
        versionText.text = Global.buildVersion;
        cg.alpha = 1;
        Application.targetFrameRate = 60;
        masterMixer.SetFloat("MasterVol", 0);
        apiText.text = SystemInfo.graphicsDeviceVersion;        

        topVector = new Vector2[panels.Length];

        Global.lobby = this;

        if (unlockDev)
        {
            botBar.SetActive(false);
        }
    }


    /// <summary>
    /// Both checks run in order. When the file is missing, NameCo starts but only writes the file
    /// after several yields, so the second check still finds no file; NameCo later calls Read again
    /// once the file exists.
    /// </summary>
    public void Read()
    {
        path = Application.dataPath + "/../User.dat";

        if (!File.Exists(path))
        {
            StartCoroutine("NameCo");
        }

        if (File.Exists(path))
        {
            Load();
        }
    }

    /// <summary>
    /// Deserializes the profile into Global.userData, shows the nickname, passes showMenuAnimation
    /// to LobbyAnimator and starts ShowMenu. A missing or malformed file makes this throw.
    /// </summary>
    void Load()
    {
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new UserDataBinder();
        FileStream stream = File.Open(path, FileMode.Open);

        Global.userData = (UserData)bf.Deserialize(stream);
        nnText.text = "<size=20><color=#c7b59fff>User: </color></size>" + Global.userData.nickName;
        GetComponent<LobbyAnimator>().SetFromLoad(Global.userData.showMenuAnimation);

        
        stream.Close();

        StartCoroutine("ShowMenu");
    }

    /// <summary>
    /// Writes a new profile with the given nickname. lastLevelUnlocked is 9 under unlockDev and 0
    /// otherwise, and File.Create overwrites any existing file.
    /// </summary>
    void CreateDefault(string _name)
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream stream = File.Create(path);

        UserData newUser = new UserData();
        newUser.nickName = _name;
        if (unlockDev)
        {
            newUser.lastLevelUnlocked = 9;
        }
        if (!unlockDev)
        {
            newUser.lastLevelUnlocked = 0;
        }
        newUser.showMenuAnimation = true;
        bf.Serialize(stream, newUser);

        stream.Close();
    }

    void Update()
    {
        if (Input.GetButtonDown("Fire1"))
        {
            Cursor.lockState = CursorLockMode.Confined;
        }
    }

    /// <summary>
    /// Overwrites User.dat with Global.userData. It needs Read to have run first, because Read sets
    /// path.
    /// </summary>
    public void Save()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream stream = File.Create(path);

        bf.Serialize(stream, Global.userData);
        stream.Close();
    }

    void Start()
    {
        SetPanelHidePos();
        Read();

        if (Global.steamController)
        {
            // Unlocks the achievement at index 2 every time the lobby starts with a steam
            // controller present.
            Global.steamController.UnlockAchievement(Global.steamController.m_Achievements[2]);
        }
    }

    public IEnumerator ShowMenu()
    {
        // The curtain is hidden only if it is still visible; after NameCo it is already at alpha
        // 0.
        if (cg.alpha > 0)
            yield return StartCoroutine("HideCurtain");

        yield return null;
        yield return new WaitForSeconds(2);

        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = true;

        // While options.wizard is still false, the setup wizard runs to completion before the menu
        // appears.
        if (Global.options.wizard == false)
        {
            LobbyWizard wiz = GetComponent<LobbyWizard>();
            yield return wiz.StartCoroutine("WizardCo");
        }

        float i = 0;
        // Time scaled by 1.6 sweeps the curves from 0 to 1 in about 0.625 s. The loop stops short
        // of 1, so the final values are set exactly afterwards.
        while(i < 1)
        {
            menuCG.alpha = alphaCurve.Evaluate(i);
            menuCG.transform.localScale = Vector3.one * showCurve.Evaluate(i);
            yield return null;
            i+= Time.deltaTime * 1.6f;
        }
        menuCG.alpha = 1;
        menuCG.transform.localScale = Vector3.one;
        menuCG.interactable = true;
        menuCG.blocksRaycasts = true;
        GetComponent<LobbyAnimator>().StartCoroutine("ShowToggle");
    }

    public IEnumerator NameCo()
    {
        yield return StartCoroutine("HideCurtain");
        menuCG.alpha = 0;
        menuCG.interactable = false;
        menuCG.blocksRaycasts = false;

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.Confined;

        yield return new WaitForSeconds(2);
        float i = 0;
        while(i < 1)
        {
            namePrompt.sizeDelta = Vector2.Lerp(nameStartSize, nameEndSize, i);
            yield return null;
            i += Time.deltaTime;
        }

        namePrompt.sizeDelta = nameEndSize;
        yield return null;
        inputF.Select();
        // Polls each frame until Return is pressed with non-empty text; Return on an empty field
        // is ignored.
        while (true)
        {
            if(Input.GetKeyDown(KeyCode.Return) && !string.IsNullOrEmpty(inputF.text))
            {
                break;
            }
            yield return null;
        }

        // The profile is written before the prompt fades, so the Read at the end finds the file
        // and loads it.
        CreateDefault(inputF.text);
        yield return null;
        CanvasGroup c = namePrompt.GetComponent<CanvasGroup>();
        c.interactable = false;
        c.blocksRaycasts = false;
        i = 1;
        while(i > 0)
        {
            c.alpha = i;
            yield return null;
            i -= Time.deltaTime;
        }
        c.alpha = 0;
        Read();
    }

    public void SetPanelHidePos()
    {
    }

    public IEnumerator HideCurtain()
    {
        yield return new WaitForSeconds(0.2f);

        float i = 1;
        while(i > 0)
        {
            cg.alpha = i;
            yield return null;
            i -= Time.deltaTime;
        }
        cg.alpha = 0;
        cg.interactable = false;
        cg.blocksRaycasts = false;
    }

    public IEnumerator ShowCurtain()
    {
        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = false;
        cg.interactable = true;
        cg.blocksRaycasts = true;
        float i = 0;
        while (i < 1)
        {
            cg.alpha = i;
            yield return null;
            i += Time.deltaTime;
        }
        cg.alpha = 1;
    }

    /// <summary>
    /// Panel 1 is the stage list: bars up to and including the unlocked index are available and
    /// later ones are not, so an index of 2 enables bars 0, 1 and 2. Under unlockDev, unlockStage
    /// overwrites lastLevelUnlocked in Global.userData. Panel 5 refreshes the achievement shield
    /// before it shows.
    /// </summary>
    public void ShowPanel(int _num)
    {
        if(_num == 1)
        {
            SetStageButtonState(true);
            
            if (!unlockDev)
            {
                for (int i = 0; i < stageBars.Length; i++)
                {
                    if (Global.userData.lastLevelUnlocked < i)
                    {
                        stageBars[i].SetUnavailable();
                    }
                    else if (Global.userData.lastLevelUnlocked >= i)
                    {
                        stageBars[i].SetAvailable();
                    }
                }
            }

            else if (unlockDev)
            {
                Global.userData.lastLevelUnlocked = unlockStage;
                for (int i = 0; i < stageBars.Length; i++)
                {
                    if (unlockStage < i)
                    {
                        stageBars[i].SetUnavailable();
                    }
                    else if (unlockStage >= i)
                    {
                        stageBars[i].SetAvailable();
                    }
                }
            }
        }

        if(_num == 5)
        {
            aPanel.UpdateShield();
        }

        StartCoroutine("PanelCo", _num);
    }

    /// <summary>
    /// Records the panel as current, enables the blocker, hides the menu at once and grows the
    /// panel in over about 0.625 s. Input on the panel is enabled only after the animation ends.
    /// </summary>
    public IEnumerator PanelCo(int _num)
    {
        currentPanel = _num;
        blocker.enabled = true;
        StartCoroutine("HideMenuCo");

        float i = 0;
        while (i < 1)
        {
            panels[_num].alpha = alphaCurve.Evaluate(i);
            panels[_num].transform.localScale = Vector3.one * showCurve.Evaluate(i);
            yield return null;
            i += Time.deltaTime * 1.6f;
        }

        panels[_num].alpha = 1;
        panels[_num].transform.localScale = Vector3.one;
        panels[_num].blocksRaycasts = true;
        panels[_num].interactable = true;
    }

    public void BackToMenu()
    {
        StartCoroutine("BackToMenuCo");
    }

    /// <summary>
    /// Hides the current panel at once, switches the panel and menu objects off and on again, then
    /// animates the menu back in at speed 2.6, which takes about 0.38 s.
    /// </summary>
    public IEnumerator BackToMenuCo()
    {
        panels[currentPanel].blocksRaycasts = false;
        panels[currentPanel].interactable = false;
        panels[currentPanel].alpha = 0;
        blocker.enabled = false;
        panels[currentPanel].gameObject.SetActive(false);
        panels[currentPanel].gameObject.SetActive(true);

        menuCG.gameObject.SetActive(false);
        menuCG.gameObject.SetActive(true);
        yield return null;
        float i = 0;
        while(i < 1)
        {
            menuCG.alpha = alphaCurve.Evaluate(i);
            menuCG.transform.localScale = Vector3.one * showCurve.Evaluate(i);
            yield return null;
            i += Time.deltaTime * 2.6f;
        }
        menuCG.alpha = 1;
        menuCG.transform.localScale = Vector3.one;
        menuCG.interactable = true;
        menuCG.blocksRaycasts = true;
    }

    public IEnumerator HideMenuCo()
    {
        menuCG.blocksRaycasts = false;
        menuCG.interactable = false;
        menuCG.alpha = 0;

        yield return null;
    }

    public void Exit()
    {
        freeze.blocksRaycasts = true;
        StartCoroutine("ShutDown");
    }

    /// <summary>
    /// Waits a frame, fades the curtain in over about a second, clears the blocker's material and
    /// quits one second later. The freeze group set by Exit blocks clicks in the meantime.
    /// </summary>
    public IEnumerator ShutDown()
    {
        yield return null;
        yield return StartCoroutine("ShowCurtain");
        blocker.material = null;
        yield return new WaitForSeconds(1);
        Application.Quit();
    }

    public void SetNewGame()
    {
        Global.levelToLoad = 0;
        Global.playTutorial = true;
    }

    /// <summary>
    /// busyBlock blocks clicks at once. The flag lets the Transition scene load start only once,
    /// and Global.currentSaveData is cleared before loading.
    /// </summary>
    public void TempStartLevel()
    {
        GetComponent<Lobby>().busyBlock.blocksRaycasts = true;

        if (!levelLoadingStarted)
        {
            levelLoadingStarted = true;
            Global.currentSaveData = null;
            StartCoroutine("LoadLevel", "Transition");
        }
    }

    /// <summary>
    /// The music and ambient fades run alongside the first one-second wait. Then the curtain fades
    /// in, and after another second the scene loads asynchronously while the coroutine yields until
    /// it is done.
    /// </summary>
    public IEnumerator LoadLevel(string _levelName)
    {
        StartCoroutine("FadeMusicAway");
        StartCoroutine("FadeAmbientAway");
        yield return new WaitForSeconds(1);
        yield return StartCoroutine("ShowCurtain");
        yield return new WaitForSeconds(1);
        AsyncOperation ao = SceneManager.LoadSceneAsync(_levelName);
        while (!ao.isDone)
        {
            yield return null;
        }
    }

    public IEnumerator FadeMusicAway()
    {
        // Volume falls by one unit per second from its current value, so from 0.5 it reaches 0 in
        // half a second. A silent speaker skips the loop.
        float now = musicSpeaker.volume;
        if(now > 0)
        {
            float i = now;
            while (i > 0)
            {
                musicSpeaker.volume = i;
                yield return null;
                i -= Time.deltaTime;
            }
        }
        musicSpeaker.volume = 0;
    }

    public IEnumerator FadeAmbientAway()
    {
        float now = voiceSpeaker.volume;
        if (now > 0)
        {
            float i = now;
            while (i > 0)
            {
                voiceSpeaker.volume = i;
                yield return null;
                i -= Time.deltaTime;
            }
        }
        voiceSpeaker.volume = 0;
    }

    /// <summary>
    /// Holding LeftAlt with Delete loads any level regardless of lastLevelUnlocked. Without
    /// LeftAlt, only levels up to lastLevelUnlocked are accepted, and LeftAlt without Delete does
    /// nothing.
    /// </summary>
    public void SelectLevel(int _level)
    {
        Debug.Log("Level " + _level + " selected.");
        if (Input.GetKey(KeyCode.LeftAlt))
        {
            if (Input.GetKey(KeyCode.Delete))
            {
                Global.levelToLoad = _level;
                Global.playTutorial = false;
                StartCoroutine("GoToGameStartSelect");
            }
        }

        if (!Input.GetKey(KeyCode.LeftAlt))
        {
            if (_level <= Global.userData.lastLevelUnlocked)
            {
                Global.levelToLoad = _level;
                Global.playTutorial = false;
                StartCoroutine("GoToGameStartSelect");
            }
        }
    }

    /// <summary>
    /// The loop runs over stageBars.Length, so stageBarsBtn needs at least that many entries.
    /// </summary>
    public void SetStageButtonState(bool _enable)
    {
        for (int i = 0; i < stageBars.Length; i++)
        {
            stageBarsBtn[i].enabled = _enable;
        }
    }

    /// <summary>
    /// Hides the stage panel and disables its buttons, then makes panel 0 current and animates it
    /// in the way PanelCo does, enabling input when done.
    /// </summary>
    public IEnumerator GoToGameStartSelect()
    {
        panels[1].blocksRaycasts = false;
        panels[1].interactable = false;
        blocker.enabled = false;
        panels[1].alpha = 0;
        SetStageButtonState(false);

        blocker.enabled = true;
        currentPanel = 0;

        float i = 0;
        while (i < 1)
        {
            panels[0].alpha = alphaCurve.Evaluate(i);
            panels[0].transform.localScale = Vector3.one * showCurve.Evaluate(i);
            yield return null;
            i += Time.deltaTime * 1.6f;
        }

        panels[0].alpha = 1;
        panels[0].transform.localScale = Vector3.one;
        panels[0].GetComponent<CanvasGroup>().blocksRaycasts = true;
        panels[0].GetComponent<CanvasGroup>().interactable = true;
    }
}
