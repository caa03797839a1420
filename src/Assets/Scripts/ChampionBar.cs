/*
 * One row in the champion panel. SetChampion fills it from a ChampionProfile, using the live AI
 * stats of a contracted champion and the base profile stats otherwise. Quest timing is stored on
 * the profile in level seconds: SendOnQuest converts the chosen difficulty's duration from days,
 * and UpdateQuestObj counts remaining time down only while ap is null, then shows progress and
 * days left. ChampionManager's loop reads the same lastCheckTime and remainingQuestTime fields to
 * bring a champion back.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChampionBar : MonoBehaviour
{
    [HideInInspector]
    public ChampionProfile cp;

    public Image bar;
    public Text barName;
    public Text barPos;

    //Quest
    public Image questProgressFill;
    public Text questText;
    public Text questLocationText;

    public Text contractAmount;
    public Text expenseAmount;
    public Image[] championIcon;
    public GameObject hireBtn;
    public GameObject fireBtn;
    
    public Image colorIcon;
    public Image[] pointFill;
    public Text[] pointText;
    public Text champSkillDesc;

    public Image champDead;
    public Image champTransition;

    //Quest
    public GameObject availQuestObj;
    public GameObject midQuestObj;
    public Slider slider;
    public Text sliderText;

    /// <summary>
    /// A contracted champion reads cp.ap, so ap must be set for any champion marked contracted when
    /// this is called.
    /// </summary>
    public void SetChampion(ChampionProfile _cp)
    {
        cp = _cp;
        barName.text = _cp.champName;
        if (_cp.contracted)
        {
            hireBtn.SetActive(false);
            fireBtn.SetActive(true);
            contractAmount.text = _cp.contractFee.ToString();
            // The 1f factors force float division: hp 30 of hpMax 40 gives 0.75 rather than 0.
            pointFill[0].fillAmount = (1f * _cp.ap.hp) / (1f * _cp.ap.hpMax);
            pointText[0].text = "HP: " + _cp.ap.hp + "/" + _cp.ap.hpMax;

            pointFill[1].fillAmount = (1f * _cp.ap.mp) / (1f * _cp.ap.mpMax);
            pointText[1].text = "MP: " + _cp.ap.mp + "/" + _cp.ap.mpMax;

            // AP and DP are drawn on a fixed 0 to 100 scale; values above 100 fill the bar fully.
            pointFill[2].fillAmount = (_cp.ap.ap / 100f);
            pointText[2].text = "AP: " + _cp.ap.ap;

            pointFill[3].fillAmount = (_cp.ap.dp / 100f);
            pointText[3].text = "DP: " + _cp.ap.dp;

            UpdateQuestObj();
        }
        else if (!_cp.contracted)
        {
            hireBtn.SetActive(true);
            fireBtn.SetActive(false);
            contractAmount.text = _cp.contractFee.ToString();
            pointFill[0].fillAmount = 1;
            pointText[0].text = "HP: " + _cp.maxHp;
            pointFill[1].fillAmount = 1;
            pointText[1].text = "MP: " + _cp.maxMp;
            pointFill[2].fillAmount = (_cp.attackPoint / 100f);
            pointText[2].text = "AP: " + _cp.attackPoint;
            pointFill[3].fillAmount = (_cp.defencePoint / 100f);
            pointText[3].text = "DP: " + _cp.defencePoint;

            availQuestObj.SetActive(false);
            midQuestObj.SetActive(false);
        }
        string skills = string.Empty;
        for (int i = 0; i < _cp.champSkills.Count; i++)
        {
            // Each skill's enum value indexes skillTitle and skillDesc, so those arrays must
            // follow the Skill enum order.
            skills += Global.championManager.skillTitle[(int)_cp.champSkills[i]] + " : <color=white>" + Global.championManager.skillDesc[(int)_cp.champSkills[i]] + "</color>";
            skills += "\n";
        }
        champSkillDesc.text = skills;
        colorIcon.sprite = _cp.avatar;
    }

    /// <summary>
    /// When gold is short nothing happens and no message is shown.
    /// </summary>
    public void Hire()
    {
        if (Global.money.gold >= cp.contractFee)
        {
            Global.money.AddGold(-cp.contractFee);
            Global.championManager.HireChamp(cp);
            Global.staffManager.UpdateCurrentPanel();
            QuickMsg _msg = new QuickMsg();
            _msg.colorRef = 2;
            _msg.textContent = "Champion (" + cp.champName + ") has agreed to a sponsorship with your tavern.";
            Global.quickMsgController.AddMsg(_msg);
        }
        else if (Global.money.gold < cp.contractFee)
        {
        }
    }

    public void Release()
    {
        cp.ap.ReleaseChampion();
        Global.staffManager.UpdateCurrentPanel();
    }

    public void UpdateQuestObj()
    {
        if (cp.onQuest)
        {
            availQuestObj.SetActive(false);
            midQuestObj.SetActive(true);
            // Time passed since the last check; it is only taken off while ap is null, which this
            // code treats as the champion being away on the quest.
            float delta = Time.timeSinceLevelLoad - cp.lastCheckTime;
            if(cp.ap == null)
            {
                cp.remainingQuestTime -= delta;
            }

            // Clamping keeps the fill between 0 and 1 even after the quest time has passed.
            cp.remainingQuestTime = Mathf.Clamp(cp.remainingQuestTime, 0, cp.questDuration);
            cp.lastCheckTime = Time.timeSinceLevelLoad;
            float fill = 1 - (cp.remainingQuestTime / cp.questDuration);
            questProgressFill.fillAmount = fill;

            // Converts seconds back to days with 30 days a month: 60 seconds left with a
            // 120-second month shows 15 days.
            questText.text = "Returns in " + (cp.remainingQuestTime / Global.date.monthDuration * 30).ToString("F0") + " days";
            questLocationText.text = Global.championManager.questDifficultyText[cp.questDifficulty];
        }
        else if (!cp.onQuest)
        {
            availQuestObj.SetActive(true);
            midQuestObj.SetActive(false);
        }
    }

    public void SendOnQuest()
    {
        cp.onQuest = true;
        // The slider value picks the difficulty, which indexes questDuration and
        // questDifficultyText.
        cp.questDifficulty = (int)slider.value;
        // questDuration is in days and becomes level seconds: 30 days with a 120-second month
        // gives 120 seconds.
        cp.questDuration = Global.championManager.questDuration[cp.questDifficulty] * Global.date.monthDuration/30;
        cp.remainingQuestTime = cp.questDuration;
        // Starting the check clock here makes lastCheckTime non-zero, which the manager's loop
        // requires before it will return the champion.
        cp.lastCheckTime = Time.timeSinceLevelLoad;
        cp.ap.SendOnQuest();
        UpdateQuestObj();
    }

    public void CallBackFromQuest()
    {
        // Only a champion whose ap is null can be called back, so a champion still in the tavern
        // is never spawned a second time.
        if(cp.ap == null)
        {
            Global.championManager.ReturnFromQuest(cp);
            UpdateQuestObj();
        }
    }

    /// <summary>
    /// Slider callback; the value must be a valid index into questDifficultyText.
    /// </summary>
    public void UpdateSlider(Slider _slider)
    {
        sliderText.text = "Quest Location: " + Global.championManager.questDifficultyText[(int)_slider.value];
    }
}
