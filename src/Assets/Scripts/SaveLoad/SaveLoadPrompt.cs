/*
 * Drives the save and load slot screens. ReadCo deserializes every file in the Saves folder beside
 * the data path into sdList, using the slot number in its file name, and then fills the save or
 * load bars. The name-entry and overwrite panels run as coroutines that slide in and then wait
 * until GoBack raises the shared goBack flag. The slot a panel was opened for is kept in
 * currentRef until SaveGameNow or OverwriteSaveGameNow writes through slm. Each save closes the
 * panel, clears currentRef and re-reads all files so the bars show the new data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable record of one placed furniture piece: a reference number with position and rotation
/// held as plain float arrays.
/// </summary>
[System.Serializable]
public class FurnitureData
{
    public int furnitureRef;
    public float[] furniturePos;
    public float[] furnitureRot;
}

/// <summary>
/// Serializable record of one item, holding its reference, use count, transform as float arrays,
/// extra data, hit points and repair count.
/// </summary>
[System.Serializable]
public class ItemData
{
    public int itemRef;
    public int itemUsed;
    public float[] itemPos;
    public float[] itemRot;
    public int itemAddData;

    public float itemHp;
    public float itemMaxHp;

    public int numRepair;
}

/// <summary>
/// Serializable record of a recipe icon's position and its recipe level.
/// </summary>
[System.Serializable]
public class RecipeIconData
{
    public float[] riPos;
    public int recipeLevel;
}

/// <summary>
/// Serializable record of one mail: shared header and body strings, plus the per-type fields
/// grouped under the comments below.
/// </summary>
[System.Serializable]
public class MailData
{
    public int mailType;
    public bool haveRead;
    public bool haveBeenTrashed;
    public string fromString;
    public string titleString;
    public string dateString;
    public string mainString;
    public string secondaryString;
    public string yesString;
    public string noString;
    public int intAmount;

    // Emergency
    public Emergency emergency;
    // Scam
    public int scam;
    // Magazine
    public int magazine;
    public int magVol;
    // R_Letter
    public int rLetterType;
    public int rRecipe;
    public int rLevel;
}

public class SaveLoadPrompt : MonoBehaviour
{
    public SaveLoadManager slm;

    public SaveGameBar[] sgb;
    public SaveGameBar[] lgb;
    /// <summary>
    /// Eight slots, indexed the same way as the SaveFile_0 to SaveFile_7 names matched in ReadCo;
    /// lgb and sgb are indexed in parallel, so each needs at least this many bars.
    /// </summary>
    public SaveData[] sdList = new SaveData[8];
    /// <summary>
    /// Set only at the end of ReadCo; until then both Refresh methods do nothing.
    /// </summary>
    private bool saveFileRead;

    /// <summary>
    /// Slot chosen by the last Show coroutine; -1 means none is pending.
    /// </summary>
    public int currentRef = -1;

    public RectTransform saveNameRT;
    public RectTransform overwriteRT;
    public CanvasGroup saveNameCG;
    public CanvasGroup overwriteCG;
    /// <summary>
    /// Shared by both panels, so one GoBack call releases whichever panel is waiting.
    /// </summary>
    private bool goBack;
    public InputField inputFieldObj;

    static Dictionary<string, int> vm;

    /// <summary>
    /// Shows each slot with a saved name as a filled load bar and every other slot as empty.
    /// </summary>
    public void RefreshLoadPanel() // Called by settings
    {
        if (saveFileRead)
        {
            for (int i = 0; i < sdList.Length; i++)
            {
                if (!string.IsNullOrEmpty(sdList[i].saveName))
                {
                    lgb[i].SetSaveGameFile(sdList[i]);
                }
                else if (string.IsNullOrEmpty(sdList[i].saveName))
                {
                    lgb[i].SetNoSaveGameFile();
                }
            }
        }
    }
    public void RefreshSavePanel() // Called by settings
    {
        if (saveFileRead)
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
        }
    }
    /// <summary>
    /// Loads every save file synchronously in one frame, then refreshes the save panel when
    /// _savePrompt is true and the load panel otherwise.
    /// </summary>
    public IEnumerator ReadCo(bool _savePrompt)
    {
        var dir = new System.IO.DirectoryInfo(Application.dataPath + "/../Saves/");
        System.IO.FileInfo[] info = dir.GetFiles("*.*");

        string debugString = string.Empty;

        int saveFileCount = 0;
        foreach (System.IO.FileInfo f in info)
        {
            saveFileCount++;
            string path = f.FullName;

            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // The binder from SaveLoadManager decides how serialized type names are resolved into
            // types while deserializing.
            bf.Binder = new SaveLoadManager.SaveDataBinder();
            var file = System.IO.File.Open(path, System.IO.FileMode.Open);

            SaveData sd = (SaveData)bf.Deserialize(file);

            int num = 0;
            // Maps the eight known file names to slots; for example SaveFile_3.sav is stored in
            // sdList[3].
            switch (f.Name)
            {
                case "SaveFile_0.sav":
                    num = 0;
                    break;
                case "SaveFile_1.sav":
                    num = 1;
                    break;
                case "SaveFile_2.sav":
                    num = 2;
                    break;
                case "SaveFile_3.sav":
                    num = 3;
                    break;
                case "SaveFile_4.sav":
                    num = 4;
                    break;
                case "SaveFile_5.sav":
                    num = 5;
                    break;
                case "SaveFile_6.sav":
                    num = 6;
                    break;
                case "SaveFile_7.sav":
                    num = 7;
                    break;
            }

            debugString += "(" + num + ")" + f.Name + ", ";

            sdList[num] = sd;


            file.Close();
        }
        // Marked as read even when the folder had no files, so the panels still refresh and show
        // every slot that has no name as empty.
        saveFileRead = true;
        if (saveFileCount == 0)
        {
            Debug.Log("Zero Save File Found.");
        }
        else if (saveFileCount > 0)
        {
            Debug.Log(debugString);
        }

        if (_savePrompt)
        {
            RefreshSavePanel();
        }
        else if (!_savePrompt)
        {
            RefreshLoadPanel();
        }

        yield return null;
    }
    /// <summary>
    /// Slides the name-entry panel in over about half a second of unscaled time, so it also moves
    /// while the game is paused, then waits for GoBack and slides it out again.
    /// </summary>
    public IEnumerator ShowSaveNameCG(int _ref)
    {
        currentRef = _ref;
        yield return null;
        // The flag is cleared only after the one-frame wait, so the panel waits for a GoBack call
        // made from this point on.
        goBack = false;

        saveNameCG.alpha = 1f;
        saveNameCG.blocksRaycasts = true;

        for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime * 2f)
        {
            saveNameRT.anchoredPosition = Vector2.Lerp(Global.inGameMenu.topVector[4], Vector2.zero, i);
            yield return null;
        }
        saveNameRT.anchoredPosition = Vector2.zero;

        saveNameCG.interactable = true;
        // Focuses the input field so the player can type a name at once.
        inputFieldObj.Select();

        while (!goBack)
        {
            yield return null;
        }
        saveNameCG.interactable = false;

        for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime * 2f)
        {
            saveNameRT.anchoredPosition = Vector2.Lerp(Vector2.zero, Global.inGameMenu.topVector[4], i);
            yield return null;
        }
        // Snaps to the exact end point, because the loop stops before i reaches 1.
        saveNameRT.anchoredPosition = Global.inGameMenu.topVector[4];

        saveNameCG.alpha = 0f;
        saveNameCG.blocksRaycasts = false;
    }
    /// <summary>
    /// Same slide in, wait and slide out sequence as the name panel, but with no input field to
    /// focus.
    /// </summary>
    public IEnumerator ShowOverwriteCG(int _ref)
    {
        currentRef = _ref;
        yield return null;
        goBack = false;

        overwriteCG.alpha = 1f;
        overwriteCG.blocksRaycasts = true;

        for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime * 2f)
        {
            overwriteRT.anchoredPosition = Vector2.Lerp(Global.inGameMenu.topVector[4], Vector2.zero, i);
            yield return null;
        }
        overwriteRT.anchoredPosition = Vector2.zero;

        overwriteCG.interactable = true;

        while (!goBack)
        {
            yield return null;
        }
        overwriteCG.interactable = false;

        for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime * 2f)
        {
            overwriteRT.anchoredPosition = Vector2.Lerp(Vector2.zero, Global.inGameMenu.topVector[4], i);
            yield return null;
        }
        overwriteRT.anchoredPosition = Global.inGameMenu.topVector[4];

        overwriteCG.alpha = 0f;
        overwriteCG.blocksRaycasts = false;
    }

    /// <summary>
    /// Also empties the name field, so the next time the panel opens it starts blank.
    /// </summary>
    public void GoBack()
    {
        inputFieldObj.text = string.Empty;
        goBack = true;
    }

    /// <summary>
    /// Ignores an empty name; otherwise saves to the slot kept in currentRef.
    /// </summary>
    public void SaveGameNow(InputField _if) // called by input field
    {
        if (!string.IsNullOrEmpty(_if.text))
        {
            int saveNum = currentRef;
            slm.SaveGame(_if.text, saveNum);

            _if.text = string.Empty;
            GoBack();
            currentRef = -1;
            // Starts ReadCo by name with true, so the save panel is rebuilt from the files just
            // written.
            StartCoroutine("ReadCo", true);
        }
    }
    /// <summary>
    /// Keeps the slot's existing save name and writes over it; currentRef must hold a valid slot,
    /// because -1 would index outside sgb.
    /// </summary>
    public void OverwriteSaveGameNow() // called by button
    {
        int saveNum = currentRef;
        slm.SaveGame(sgb[saveNum].currentSD.saveName, saveNum);

        GoBack();
        currentRef = -1;
        StartCoroutine("ReadCo", true);
    }

}
