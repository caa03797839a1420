/*
 * Sets up endless mode: slider bars take default or random values, and starting copies them into a
 * new EndlessModeClass in Global.elmc with a randomly chosen stage. Start clears Global.elmc, so
 * it stays null until a game is started here. After the lobby fades and curtain, the "Transition"
 * scene is loaded; the stage name is not passed to that load call and is carried only in
 * Global.elmc.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// One endless-mode run's settings, each int filled from one slider.
/// </summary>
[Serializable]
public class EndlessModeClass {
    public int difficulty;
    public int startingGold;
    public int startingReputation;
    public int goalReputation;
    public int startingLoan;
    public int maximumLoan;
    public int inspectionAwards;
    public int groupReservation;
    public int meadQualityLevel;
    public int recipesUnlocked;
    public int recipeLevel;
    public int maxmimumGuests;
    public int earthQuakeFrequency;
    public bool isEndlessMode;

    public string stageName;
}

public class EndlessModePanel : MonoBehaviour {
    public LobbyEModeBar[] bars;
    public int[] defaultValues;
    public string[] availableScenes;
    public Vector2 startingPos;
    public Vector2 gap;

    public Lobby lobby;

    [ContextMenu("Align")]
    public void Align() {
        for (int i=0; i<bars.Length; i++) {
            bars[i].GetComponent<RectTransform>().anchoredPosition = startingPos + gap * i;
        }
    }

    // Use this for initialization
    public void Start() {
        ApplyDefaultValues();
        Global.elmc = null;
    }

    public void ApplyDefaultValues() {
        for (int i = 0; i < bars.Length; i++) {
            // defaultValues is read by the same index, so it must be at least as long as bars.
            bars[i].GetComponent<Slider>().value = defaultValues[i];

            if (bars[i].textNum.Length == 0)
                bars[i].ChangeDynamic(bars[i].GetComponent<Slider>());
            else if (bars[i].textNum.Length > 0)
                bars[i].Change(bars[i].GetComponent<Slider>());
        }
    }

    public void RandomizeValues() {
        for (int i=0; i<bars.Length; i++) {
            Slider s = bars[i].GetComponent<Slider>();

            // The float Range can return maxValue and the cast truncates, so a 0 to 10 slider gets
            // 0 to 9, and 10 only on an exact max draw.
            int rand = (int)UnityEngine.Random.Range(s.minValue, s.maxValue);
            s.value = rand;
        }
    }

    public void StartNewEndlessModeGame() {
        Global.elmc = new EndlessModeClass();

        // Bar order is fixed: bars 0 to 12 map to these fields in turn, so at least 13 bars are
        // needed.
        Global.elmc.difficulty = (int)bars[0].GetComponent<Slider>().value;
        Global.elmc.startingGold = (int)bars[1].GetComponent<Slider>().value;
        Global.elmc.startingReputation = (int)bars[2].GetComponent<Slider>().value;
        Global.elmc.goalReputation = (int)bars[3].GetComponent<Slider>().value;
        Global.elmc.startingLoan = (int)bars[4].GetComponent<Slider>().value;
        Global.elmc.maximumLoan = (int)bars[5].GetComponent<Slider>().value;
        Global.elmc.inspectionAwards = (int)bars[6].GetComponent<Slider>().value;
        Global.elmc.groupReservation = (int)bars[7].GetComponent<Slider>().value;
        Global.elmc.meadQualityLevel = (int)bars[8].GetComponent<Slider>().value;
        Global.elmc.recipesUnlocked = (int)bars[9].GetComponent<Slider>().value;
        Global.elmc.recipeLevel = (int)bars[10].GetComponent<Slider>().value;
        Global.elmc.maxmimumGuests = (int)bars[11].GetComponent<Slider>().value;
        Global.elmc.earthQuakeFrequency = (int)bars[12].GetComponent<Slider>().value;

        // A random level
        int rand = UnityEngine.Random.Range(0, availableScenes.Length);
        // The int Range excludes its upper bound, so rand is a valid index while availableScenes
        // has at least one entry.
        Global.elmc.stageName = availableScenes[rand];
        Global.elmc.isEndlessMode = true;

        StartCoroutine(StartEndlessLevel("Transition"));
    }

    /// <summary>This shows the curtains then fades to black to
    /// start the level. Copied almost directly from Select Scene, 
    /// Lets lobby handle most of the curtain control though.</summary>
    public IEnumerator StartEndlessLevel(string _levelName) {
        StartCoroutine(lobby.FadeMusicAway());
        StartCoroutine(lobby.FadeAmbientAway());

        yield return new WaitForSeconds(1f);

        // The music and ambience fades run alongside; only the curtain is waited on before the
        // scene load begins.
        yield return StartCoroutine(lobby.ShowCurtain());
        yield return new WaitForSeconds(1f);

        AsyncOperation ao = SceneManager.LoadSceneAsync(_levelName);
        while (!ao.isDone)
            yield return null;
    }
}
