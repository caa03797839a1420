/*
 * Runs the hiring screen for four candidate categories, each held as a list of ProStaff.
 * RefreshStaffPanel chooses the list for currentCategory and clamps currentSelected. It shows name
 * and wage and, when asked, starts coroutines that animate the description, stat bars, wage arrow
 * and perk icons. Each coroutine is stopped before it is restarted, so only one of each kind runs
 * at a time. HireCurrent spawns a staff object from the shown candidate, copies its data, removes
 * it from the list and refreshes the panel. The coroutines use unscaled time, so they still run
 * while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class StaffPanel : MonoBehaviour 
{
    public GameObject activeCG;
    public GameObject deactiveCG;
    public Text[] staffNum;
    public Image[] catImage;

    public GameObject maidenObj;
    public GameObject bartenderObj;
    public GameObject handymanObj;
    public GameObject receptionistObj;
    /// <summary>
    /// 0 maiden, 1 bartender, 2 handyman, 3 receptionist. This index selects the list, prefab and
    /// wage curve throughout.
    /// </summary>
    public int currentCategory;
    public int currentSelected;

    public List<ProStaff> maiden = new List<ProStaff>();
    public List<ProStaff> bartender = new List<ProStaff>();
    public List<ProStaff> handyman = new List<ProStaff>();
    public List<ProStaff> receptionist = new List<ProStaff>();

    public TMP_Text currentStaffName;
    public TMP_Text currentStaffWage;
    public TMP_Text currentStaffInfo;
    public Image currentStaffFace;

    public Image abilityBar;
    public TMP_Text abilityBarText;
    public RectTransform abilityLiner;

    public RectTransform wageArrow;

    public Image potentialBar;
    public TMP_Text potentialBarText;
    public RectTransform potentialLiner;

    /// <summary>
    /// Snapshot of the displayed candidate, taken only when RefreshStaffPanel runs with
    /// _updateGraphics true. HireCurrent copies these values into the new staff member.
    /// </summary>
    int currentAbility;
    int currentPotential;
    int currentWage;

    public SliderCircle sc;

    public AvatarBox ab;
   
    public GameObject[] perkIcons;
    public Tip[] perkTips;
    /// <summary>
    /// The shown candidate's perk flags, copied by SetPerkIcons and later transferred onto the
    /// hired staff's AI_staff.
    /// </summary>
    public bool[] currentPerk = new bool[32];

    IEnumerator IconAnimate;
    IEnumerator BarAnimate;
    public AnimationCurve popCurve;

    IEnumerator DescAnimate;
    /// <summary>
    /// The candidate currently on display. HireCurrent reads its appearance fields after removing
    /// it from the list, which still works because this reference keeps the object.
    /// </summary>
    ProStaff currentPS;

    public Transform hireBtn;

    void Awake() 
    {
        Global.staffPanel = this;
    }

    /// <summary>
    /// Collects the indices of the candidate's active perks and assigns them in order to the first
    /// icon slots. Unused slots are hidden. Shown icons start at scale zero so IconAnimateCo can
    /// pop them in one after another.
    /// </summary>
    void SetPerkIcons(ProStaff _ps) 
    {
        List<int> list = new List<int>();
        
        for (int i = 0; i < _ps.perks.Length; i++) 
        {
            if (_ps.perks[i])
            {
                list.Add(i);
            }

            currentPerk[i] = _ps.perks[i];
        }

        int count = list.Count;

        for (int i = 0; i < perkIcons.Length; i++) 
        {
            if (count > i)
            {
                perkIcons[i].GetComponent<Image>().sprite = Global.staff.staffPerkData.perks[list[i]].icon;
                
                var text = Global.staff.staffPerkData.perks[list[i]].perkName;
                text += "\n\n" +Global.staff.staffPerkData.perks[list[i]].description;

                perkTips[i].tipText = text;

                perkIcons[i].SetActive (true);

                perkIcons[i].transform.localScale = Vector3.zero;
            }
            else if (count <= i)
            {
                perkIcons[i].SetActive (false);
            }
        }

        if (IconAnimate != null)
            StopCoroutine(IconAnimate);
        IconAnimate = IconAnimateCo(count);
        StartCoroutine(IconAnimate);

    }

    /// <summary>
    /// After a short delay, scales each shown icon along popCurve. j rises by 7 times the unscaled
    /// frame time, so each pop lasts about 1/7 second, with 0.05 seconds between icons.
    /// </summary>
    public IEnumerator IconAnimateCo(int _num) 
    {
        yield return new WaitForSecondsRealtime (0.1f);

        for (int i = 0; i < _num; i++) 
        {
            for (float j = 0; j < 1; j += Time.unscaledDeltaTime * 7f) 
            {
                perkIcons[i].transform.localScale = Vector3.one * popCurve.Evaluate (j);
                yield return null;
            }

            perkIcons[i].transform.localScale = Vector3.one;
            yield return new WaitForSecondsRealtime (0.05f);
        }
    }

    /// <summary>
    /// Moves each marker line to the filled end of its bar. A full bar puts it at x = 392.
    /// </summary>
    void UpdateLinerPosition()
    {
        var newPos = abilityLiner.anchoredPosition;
        newPos.x = abilityBar.fillAmount * 392f;

        abilityLiner.anchoredPosition = newPos;

        newPos = potentialLiner.anchoredPosition;
        newPos.x = potentialBar.fillAmount * 392f;

        potentialLiner.anchoredPosition = newPos;
    }

    /// <summary>
    /// Bars start at 0 and move toward their targets at most 1.0 fill per unscaled second. The wage
    /// arrow lerps from where it was to its new x over about one second.
    /// </summary>
    public IEnumerator BarAnimateCo(float _abilityFill, float _wageFill, float _potentialFill) 
    {
        abilityBar.fillAmount = 0f;
        potentialBar.fillAmount = 0f;

        UpdateLinerPosition();


        yield return null;

        float arrowStart = wageArrow.anchoredPosition.x;
        float arrowTarget = 0f;

        switch (currentCategory)
        {
            case 0:
                // The arrow shows how far the wage is above or below what the category's curve
                // gives for this ability.
                arrowTarget = maiden[currentSelected].staffWage - Global.levelHappiness.data.maidenCurve.Evaluate(maiden[currentSelected].staffAbility);
                break;
            case 1:
                arrowTarget = bartender[currentSelected].staffWage - Global.levelHappiness.data.bartenderCurve.Evaluate(bartender[currentSelected].staffAbility);
                break;
            case 2:
                arrowTarget = handyman[currentSelected].staffWage - Global.levelHappiness.data.handymanCurve.Evaluate(handyman[currentSelected].staffAbility);
                break;
            case 3:
                arrowTarget = receptionist[currentSelected].staffWage - Global.levelHappiness.data.receptionistCurve.Evaluate(receptionist[currentSelected].staffAbility);
                break;
        }

        
        // 70 wage points map to the 190-unit half-width. For example, a difference of 35 gives 95,
        // and anything beyond ±70 is clamped to ±190.
        arrowTarget = (arrowTarget / 70f) * 190f;
        arrowTarget = Mathf.Clamp (arrowTarget, -190f, 190f);

        for (float i = 0; i < 1; i += Time.unscaledDeltaTime) 
        {
            abilityBar.fillAmount = Mathf.MoveTowards (abilityBar.fillAmount, _abilityFill, Time.unscaledDeltaTime);
            potentialBar.fillAmount = Mathf.MoveTowards (potentialBar.fillAmount, _potentialFill, Time.unscaledDeltaTime);

            UpdateLinerPosition();

            wageArrow.anchoredPosition = Vector2.Lerp (new Vector2 (arrowStart, 0f), new Vector2 (arrowTarget, 0f), i);
            yield return null;
        }
        abilityBar.fillAmount = _abilityFill;
        potentialBar.fillAmount = _potentialFill;

        UpdateLinerPosition();

        wageArrow.anchoredPosition = new Vector2 (arrowTarget, 0f);
    }

    /// <summary>
    /// Typewriter effect. Each step wraps the rest of the text from index i in a fully transparent
    /// colour tag, so the layout stays fixed while characters appear. It pauses longer after
    /// commas, full stops, and question or exclamation marks, then sets the plain text at the end.
    /// </summary>
    public IEnumerator DescAnimateCo(string _t) 
    {
        for (int i = 1; i < _t.Length; i++) 
        {
            string t = _t;
            t = t.Insert (i, "<color=#00000000>");
            t += "</color>";

            currentStaffInfo.text = t;

            if (_t[i-1] == ',')
            {
                yield return new WaitForSecondsRealtime (0.22f);
            }
            
            if (_t[i-1] == '.')
            {
                yield return new WaitForSecondsRealtime (0.35f);
            }
            if (_t[i-1] == '?' || _t[i-1] == '!')
            {
                yield return new WaitForSecondsRealtime (0.45f);
            }

            yield return new WaitForSecondsRealtime (0.05f);
        }
        currentStaffInfo.text = _t;
    }

    /// <summary>
    /// Updates the four category counts and shows the selected candidate, or the inactive view when
    /// the category is empty. Passing false refreshes only the name and wage, and skips the
    /// animations and cached stats.
    /// </summary>
    public void RefreshStaffPanel(bool _updateGraphics)
    {
        staffNum[0].text = maiden.Count.ToString();
        staffNum[1].text = bartender.Count.ToString();
        staffNum[2].text = handyman.Count.ToString();
        staffNum[3].text = receptionist.Count.ToString();

        List<ProStaff> currentList = null;

        if (currentCategory == 0)
        {
            currentList = maiden;
        }
        if (currentCategory == 1)
        {
            currentList = bartender;
        }
        if (currentCategory == 2)
        {
            currentList = handyman;
        }
        if (currentCategory == 3)
        {
            currentList = receptionist;
        }

        if (currentList.Count > 0)
        {
            //Check if currentSelected is still valid
            if (currentSelected >= currentList.Count)
            {
                currentSelected = 0;
            }

            Activate();

            currentPS = currentList[currentSelected];

            currentStaffName.text = currentList[currentSelected].staffName;

            currentStaffWage.text = currentList[currentSelected].staffWage.ToString("F0");

            if (_updateGraphics == true)
            {
                if (DescAnimate != null)
                    StopCoroutine(DescAnimate);
                DescAnimate = DescAnimateCo(currentList[currentSelected].staffInfo);
                StartCoroutine(DescAnimate);

                if (BarAnimate != null)
                    StopCoroutine(BarAnimate);
                // Ability, wage and potential are scaled against 500, so a stat of 250 fills half
                // a bar.
                BarAnimate = BarAnimateCo((currentList[currentSelected].staffAbility / 500f), (currentList[currentSelected].staffWage / 500f), (currentList[currentSelected].staffPotential / 500f));
                StartCoroutine(BarAnimate);

                abilityBarText.text = "Skill: " + currentList[currentSelected].staffAbility.ToString("F0");
                currentAbility = currentList[currentSelected].staffAbility;

                currentWage = currentList[currentSelected].staffWage;

                currentPotential = currentList[currentSelected].staffPotential;
                potentialBarText.text = "Potential: " + currentList[currentSelected].staffPotential.ToString("F0");

                currentStaffFace.sprite = currentList[currentSelected].faceIcon;

                // The slider is rebuilt for the list size before the dot for the current index is
                // switched on.
                sc.SetSlider(currentList.Count);

                sc.dot[currentSelected].SetActive(true);

                ab.SetAvatarByPS (currentList[currentSelected]);

                SetPerkIcons (currentList[currentSelected]);
            }
        }
        else if (currentList.Count == 0)
        {
            Deactivate();

            currentPS = null;
        }

        for (int i = 0; i < 4; i++)
        {
            if (i != currentCategory)
            {
                catImage[i].enabled = false;
            }
            else if (i == currentCategory)
            {
                catImage[i].enabled = true;
            }
        }

    }

    public void SelectStaffCategory(int _ref)
    {
        currentCategory = _ref;
        currentSelected = 0;
        RefreshStaffPanel(true);
    }

    /// <summary>
    /// Steps to the next candidate and wraps to 0 past the end of the current category's list.
    /// </summary>
    public void MoveRight()
    {
        currentSelected++;

        int max = 0;

        if (currentCategory == 0)
        {
            max = maiden.Count;
        }
        if (currentCategory == 1)
        {
            max = bartender.Count;
        }
        if (currentCategory == 2)
        {
            max = handyman.Count;
        }
        if (currentCategory == 3)
        {
            max = receptionist.Count;
        }

        if (currentSelected >= max)
        {
            currentSelected = 0;
        }

        RefreshStaffPanel(true);
    }

    /// <summary>
    /// Steps to the previous candidate and wraps to the last index when it goes below 0.
    /// </summary>
    public void MoveLeft()
    {
        currentSelected--;

        int max = 0;

        if (currentCategory == 0)
        {
            max = maiden.Count;
        }
        if (currentCategory == 1)
        {
            max = bartender.Count;
        }
        if (currentCategory == 2)
        {
            max = handyman.Count;
        }
        if (currentCategory == 3)
        {
            max = receptionist.Count;
        }

        if (currentSelected < 0)
        {
            currentSelected = max - 1;
        }

        RefreshStaffPanel(true);
    }

    /// <summary>
    /// The gold check and the charge both use the wage as shown on screen. The charge is then
    /// scaled by Global.date.ReturnWageRatio(), so the amount removed can differ from the amount
    /// checked.
    /// </summary>
    public void HireCurrent()
    {
        if (Global.money.gold >= int.Parse(currentStaffWage.text))
        {
            int price = (int)(int.Parse(currentStaffWage.text) * Global.date.ReturnWageRatio());

            Global.money.RemoveGold(price);
            Global.policy.thisMonth.staffBonus += price;

            Global.panel.HideAllPanels();

            GameObject staffObj = null;

            if (currentCategory == 0)
            {
                staffObj = maidenObj;
            }
            if (currentCategory == 1)
            {
                staffObj = bartenderObj;
            }
            if (currentCategory == 2)
            {
                staffObj = handymanObj;
            }
            if (currentCategory == 3)
            {
                staffObj = receptionistObj;
            }

            // The new staff object's stats and perks come from the on-screen fields and the cached
            // current values, not from the ProStaff entry, which is removed further down.
            Vector3 onScreenPos = Global.staff.FindOnScreenPos();

            GameObject obj = Instantiate(staffObj, onScreenPos, Quaternion.identity);

            AIController guest = obj.GetComponent<AIController>();

            Global.staff.staffList.Add(guest);

            //Set name
            guest.aName = currentStaffName.text;
            //Set wage
            guest.aWage = currentWage;
            //Set info text
            guest.aInfo = currentStaffInfo.text;
            //Set face icon
            guest.aFaceIcon = currentStaffFace.sprite;
            //Set ability
            guest.aAbility = currentAbility;
            //set potential
            guest.aPotential = currentPotential;

            //Remove PS data
            if (currentCategory == 0)
            {
                maiden.RemoveAt(currentSelected);
            }
            if (currentCategory == 1)
            {
                bartender.RemoveAt(currentSelected);
            }
            if (currentCategory == 2)
            {
                handyman.RemoveAt(currentSelected);
            }
            if (currentCategory == 3)
            {
                receptionist.RemoveAt(currentSelected);
            }

            AI_staff ai = guest.GetComponent<AI_staff>();

            //perk setup
            for (int i = 0; i < currentPerk.Length; i++) 
            {
                ai.perks[i] = currentPerk[i];
            }

            //Appearance setup
            ai.baseImg = currentPS.imgBase;
            ai.eyeImg = currentPS.imgEye;
            ai.bodyImg = currentPS.imgBody;
            ai.isMale = currentPS.isMale;
            ai.mouthImg = currentPS.imgMouth;
            ai.hairImg = currentPS.imgHair;
            ai.browImg = currentPS.imgBrow;
            ai.fAddImg = currentPS.imgfAdd;
            ai.accImg = currentPS.imgAcc;
            ai.noseImg = currentPS.imgNose;

            obj.GetComponent<Animator>().SetBool("JustHired", true);
            guest.justHired = true;
            History h = new History();
            h.refNum = 3;
            h.type = History.Type.GeneralStaffResponse;
            h.info = new string[1];
            h.info[0] = guest.aWage.ToString("F0");

            guest.AddHistory(h);

            guest.PickUp();

            // After a hire the selection goes back to the first candidate. The refresh below then
            // shows whoever is now at index 0 without replaying animations.
            currentSelected = 0;

            Global.statistics.staffHired.Add(guest.aName);
        }
        else if (Global.money.gold < int.Parse(currentStaffWage.text))
        {
            Global.uiSound.PlayNotEnoughtGold();
            Global.money.ShowNotEnoughGoldMsg(hireBtn.position);
        }

        RefreshStaffPanel(false);
    }

    /// <summary>
    /// Maps a potential value to a grade using strict greater-than thresholds every 50 points from
    /// 150. For example, 320 gives "B+", exactly 300 gives "B ", and 150 or less gives "C ".
    /// </summary>
    string GetPotential(int _incoming)
    {
        string potential = "C ";
        if (_incoming > 150)
        {
            potential = "C+";
        }

        if (_incoming > 200)
        {
            potential = "B-";
        }

        if (_incoming > 250)
        {
            potential = "B ";
        }

        if (_incoming > 300)
        {
            potential = "B+";
        }

        if (_incoming > 350)
        {
            potential = "A-";
        }

        if (_incoming > 400)
        {
            potential = "A ";
        }

        if (_incoming > 450)
        {
            potential = "A+";
        }

        return potential;
    }

    void Activate()
    {
        activeCG.SetActive(true);
        deactiveCG.SetActive(false);
    }

    void Deactivate()
    {
        activeCG.SetActive(false);
        deactiveCG.SetActive(true);
    }
}
