/*
 * Runs the startup splash as one coroutine. After 1.5 seconds it looks for a marker file named
 * after currentVersionName beside the data folder. If that marker is absent, it deletes older
 * version markers, settings and save files, then writes the marker. It then requires the Lang and
 * Saves folders: if either is missing it fades in an error panel, waits for ReturnToDesktop, fades
 * out and quits. Otherwise it plays the intro video and loads the Lobby scene once SteamManager
 * reports it is initialised.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using System.IO;
using UnityEngine.SceneManagement;

/// <summary>
/// Serializable data holder with a version string and four integers; the attribute lets Unity's
/// serializer store it.
/// </summary>
[System.Serializable]
public class VersionData {
    public string versionString;
    public int refNum;
    public int data1;
    public int data2;
    public int data3;
}

public class Splash : MonoBehaviour {
    /// <summary>
    /// Set only by ReturnToDesktop; the error branch of SplashCo polls it every frame.
    /// </summary>
    bool clickedDesktop;
    public CanvasGroup gameFileMissingCG;
    public CanvasGroup resolutionWarningCG;
    public string currentVersionName;
    public SplashData sData;
    public VideoPlayer vp;

    private void Awake() {
        Application.targetFrameRate = 60;
        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = false;
    }

    void Start() {
        StartCoroutine( "SplashCo");
    }

    /// <summary>
    /// Releases the wait in SplashCo. It also hides and locks the cursor, undoing the visible,
    /// confined cursor that the error branch turns on.
    /// </summary>
    public void ReturnToDesktop() {
        clickedDesktop=true;
        Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
    }

    public IEnumerator SplashCo() {
        yield return new WaitForSeconds(1.5f);
        // Application.dataPath + "/../" is the folder that contains the data folder. A missing
        // marker triggers removal of older markers, Local.dat, Config.dat, the autosave and save
        // slots 0 to 9. When the marker is present, these files are left alone.
        if(!File.Exists(Application.dataPath + "/../"+currentVersionName+".dat")) {
            for(int a=0;a<sData.previousVersionNames.Count;a++) {
                if(File.Exists(Application.dataPath + "/../"+sData.previousVersionNames[a]+".dat")) {
                    File.Delete(Application.dataPath + "/../"+sData.previousVersionNames[a]+".dat");
                }
            }

            if(File.Exists(Application.dataPath + "/../Local.dat")) {
                File.Delete(Application.dataPath + "/../Local.dat");
            }

            if(File.Exists(Application.dataPath + "/../Config.dat")) {
                File.Delete(Application.dataPath + "/../Config.dat");
            }

            if(File.Exists(Application.dataPath + "/../AutoSaveFile.sav")) {
                File.Delete(Application.dataPath + "/../AutoSaveFile.sav");
            }

            if(File.Exists(Application.dataPath + "/../Saves/SaveFile_0.sav")) {
                File.Delete(Application.dataPath + "/../Saves/SaveFile_0.sav");
            }

            if(File.Exists(Application.dataPath + "/../Saves/SaveFile_1.sav")) {
                File.Delete(Application.dataPath + "/../Saves/SaveFile_1.sav");
            }

            if(File.Exists(Application.dataPath + "/../Saves/SaveFile_2.sav")) {
                File.Delete(Application.dataPath + "/../Saves/SaveFile_2.sav");
            }

            if(File.Exists(Application.dataPath + "/../Saves/SaveFile_3.sav")) {
                File.Delete(Application.dataPath + "/../Saves/SaveFile_3.sav");
            }

            if(File.Exists(Application.dataPath + "/../Saves/SaveFile_4.sav")) {
                File.Delete(Application.dataPath + "/../Saves/SaveFile_4.sav");
            }

            if(File.Exists(Application.dataPath + "/../Saves/SaveFile_5.sav")) {
                File.Delete(Application.dataPath + "/../Saves/SaveFile_5.sav");
            }

            if(File.Exists(Application.dataPath + "/../Saves/SaveFile_6.sav")) {
                File.Delete(Application.dataPath + "/../Saves/SaveFile_6.sav");
            }

            if(File.Exists(Application.dataPath + "/../Saves/SaveFile_7.sav")) {
                File.Delete(Application.dataPath + "/../Saves/SaveFile_7.sav");
            }

            if(File.Exists(Application.dataPath + "/../Saves/SaveFile_8.sav")) {
                File.Delete(Application.dataPath + "/../Saves/SaveFile_8.sav");
            }

            if(File.Exists(Application.dataPath + "/../Saves/SaveFile_9.sav")) {
                File.Delete(Application.dataPath + "/../Saves/SaveFile_9.sav");
            }
        }
        // Created on every run, so the next launch with the same version skips the cleanup; Close
        // releases the handle that File.Create returns.
        File.Create(Application.dataPath + "/../"+currentVersionName+".dat").Close();

        bool fileCheck = true;

        if(!Directory.Exists(Application.dataPath + "/../Lang")) {
			fileCheck = false;
		}

        if(!Directory.Exists(Application.dataPath + "/../Saves")) {
            fileCheck = false;
        }

        if(!fileCheck) {
            // Alpha rises by each frame's deltaTime, so the fade takes about one second; it is
            // then set to exactly 1 because the loop stops just below it.
            for(float i=0f;i<1f;i+=Time.deltaTime) {
                gameFileMissingCG.alpha = i;
                yield return null;
            }
            gameFileMissingCG.alpha = 1f;
            gameFileMissingCG.interactable = true;
            gameFileMissingCG.blocksRaycasts = true;
            Cursor.visible = true;
			Cursor.lockState = CursorLockMode.Confined;
            yield return null;
            while(!clickedDesktop) {
                yield return null;
            }
            gameFileMissingCG.interactable = false;
            gameFileMissingCG.blocksRaycasts = false;
            for(float i=1f;i>0f;i-=Time.deltaTime) {
                gameFileMissingCG.alpha = i;
                yield return null;
            }
            gameFileMissingCG.alpha = 0f;

            Application.Quit();
        } else if(fileCheck) {
            vp.Play();

            // The one-second wait before polling isPlaying gives playback time to start, so the
            // loop does not exit before the video has begun.
            yield return new WaitForSeconds(1f);

            while(vp.isPlaying) {
                yield return null;
            }

            // If Steam is not initialised, the coroutine yields forever, so the splash scene stays
            // on screen and no scene is loaded.
            if(SteamManager.Initialized) {
                SceneManager.LoadScene("Lobby");
            }else if(!SteamManager.Initialized) {
                while(true) {
                    yield return null;
                }
            }
        }
    }
}
