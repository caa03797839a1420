/*
 * Shows one save slot row in the save or load list. A slot is either filled, with title, date and
 * a colour for existing saves, or empty, with its alternate text object and colour. A warning
 * image appears when the save's compVersion differs from Global.compVersion. Clicking passes
 * _barRef to the SaveLoadPrompt, which asks for a name on empty slots and confirms an overwrite on
 * filled ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveGameBar : MonoBehaviour
{
    public Text saveGameTitle;
    public Text saveGameDate;

    public Color haveSaveGameColor;
    public Color noSaveGameColor;
    public Color selectedSaveGameColor;

    public Image colorBar;
    public SaveData currentSD;
    public Image warningImg;

    public GameObject[] textObj;
    public bool isSavebar;
    public bool haveSaveFile;

    public SaveLoadManager slm;
    public SaveLoadPrompt slp;

    public int _barRef;
    /// <summary>
    /// textObj[0] is the filled-slot text and textObj[1] the empty-slot text; both entries must
    /// exist.
    /// </summary>
    public void SetSaveGameFile(SaveData _incoming)
    {
        currentSD = _incoming;
        saveGameTitle.text = currentSD.saveName;
        saveGameDate.text = currentSD.dateSaved;
        colorBar.color = haveSaveGameColor;
        textObj[0].SetActive(true);
        textObj[1].SetActive(false);
        haveSaveFile = true;
        if(string.Equals(currentSD.compVersion, Global.compVersion))
        {
            warningImg.enabled = false;
        }
        else if(!string.Equals(currentSD.compVersion, Global.compVersion))
        {
            warningImg.enabled = true;
        }
    }

    /// <summary>
    /// Reapplies the filled look from the stored currentSD, so an earlier SetSaveGameFile(SaveData)
    /// call must have set it.
    /// </summary>
    public void SetSaveGameFile()
    {
        colorBar.color = haveSaveGameColor;
        textObj[0].SetActive(true);
        textObj[1].SetActive(false);
        haveSaveFile = true;
        if (string.Equals(currentSD.compVersion, Global.compVersion))
        {
            warningImg.enabled = false;
        }
        else if (!string.Equals(currentSD.compVersion, Global.compVersion))
        {
            warningImg.enabled = true;
        }
    }

    public void SetNoSaveGameFile()
    {
        colorBar.color = noSaveGameColor;
        textObj[0].SetActive(false);
        textObj[1].SetActive(true);
        haveSaveFile = false;
        warningImg.enabled = false;
    }

    /// <summary>
    /// Only load bars, where isSavebar is false, show the selected colour.
    /// </summary>
    public void ClickBar()
    {
        if(!isSavebar)
        {
            colorBar.color = selectedSaveGameColor;
        }
    }

    /// <summary>
    /// Restores the filled or empty look after a selection.
    /// </summary>
    public void UnclickBar()
    {
        if (haveSaveFile)
        {
            SetSaveGameFile();
        }
        else if (!haveSaveFile)
        {
            SetNoSaveGameFile();
        }
    }

    /// <summary>
    /// The coroutine is chosen by name and receives this bar's index.
    /// </summary>
    public void SaveGamebarClick()
    {
        if(!haveSaveFile)
        {
            slp.StartCoroutine("ShowSaveNameCG", _barRef);
        }
        else if (haveSaveFile)
        {
            slp.StartCoroutine("ShowOverwriteCG", _barRef);
        }
    }
}
