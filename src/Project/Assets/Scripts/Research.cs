/*
 * Holds the research state (mead quality, the recipe-improvement and new-recipe progress meters,
 * potion stock and recipe levels) and draws it on the research panel. Awake publishes the instance
 * as Global.research, and the barrel, oven and bubble scripts reach it through that field. A new
 * game fills the state from the Level object through GameStart, and a loaded game fills it from
 * Global.currentSaveData through LoadGameStart; both then call RefreshPanel. Oven work enters
 * through AddOvenResearchPower, which splits points between the two meters. When a meter fills, it
 * either levels up a random recipe or unlocks the next locked one, and each outcome posts a mail.
 * Barrel work raises mead quality through AddMeadImprove.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class Research : MonoBehaviour
{
    [Header("[Top Panel] ====================================================================================================")]
    public string[] nextMenuTitle;
    public string[] nextMenuContent;
    public string[] improveMenuTitle;
    public string[] improveMenuContent;
    
    /// <summary>
    /// Recipe indices line up with Level.recipes and with the saved recipeArr, and mails refer to
    /// recipes by this index.
    /// </summary>
    public RecipeBox[] recipes;
    public GameObject[] recipeObj;

    public int[] tradedAvail;
    public float meadQuality;
    public Image meadBar;
    public Text meadText;

    
    [Header("[Mid Panel] ====================================================================================================")]
    public TradeBarController[] tradeBars;

    public Sprite[] recipeIcon;

    public GameObject availableTOText;
    public GameObject noAvailableTOText;
    public GameObject noAmdinOfficeText;

    [Header("[Bottom Panel] ====================================================================================================")]
    public Slider recipeSlider;
    /// <summary>
    /// Percentage from 0 to 100 of oven research that goes to improving existing recipes; the
    /// remainder goes to new recipes.
    /// </summary>
    public int impNewProportion = 50;
    public float currentRecipeImprovement;
    public float currentRecipeNew;
    /// <summary>
    /// Thresholds for the two meters; ReflectBar and the bubble show current divided by next as the
    /// fill fraction.
    /// </summary>
    public float nextRecipeImprovement = 100;
    public float nextRecipeNew = 100;
    public Material redMat;
    public Material blueMat;
    public Text propText;
    public Image impRecipeBar;
    public Image newRecipeBar;
    public Text numOfResearchers;

    public int bluePotion = 0;
    public int redPotion = 0;
    #region for healthpotion bottle animation effect
    public Image redFill;
    public Image blueFill;
    public Text redPotionText;
    public Text bluePotionText;
    public Animator blueAnim;
    public Animator redAnim;

    public RectTransform redLiner;
    public RectTransform blueLiner;
    public Image sliderFill;
    #endregion
    [HideInInspector]
    public int numOfActiveResearchers;

    [Header("[High Res Food Icons] ====================================================================================================")]
    public Sprite[] foodHD;
    private void Awake()
    {
        Global.research = this;
    }

    public void GameStart()
    {
        ReadFromLevelConfig();
        RefreshPanel();
    }

    /// <summary>
    /// The saved recipeArr and tradedRecipeArr are read by the lengths of recipes and tradedAvail,
    /// so the saved arrays must be at least that long. Saved trade offers are appended to the list
    /// already held in Global.competition rather than replacing it.
    /// </summary>
    private void LoadGameStart()
    {
        impNewProportion = Global.currentSaveData.impNewProportion;
        currentRecipeImprovement = Global.currentSaveData.currentRecipeImprovement;
        currentRecipeNew = Global.currentSaveData.currentRecipeNew;
        nextRecipeImprovement = Global.currentSaveData.nextRecipeImprovement;
        nextRecipeNew = Global.currentSaveData.nextRecipeNew;

        meadQuality = Global.currentSaveData.meadQuality;

        redPotion = Global.currentSaveData.redPotion;
        bluePotion = Global.currentSaveData.bluePotion;

        for (int i = 0; i < recipes.Length; i ++)
        {
            RecipeIconData _tempData = Global.currentSaveData.recipeArr[i];

            recipes[i].level = _tempData.recipeLevel;
            recipes[i].GetComponent<RectTransform>().anchoredPosition3D = Loader.ConvertFToV3(_tempData.riPos);
        }

        for (int i = 0; i < tradedAvail.Length; i++)
        {
            tradedAvail[i] = Global.currentSaveData.tradedRecipeArr[i];
        }

        for (int i = 0; i < Global.currentSaveData.tradeOfferArr.Length; i ++)
        {
            Global.competition.currentTradeOffers.Add(Global.currentSaveData.tradeOfferArr[i]);
        }    

        RefreshPanel();
    }

    private void ReadFromLevelConfig()
    {
        // Needs a scene object tagged "Level". Each recipe's starting level comes from the entry
        // with the same index in Level.recipes.
        Level _level = GameObject.FindGameObjectWithTag("Level").GetComponent<Level>();

        for (int i = 0; i < recipes.Length; i ++)
        {
            recipes[i].level = _level.recipes[i];
        }

        // Set mead quality
        meadQuality = _level.startingMeadLevel;
    }

    /// <summary>
    /// 0 selects blue and 1 selects red; any other value does nothing. With an empty stock, only
    /// the refusal sound plays.
    /// </summary>
    public void ConsumePotion(int _num)
    {
        if (_num == 0) // blue
        {
            if (bluePotion == 0)
            {
                Global.uiSound.PlayPotionClickNo();
            }
            else if (bluePotion > 0)
            {
                Global.uiSound.PlayPotionClick();
                bluePotion--;
                blueAnim.SetTrigger("Play");
                Global.buffController.StartBlueBuff();
                ReflectPotions();
            }
        }
        else if (_num == 1) // red
        {
            if (redPotion == 0)
            {
                Global.uiSound.PlayPotionClickNo();
            }
            else if (redPotion > 0)
            {
                Global.uiSound.PlayPotionClick();
                redPotion--;
                redAnim.SetTrigger("Play");
                Global.buffController.StartRedBuff();
                ReflectPotions();
            }
        }
    }

    public void ReflectPotions()
    {
        redPotionText.text = redPotion.ToString();
        bluePotionText.text = bluePotion.ToString();
    }

    public void RefreshPanel()
    {
        ReflectTradeOffers();
        // Puts the slider back to the current proportion before the redraw steps below run.
        recipeSlider.value = impNewProportion * 1.0f;
        ReflectSlider();
        ReflectBar();
        ReflectMeadBar();
        ReflectPotions();
        UpdateRecipe();
    }

    /// <summary>
    /// Offers fill the bars from the first bar onward, and any bars left over are hidden, so the
    /// offer count must not exceed tradeBars.Length.
    /// </summary>
    private void ReflectTradeOffers()
    {
        int numOfOffer = Global.competition.currentTradeOffers.Count;

        for (int i = 0; i < numOfOffer; i++)
        {
            tradeBars[i].SetBar(Global.competition.currentTradeOffers[i]);
        }

        for (int i = numOfOffer; i < tradeBars.Length; i ++)
        {
            tradeBars[i].HideBar();
        }

        if (numOfOffer == 0)
        {
            availableTOText.SetActive(false);
            noAvailableTOText.SetActive(true);
        }
        else if (numOfOffer > 0)
        {
            availableTOText.SetActive(true);
            noAvailableTOText.SetActive(false);
        }
    }

    private void ReflectBar()
    {
        impRecipeBar.fillAmount = currentRecipeImprovement / nextRecipeImprovement;
        newRecipeBar.fillAmount = currentRecipeNew / nextRecipeNew;
    }

    /// <summary>
    /// Example with impNewProportion 30: the red fill is 0.3, so the red liner sits at 150*0.3+5 =
    /// 50; the blue fill is 0.7, so the blue liner sits at 110; the text reads "70 : 30", with the
    /// new-recipe share first.
    /// </summary>
    private void ReflectSlider()
    {
        redFill.fillAmount = impNewProportion / 100.0f;
        redLiner.anchoredPosition = new Vector2(0.0f, 150.0f * redFill.fillAmount + 5.0f);

        sliderFill.fillAmount = impNewProportion / 100.0f;

        blueFill.fillAmount = 1.0f - impNewProportion / 100.0f;
        blueLiner.anchoredPosition = new Vector2(0.0f, 150.0f * blueFill.fillAmount + 5.0f);

        propText.text = (100 - impNewProportion).ToString("F0") + " : " + impNewProportion.ToString("F0");
    }

    /// <summary>
    /// The float slider value is truncated to an int, so 49.9 becomes 49.
    /// </summary>
    public void SetProportion(Slider _s)
    {
        impNewProportion = (int)_s.value;
        ReflectSlider();
    }

    /// <summary>
    /// Each meter resets to 0 when it reaches its threshold, so any surplus is discarded and at
    /// most one upgrade of each kind happens per call.
    /// </summary>
    private void CheckUpgrade()
    {
        if (currentRecipeImprovement >= nextRecipeImprovement)
        {
            currentRecipeImprovement = 0;
            ImproveRandom();
        }

        if (currentRecipeNew >= nextRecipeNew)
        {
            currentRecipeNew = 0;
            UnlockNext();
        }
    }

    public void AddBarrelResearchPower(float _amount)
    {
    }

    /// <summary>
    /// Unlocks the first level-0 recipe in array order and stops there. The random title index is
    /// reused for the content, so nextMenuContent needs at least as many entries as nextMenuTitle,
    /// and each content string takes the recipe name as {0}.
    /// </summary>
    private void UnlockNext()
    {
        bool _toggle = false;

        for (int i = 0; i < recipes.Length; i++)
        {
            if (recipes[i].level == 0)
            {
                recipes[i].Unlock();


                // Send mail
                Mail _mail = new Mail();
                _mail.type = Mail.Type.Recipe;
                int _ran = Random.Range(0, nextMenuTitle.Length);
                _mail.titleString = nextMenuTitle[_ran];
                _mail.dateString = Global.date._exactDate.tipText;
                _mail.fromString = "The Research Team";
                _mail.mainString = string.Format(nextMenuContent[_ran], recipes[i].rName);
                _mail.rLetterType = 1;
                _mail.rRecipe = i;

                Global.mailController.AddMail(_mail);

                if (Application.isEditor)
                    Debug.Log("Next");
                _toggle = true;
                break;
            }
        }

        // None
        if (!_toggle)
        {
            Mail _mail = new Mail();
            _mail.type = Mail.Type.Recipe;
            _mail.titleString = "No more new menus to develop";
            _mail.dateString = Global.date._exactDate.tipText;
            _mail.fromString = "The Research Team";
            _mail.mainString = "We are informing you in writing that we have failed to develop new menu this time. We will continue to work on one, but we fear that we have opened every door that we possibly can.";
            _mail.rLetterType = 0;

            Global.mailController.AddMail(_mail);
        }
    }

    private void ImproveRandom()
    {
        // Candidates are unlocked recipes below the level cap of 3, which means levels 1 and 2.
        List<int> list = new List<int>();

        for (int i = 0; i < recipes.Length; i ++)
        {
            if (recipes[i].level != 0 && recipes[i].level < 3) //max lv 3
            {
                list.Add(i);
            }
        }

        if (list.Count == 0)
        {
            // Send mail
            Mail _mail = new Mail();
            _mail.type = Mail.Type.Recipe;
            _mail.titleString = "Nothing to improve";
            _mail.dateString = Global.date._exactDate.tipText; 
            _mail.fromString = "The Research Department";
            _mail.mainString = "Unfortunately, we were not able to make a breakthrough this time and were not able to make any improvements to our menu. We fear that we have reached our limit within the existing menu and perhaps it is time to work on a new menu.";
            _mail.rLetterType = 0;

            Global.mailController.AddMail(_mail);
        }
        else if (list.Count != 0)
        {
            // Picks one candidate at random with equal odds; Random.Range with int bounds excludes
            // the upper bound.
            int _chosenInt = Random.Range(0, list.Count);

            recipes[list[_chosenInt]].LevelUp();

            Mail _mail = new Mail();
            _mail.type = Mail.Type.Recipe;

            int _ran = Random.Range(0, improveMenuTitle.Length);
            _mail.titleString = improveMenuTitle[_ran];
            _mail.dateString = Global.date._exactDate.tipText; 
            _mail.fromString = "The Research Department";
            _mail.mainString = string.Format(improveMenuContent[_ran], recipes[list[_chosenInt]].rName);
            // The old level shown in the mail is derived as the new level minus one.
            _mail.mainString += "\n\n" + recipes[list[_chosenInt]].rName + " Lv" + (recipes[list[_chosenInt]].level - 1).ToString() + " upgraded to Lv" + recipes[list[_chosenInt]].level.ToString();
            _mail.rLetterType = 2;
            _mail.rRecipe = list[_chosenInt];
            _mail.rLevel = recipes[list[_chosenInt]].level;

            Global.mailController.AddMail(_mail);

            // Checked after every successful upgrade, so the milestone call can repeat on later
            // upgrades.
            if (CheckIfNoMoreResearch())
            {
                if (Global.mileStone != null)
                {
                    Global.mileStone.Unlock_Meat();
                }
            }                       
        }        
    }

    /// <summary>
    /// Returns true only when every recipe is at level 2 or higher, and also returns true for an
    /// empty array.
    /// </summary>
    public bool CheckIfNoMoreResearch()
    {
        bool _toggle = true;

        for (int i = 0; i < recipes.Length; i++)
        {
            if (recipes[i].level < 2)
            {
                _toggle = false;
                break;
            }
        }

        return _toggle;
    }

    /// <summary>
    /// Example: _incoming 1 and proportion 50 give a total of 3, split as 1.5 for improvement and
    /// 1.5 for new. With the red buff active the new share becomes 1.95; with the blue buff active
    /// the improvement share becomes 1.95.
    /// </summary>
    public void AddOvenResearchPower(float _incoming)
    {
        float _total = _incoming * 3.0f;

        float _improveAmount = _total * ((float)impNewProportion / 100.0f);
        float _newAmount = _total - _improveAmount;

        if (Global.buffController.buffs[0].midThread) // red - new
        {
            _newAmount *= 1.3f;
        }

        if (Global.buffController.buffs[1].midThread) // blue - imp
        {
            _improveAmount *= 1.3f;
        }

        currentRecipeImprovement += _improveAmount;
        currentRecipeNew += _newAmount;

        CheckUpgrade();
        ReflectBar();
    }

    public void UpdateRecipe()
    {
        for (int i = 0; i < recipes.Length; i ++)
        {
            recipes[i].Refresh();
        }
    }

    public void AddMeadImprove(float _incoming)
    {
        meadQuality += _incoming;
        // The value is clamped, so the exact comparison below holds whenever the sum reaches or
        // passes 100. Unlock_Mead is then called again on every later call made while quality
        // stays at 100.
        meadQuality = Mathf.Clamp(meadQuality, 0.0f, 100);

        if (meadQuality == 100.0f)
        {
            if (Global.mileStone != null)
            {
                Global.mileStone.Unlock_Mead();
            }
        }
    }

    public void ReflectMeadBar()
    {
        meadBar.fillAmount = meadQuality / 100.0f;
        // F0 rounds to a whole percent, so 99.6 is shown as 100%.
        meadText.text = "Mead Quality: " + meadQuality.ToString("F0") + "%";
    }
}
