/*
 * Fills a popup with research progress read from Global.research, then fades it in and keeps its
 * staff-training list current. ShowBubble writes the texts and bars once and starts two
 * coroutines. The first is a fade-in animation; the second is a loop that every 0.4 seconds
 * collects staff with trainForPerk set and updates the training boxes. HideBubble stops both
 * coroutines and makes the popup transparent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class ResearchBubble : MonoBehaviour
{
    public Text meadText;
    public Image meadBar;
    public Text recipeText;
    public Image recipeBar;
    public Text improvementText;
    public Image improvementBar;
    public CanvasGroup cg;
    public TrainingBox[] trainingBox;

    public List<AI_staff> trainingStaff = new List<AI_staff>();

    public void ShowBubble()
    {
        meadText.text = "Mead Quality: " + Global.research.meadQuality.ToString("F0") + "%";
        meadBar.fillAmount = Global.research.meadQuality / 100f;

        // Example: currentRecipeNew 45 against nextRecipeNew 100 shows "45%" and a bar at 0.45.
        recipeText.text = "Next New Recipe: " + ((100.0f * Global.research.currentRecipeNew) / Global.research.nextRecipeNew).ToString("F0") + "%";
        recipeBar.fillAmount = Global.research.currentRecipeNew / Global.research.nextRecipeNew;

        improvementText.text = "Existing Recipe Improvement: " + ((100.0f * Global.research.currentRecipeImprovement) / Global.research.nextRecipeImprovement).ToString("F0") + "%";
        improvementBar.fillAmount = Global.research.currentRecipeImprovement / Global.research.nextRecipeImprovement;

        StartCoroutine("BubbleAnim");
        StartCoroutine("UpdateTrainingStaff");
    }

    /// <summary>
    /// Begins at the group's current alpha, so a partly visible bubble continues from where it is.
    /// Starting from 0, the loop runs about 0.45 seconds of unscaled time after the 0.2-second
    /// delay, and alpha is then forced to exactly 1.
    /// </summary>
    public IEnumerator BubbleAnim()
    {
        yield return new WaitForSecondsRealtime(0.2f);
        float start = cg.alpha;

        for (float i = start; i < 1.0f; i += Time.unscaledDeltaTime * 2.2f)
        {
            cg.transform.localScale = Vector3.one * Global.panel.showCurve.Evaluate(i);
            cg.alpha = Global.panel.alphaCurve.Evaluate(i);
            yield return null;
        }
        cg.alpha = 1.0f;
    }

    /// <summary>
    /// numberOfBoxToShow starts at 0, so the first pass rebuilds the boxes whenever any staff
    /// member is training.
    /// </summary>
    public IEnumerator UpdateTrainingStaff()
    {
        int numberOfBoxToShow = 0;

        trainingStaff.Clear();

        while (true)
        {
            trainingStaff.Clear();

            for (int i = 0; i < Global.staff.staffList.Count; i++)
            {
                if (Global.staff.staffList[i] != null && Global.staff.staffList[i].ais.trainForPerk)
                {
                    trainingStaff.Add(Global.staff.staffList[i].ais);
                }
            }

            bool shouldRecompile = false;

            // First time?
            if (numberOfBoxToShow != trainingStaff.Count)
            {
                shouldRecompile = true;
            }

            numberOfBoxToShow = trainingStaff.Count;

            // Boxes are fully set up only when the count of training staff changes; otherwise only
            // the remaining time is refreshed. Staff beyond trainingBox.Length get no box.
            if (shouldRecompile)
            {
                // Now recompile!
                for (int i = 0; i < trainingBox.Length; i ++)
                {
                    if (i < numberOfBoxToShow)
                    {
                        trainingBox[i].SetTrainingBox(trainingStaff[i].perkToTrain, trainingStaff[i].staffRef);
                        trainingBox[i].UpdateTimeRemaining(trainingStaff[i].trainingRemaining, Global.staff.staffPerkData.perks[trainingStaff[i].perkToTrain].trainTime);
                    }
                    else if (i >= numberOfBoxToShow)
                    {
                        trainingBox[i].HideTrainingBox();
                    }
                }
            }
            else if (!shouldRecompile)
            {
                for (int i = 0; i < trainingBox.Length; i++)
                {
                    if (i < numberOfBoxToShow)
                    {
                        trainingBox[i].UpdateTimeRemaining(trainingStaff[i].trainingRemaining, Global.staff.staffPerkData.perks[trainingStaff[i].perkToTrain].trainTime);
                    }
                    else if (i >= numberOfBoxToShow)
                    {
                        trainingBox[i].HideTrainingBox();
                    }
                }
            }

            // Uses scaled time, so polling pauses while Time.timeScale is 0, unlike the fade
            // above.
            yield return new WaitForSeconds(0.4f);
        }
    }

    /// <summary>
    /// Setting alpha to 0 makes the next BubbleAnim run a full fade from transparent.
    /// </summary>
    public void HideBubble()
    {
        StopAllCoroutines();
        cg.alpha = 0;
    }
}
