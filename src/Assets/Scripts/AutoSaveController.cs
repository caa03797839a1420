/*
 * Saves the game on a timer set in the options. Refresh restarts the Thread coroutine. Thread
 * waits the set number of minutes, then checks every two frames until no panel, tutorial, menu,
 * naming prompt or mid-game report is active. It then calls AutoSave and shows a timestamp for
 * four seconds. AutoSave asks the SaveLoadManager to save and, if that succeeds, also writes its
 * sd data with BinaryFormatter to AutoSaveFile.sav in the folder above the data path.
 */
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

public class AutoSaveController : MonoBehaviour
{
	public Text saveReportLog;

	public SaveLoadManager slm;

	private void Awake()
	{
		Global.autoSaveController = this;
	}

	public void Refresh()
	{
		// Stops any earlier loop, so changing the option never leaves two save timers running.
		StopAllCoroutines();
		StartCoroutine("Thread");
	}

	public IEnumerator Thread()
	{
		yield return null;
		float saveInterval = 0f;
		if (!Global.optionFed)
		{
			Debug.Log("Prob");
		}
		// A setting of 0 disables auto-save; otherwise the value is in minutes, so 5 waits 300
		// seconds between saves.
		if (Global.options.autoSave != 0)
		{
			while (true)
			{
				// Recomputed on every cycle, but a change in the setting only takes effect after
				// the current wait ends unless Refresh is called.
				saveInterval = 60f * (float)Global.options.autoSave;
				yield return new WaitForSeconds(saveInterval);
				yield return null;
				bool coastIsClear = false;
				while (!coastIsClear)
				{
					coastIsClear = true;
					if (Global.panel.somePanelIsOn)
					{
						coastIsClear = false;
					}
					if (Global.tutorialController.midTutorial)
					{
						coastIsClear = false;
					}
					if (Global.panel.blueprintPanelOn)
					{
						coastIsClear = false;
					}
					if (Global.panel.itemPlacerPanelOn)
					{
						coastIsClear = false;
					}
					if (Global.inGameMenu.menuIsOn)
					{
						coastIsClear = false;
					}
					if (Global.tavern.nameSettingNow)
					{
						coastIsClear = false;
					}
					if (Global.midGameReport.isMidReporting)
					{
						coastIsClear = false;
					}
					yield return null;
					yield return null;
				}
				AutoSave();
				yield return null;
				saveReportLog.text = "Auto saved game: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
				yield return new WaitForSeconds(4f);
				saveReportLog.text = string.Empty;
				yield return null;
			}
		}
	}

	public void AutoSave()
	{
		string path = Application.dataPath + "/../AutoSaveFile.sav";
		string fileName = "Auto Save - " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
		if (slm.Save(fileName))
		{
			System.IO.FileStream stream = System.IO.File.Create(path);
			new BinaryFormatter().Serialize(stream, slm.sd);
			stream.Close();
		}
	}
}
