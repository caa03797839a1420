/*
 * Drives the save-slot picker: it reads eight numbered save files and one autosave from disk into
 * sdList and autoSave, shows them on the bars, and loads or deletes the selected one. The
 * selection is an index in currentRef, where -1 means none and the slot count (8) means the
 * autosave bar. ReadCo fills the data and ends by calling RefreshPanel. SelectBar decides which
 * buttons appear. DeleteSaveFile and LoadSaveFile both act on whatever currentRef holds, so a bar
 * must be selected first. Loading copies the chosen SaveData into Global and switches to the
 * Transition scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;

public class LoadPrompt : MonoBehaviour
{

    /// <summary>
    /// One bar per numbered slot, indexed by slot number like sdList, so it needs at least as many
    /// entries as sdList.
    /// </summary>
    public SaveGameBar[] sgb;    
    public SaveGameBar asgb;
    public bool isLobby = true;

    public GameObject btnDelete;
    public GameObject btnLoad;
    public SaveLoadManager slm;

    /// <summary>
    /// Selected slot: -1 for none, 0 to 7 for a numbered slot, 8 (sdList.Length, equal to
    /// sgb.Length) for the autosave.
    /// </summary>
    public int currentRef = -1;

    /// <summary>
    /// Slot data by slot number. An entry whose saveName is null or empty counts as an empty slot;
    /// RefreshPanel reads saveName on every entry, so each entry must be an object.
    /// </summary>
    public SaveData[] sdList = new SaveData[8];
    public SaveData autoSave;

    void Awake()
	{
        // Buttons start hidden until SelectBar picks a bar that holds a save.
        HideBtn(false);
    }

    /// <summary>
    /// Slot bars choose between file and empty state by saveName alone, while the autosave bar
    /// depends only on whether autoSave is null.
    /// </summary>
    public void RefreshPanel()
    {                        
        for (int i = 0; i < sdList.Length; i++)
        {
            if (!string.IsNullOrEmpty(sdList[i].saveName))
            {
                sgb[i].SetSaveGameFile(sdList[i]);
            }
            else if (string.IsNullOrEmpty(sdList[i].saveName))
            {
                sgb[i].SetNoSaveGameFile();
            }                        
        }

        if(autoSave != null)
        {
            asgb.SetSaveGameFile(autoSave);
        }
        else if(autoSave == null)
        {
            asgb.SetNoSaveGameFile();
        }
    }

    /// <summary>
    /// Needs currentRef between 0 and 8. For example, currentRef 3 deletes Saves/SaveFile_3.sav and
    /// resets sdList[3], while 8 deletes AutoSaveFile.sav. ReadCo runs only until its first yield
    /// before RefreshPanel is called, and it ends with its own RefreshPanel once every file is
    /// read.
    /// </summary>
    public void DeleteSaveFile()       
    {                
        string _path = string.Empty;

        // ResetDataList
        if (currentRef != sdList.Length)
        {
            _path = Application.dataPath + "/../Saves/SaveFile_" + currentRef + ".sav";                        

            // ReadCo only writes slots whose file still exists, so the deleted slot has to be
            // reset here or its old data would stay on the bar.
            sdList[currentRef] = new SaveData();            
        }
        else if(currentRef == sdList.Length)
        {
            _path = Application.dataPath + "/../AutoSaveFile.sav";                                    

            // ReadCo later sets autoSave to null when the file is gone, which is what RefreshPanel
            // tests for the autosave bar.
            autoSave = new SaveData();
        }
        
        // Delete File
        File.Delete(_path);

        // Clear Reference for no saveData button                
        SetNoneSelected();

        // Re-Read
        StartCoroutine("ReadCo");

        // Refresh Data
        RefreshPanel();        
    }

    /// <summary>
    /// The lobby path hands scene loading to the Lobby's LoadLevel coroutine, while the in-game
    /// path uses the tavern's Loader flag and loads the Transition scene directly.
    /// </summary>
    public void LoadSaveFile()
    {
        if(isLobby == true)
        {
            // Blocks clicks on the lobby UI while the level loads.
            GetComponent<Lobby>().busyBlock.blocksRaycasts = true;

            // levelLoadingStarted makes repeated clicks start only one load.
            if (GetComponent<Lobby>().levelLoadingStarted == false)
            {
                GetComponent<Lobby>().levelLoadingStarted = true;

                // An index equal to sgb.Length is the autosave bar.
                if (currentRef != sgb.Length)
                {
                    Global.currentSaveData = sdList[currentRef];
                }
                else if (currentRef == sgb.Length)
                {
                    Global.currentSaveData = autoSave;
                }

                // The level to open comes from the chosen save, not from the lobby.
                Global.levelToLoad = Global.currentSaveData.level;

                if (Global.currentSaveData.isEndlessMode == true)
                {
                    Global.elmc = Global.currentSaveData.endlessModeClass;
                    Global.elmc.isEndlessMode = true;
                }

                GetComponent<Lobby>().StartCoroutine("LoadLevel", "Transition");
            }
        }

        if(isLobby == false)
        {
            if(Global.tavern.GetComponent<Loader>().levelLoadingStarted == false)
            {
                Global.tavern.GetComponent<Loader>().levelLoadingStarted = true;

                // Same mapping as the lobby branch, written here with the literal 8 for the
                // autosave index.
                if (currentRef < 8)
                {
                    Global.currentSaveData = sdList[currentRef];
                }
                else if (currentRef == 8)
                {
                    Global.currentSaveData = autoSave;
                }

                Global.levelToLoad = Global.currentSaveData.level;

                Global.tavern.GetComponent<LoadAnimator>().StartCoroutine("ShowCurtainOnly");

                // Restores normal game speed before the scene switch.
                Time.timeScale = 1f;

                if (Global.currentSaveData.isEndlessMode == true)
                {
                    Global.elmc = Global.currentSaveData.endlessModeClass;
                    Global.elmc.isEndlessMode = true;
                }
                else if (Global.currentSaveData.isEndlessMode == false)
                {
                    // Clears any endless-mode state left over from an earlier run when the chosen
                    // save is not endless.
                    Global.elmc = null;
                }

                UnityEngine.SceneManagement.SceneManager.LoadScene("Transition");
            }
                        
        }

        
    }

    /// <summary>
    /// The delete button exists only in the lobby; the load button follows _bool everywhere.
    /// </summary>
    public void HideBtn(bool _bool)
    {
        if(isLobby == true)
            btnDelete.SetActive(_bool);
        btnLoad.SetActive(_bool);
    }

    /// <summary>
    /// Every other slot bar is unclicked. The autosave bar is unclicked unless _ref is its index.
    /// Buttons show only when the chosen bar has a file. With -1, all bars including the autosave
    /// are unclicked and the buttons keep their current state.
    /// </summary>
    public void SelectBar(int _ref)
    {
        currentRef = _ref;
        for (int i = 0; i < sgb.Length; i++)
        {
            if (i != _ref)
            {
                sgb[i].UnclickBar();
            }
        }

        if (_ref != sdList.Length)
        {
            asgb.UnclickBar();
        }

        if(_ref >= 0)
        {
            if(_ref != sgb.Length)
            {
                if (sgb[_ref].haveSaveFile)
                {
                    HideBtn(true);
                }
                else if (!sgb[_ref].haveSaveFile)
                {
                    HideBtn(false);
                }
            }
            else if(_ref == sgb.Length)
            {
                if(asgb.haveSaveFile) {
                    HideBtn(true);
                }
                else if (!asgb.haveSaveFile)
                {
                    HideBtn(false);
                }
            }
            
        }
    }

    /// <summary>
    /// SelectBar(-1) leaves the buttons untouched, so they are hidden explicitly afterwards.
    /// </summary>
    public void SetNoneSelected()
    {
        currentRef = -1;
        SelectBar(-1);
        HideBtn(false);
    }

    // Use this for initialization
    void Start()
    {
        // Outside the lobby nothing here reads the files at start, so the lists keep their
        // contents until ReadCo is started another way.
        if(isLobby == true)
            StartCoroutine("ReadCo");
    }

    /// <summary>
    /// One file is handled per frame. The numbered files come first, then the autosave, and
    /// RefreshPanel runs at the end with the final state.
    /// </summary>
    public IEnumerator ReadCo()
    {        
        // Read Save File
        DirectoryInfo dir = new DirectoryInfo(Application.dataPath + "/../Saves/");
        // Takes every file in the Saves folder, whatever its name.
        FileInfo[] info = dir.GetFiles("*.*");
        string debugString = string.Empty;
        int saveFileCount = 0;

        foreach (FileInfo f in info)
        {
            saveFileCount++;

            string _path = f.FullName;

            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveLoadManager.SaveDataBinder();
            // When Deserialize throws, the Close inside try is skipped, so the catch closes the
            // stream itself before deleting the file.
            FileStream file = File.Open(_path, FileMode.Open);

            try
            {
                SaveData sd = (SaveData)bf.Deserialize(file);
                file.Close();

                int _refNumber = 0;

                // A name outside the eight listed keeps _refNumber 0 and lands in slot 0.
                switch (f.Name)
                {
                    case "SaveFile_0.sav":                        
                        _refNumber = 0;                        
                        break;                    
                    case "SaveFile_1.sav":
                        _refNumber = 1;
                        break;
                    case "SaveFile_2.sav":
                        _refNumber = 2;
                        break;
                    case "SaveFile_3.sav":
                        _refNumber = 3;
                        break;
                    case "SaveFile_4.sav":
                        _refNumber = 4;
                        break;
                    case "SaveFile_5.sav":
                        _refNumber = 5;
                        break;
                    case "SaveFile_6.sav":
                        _refNumber = 6;
                        break;
                    case "SaveFile_7.sav":
                        _refNumber = 7;
                        break;
                }

                // For example, slots 0 and 3 give "(0)SaveFile_0.sav, (3)SaveFile_3.sav, ".
                debugString += "(" + _refNumber + ")" + f.Name + ", ";


                sdList[_refNumber] = sd;
            }

            catch (Exception ex)
            {
                Debug.Log("Save file is corrupt, deleting. (" + f.Name + ")" + ex);

                file.Close();
                // A file that fails to deserialize is removed from disk, and the player is told
                // through the lobby notification text when a lobby exists.
                File.Delete(_path);

                if (Global.lobby != null)
                {
                    Global.lobby.notificationText.text += "\n" + f.Name + " save file is corrupt and was removed.";
                }
            }
            
            yield return null;

        }

        if (saveFileCount == 0)
            Debug.Log("Zero Save File Found.");
        else if(saveFileCount > 0)
            Debug.Log(debugString);


        // ReadAuto Save File
        if (File.Exists(Application.dataPath + "/../AutoSaveFile.sav"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveLoadManager.SaveDataBinder();
            FileStream file = File.Open(Application.dataPath + "/../AutoSaveFile.sav", FileMode.Open);

            try
            {

                autoSave = (SaveData)bf.Deserialize(file);
                file.Close();
            }

            catch (Exception ex)
            {
                Debug.Log("Autosave file is corrupt, deleting. " + ex);

                string _path = Application.dataPath + "/../AutoSaveFile.sav";

                // A corrupt autosave leaves no autosave, so the bar shows the empty state.
                autoSave = null;

                file.Close();
                File.Delete(_path);

                if (Global.lobby != null)
                {
                    Global.lobby.notificationText.text += "\nAutosave file is corrupt and was removed.";
                }
            }
            

            yield return null;
        }
        else if(!File.Exists(Application.dataPath + "/../AutoSaveFile.sav"))
        {
            // No file also means no autosave. This replaces any SaveData that DeleteSaveFile put
            // here.
            autoSave = null;
        }


        // Check Panel
        RefreshPanel();
    }

}
