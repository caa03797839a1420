/*
 * Drives a pop-up info panel for a clicked AI character. ShowAIC stops running coroutines, resets
 * both panels and opens either the guest view or the staff view. Each view slides in as a
 * staggered row of strips, then stays open in a per-frame loop that refreshes its values every 31
 * frames and closes on the Fire2 button. The staff view also lets the player pay a bonus or a
 * raise, fire the worker, toggle three jobs, edit the grid cells the worker covers, and start or
 * stop perk training. Histories are drawn as rich text from response tables, and an arrow
 * coroutine follows the shown character's head. HidePanel clears currentStaff, so a panel must be
 * hidden before a new worker is assigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
/// <summary>
/// Registers itself as Global.aiQuickPanel in Awake, so it is reached through that global
/// reference.
/// </summary>
public class AIQuickPanel : MonoBehaviour
{
    [Header("[Guest Panel] ======================================================")]
    public AIController currentGuest;
    /// <summary>
    /// Guest panel strips; they slide in one after another, and only the last is awaited before
    /// input is enabled.
    /// </summary>
    public RectTransform[] slides;
    /// <summary>
    /// Its alpha doubles as the open flag: several methods test it to know whether the guest view
    /// is showing.
    /// </summary>
    public CanvasGroup guestPanelCG;

    public Text guestType;
    public Text guestState;
    public Image guestTirednessFill;
    public Text guestTirednessText;
    public Image guestHappinessFill;
    public Text guestHappinessText;
    public Text guestTotalSpent;
    /// <summary>
    /// Indexed by the guest's aiClass cast to int, so it needs one entry per class value.
    /// </summary>
    public string[] guestTypeString;

    public TMP_Text guestHistory;

    [Header("[Staff Panel] ======================================================")]
    public AIController currentStaff;
    /// <summary>
    /// Staff panel strips; entry 0 is the one swapped out for areaSlide while the cover area is
    /// edited.
    /// </summary>
    public RectTransform[] staffSlides;
    /// <summary>
    /// Slides in over staffSlides[0] during area editing, and is reset to the hidden position
    /// whenever the staff panel opens.
    /// </summary>
    public RectTransform areaSlide;
    /// <summary>
    /// Its alpha doubles as the open flag; RequestStaffHistoryTextUpdate only acts when it is
    /// exactly 1.
    /// </summary>
    public CanvasGroup staffPanelCG;

    public Text staffName;
    public Text staffTypeLevel;
    public Text staffState;
    public Image staffTirednessFill;
    public Text staffTirednessText;
    public Image staffHappinessFill;
    public Text staffHappinessText;

    public Image abilityBar;
    public Text abilityBarText;
    public RectTransform abilityLiner;

    public Text wageText;
    public RectTransform wageArrow;

    public Image potentialBar;
    public Text potentialBarText;
    public RectTransform potentialLiner;

    public GameObject[] perkIcons;
    /// <summary>
    /// Matched by index to perkIcons; tip i describes the perk drawn by icon i.
    /// </summary>
    public Tip[] perkTips;

    public Image expFill;
    public Text expText;

    public AvatarBox aBox;
    public TMP_Text staffHistory;

    /// <summary>
    /// Entry 0 is shown when the worker has no area to cover, entry 1 when it has one.
    /// </summary>
    public GameObject[] toggleGrey;//the yellow toggle for have area
    /// <summary>
    /// One marker per covered grid cell, matched by index to the worker's coverArea list; the array
    /// length is the maximum shown in the area count text.
    /// </summary>
    public MeshRenderer[] toggleQuads;
    /// <summary>
    /// Follows the grid cell under the cursor while the area is edited.
    /// </summary>
    public GameObject quickStaffFloorQuad;
    public Button editAreaBtn;
    public Text raiseText;
    public Text areaCountText;

    public Transform bonusBtn;
    /// <summary>
    /// Handle of the running count-text pop, kept so that a new count restarts the animation
    /// instead of stacking a second one.
    /// </summary>
    IEnumerator AreaTextCo;
    /// <summary>
    /// True while the area edit loop accepts clicks; it also stops Fire2 from closing the staff
    /// panel.
    /// </summary>
    public bool editArea;
    /// <summary>
    /// True from the start of area editing until the first strip has slid back, so it covers both
    /// slide animations.
    /// </summary>
    public bool midAreaEdit;
    IEnumerator EditToggleArea;

    [Header("[Staff Jobs] ======================================================")]
    public Image[] jobBtnsIcons;
    /// <summary>
    /// Shown over a job button when that job is switched off.
    /// </summary>
    public GameObject[] disableIcons;
    public Sprite[] bartenderJobsSprite;
    public Sprite[] maidenJobsSprite;
    public Sprite[] handymanJobsSprite;
    public Sprite[] clerkJobsSprite;
    public Tip[] jobTip;
    public string[] bartenderJobDesc;
    public string[] maidenJobDesc;
    public string[] handymanJobDesc;
    public string[] clerkJobDesc;

    [Header("[Staff Perk Training] ======================================================")]
    public bool[] currentPerk = new bool[32];
    /// <summary>
    /// Reusable rows filled from index 0 with trainable perks; rows past the trainable count are
    /// hidden.
    /// </summary>
    public PerkTrainBar[] perkBars;
    /// <summary>
    /// Index 0 is the training progress view, index 1 the perk selection view.
    /// </summary>
    public CanvasGroup[] trainingPanels;
    public Scrollbar scrollBar;
    IEnumerator TrainingPanelShow;
    public Image trainingPerkIcon;
    public Text trainingPerkName;
    public Text trainingPerkFillText;
    public Image trainingPerkFill;
    /// <summary>
    /// Group holding the perk rows; it is faded in only after every row is filled.
    /// </summary>
    public CanvasGroup perkBarCurtain;
    IEnumerator PopulatePB;
    /// <summary>
    /// Entry 0 colours the selected tab, entry 1 the other tab.
    /// </summary>
    public Color[] tabSelectColor;
    public Image[] tabs;
    public CanvasGroup[] historyOrTrainPanels;//0 = history 1 = train

    [Header("[Animation] ======================================================")]
    public AnimationCurve slideCurve;
    public AnimationCurve textPopCurve;
    /// <summary>
    /// Slide progress per real second; at 1.6 a slide lasts 1 / 1.6 = 0.625 seconds.
    /// </summary>
    public float slideSpeed = 1.6f;
    /// <summary>
    /// Real-time gap between starting one strip's slide and starting the next.
    /// </summary>
    public float betweenSlideDelay;
    /// <summary>
    /// Screen-space marker kept over the shown character's head.
    /// </summary>
    public RectTransform arrowObj;
    /// <summary>
    /// Anchored x of a visible strip; set to 0 in Awake.
    /// </summary>
    private float slidedOut;
    /// <summary>
    /// Anchored x of a hidden strip; set to 300 in Awake.
    /// </summary>
    private float slidedIn;

    /// <summary>
    /// Prepended to positive history lines, which are later closed with a &lt;/color&gt; tag, so it
    /// has to hold an opening colour tag for the pair to match.
    /// </summary>
    public string posColor;
    public string negColor;

    public AnimationCurve popAlphaCurve;
    public AnimationCurve popScaleCurve;

    /// <summary>
    /// Handle of the head-tracking arrow coroutine; the closing paths stop it and hide the arrow.
    /// </summary>
    IEnumerator TrackAIArrowCo;

    /// <summary>
    /// Hides the staff view at once and asks the global panel controller to open panel 3.
    /// </summary>
    public void ToManagePanel()
    {
        HidePanel(staffPanelCG, staffSlides);
        Global.panel.ShowPanel(3);
    }
    /// <summary>
    /// Acts only for a worker who has not been fired. When gold covers Global.policy.staffBonus, it
    /// records history entry 6 with the bonus amount, calls BonusWage and redraws. Otherwise it
    /// plays the not-enough-gold sound and shows the message at the bonus button.
    /// </summary>
    public void GiveBonusToStaff()
    {//give bonus to staff
        if (currentStaff != null)
        {
            if (!currentStaff.fired)
            {
                if (Global.money.gold >= Global.policy.staffBonus)
                {
                    Global.uiSound.PlayMoneySpend();
                    History h = new History();
                    h.refNum = 6;
                    h.type = History.Type.GeneralStaffResponse;
                    h.info = new string[1];
                    h.info[0] = Global.policy.staffBonus.ToString();
                    // primaryInt keeps the amount as a number next to the text copy used for
                    // formatting.
                    h.primaryInt = Global.policy.staffBonus;
                    currentStaff.AddHistory(h);
                    currentStaff.BonusWage();
                    UpdateStaffInfo(currentStaff);
                }
                else if (Global.money.gold < Global.policy.staffBonus)
                {
                    Global.uiSound.PlayNotEnoughtGold();
                    Global.money.ShowNotEnoughGoldMsg(bonusBtn.position);
                }
            }
        }
    }
    /// <summary>
    /// Plays the spend sound for any worker who has not been fired. A pending request is granted at
    /// its requested amount, its raise label is hidden and its mail is trashed. Without a request,
    /// RaiseWage is applied and the history records a fixed 10.
    /// </summary>
    public void RaiseStaffWage()
    {//staff wage
        if (currentStaff != null)
        {
            if (!currentStaff.fired)
            {
                Global.uiSound.PlayMoneySpend();
                AI_staff ais = currentStaff.GetComponent<AI_staff>();
                if (ais.requestedForRaise)
                {
                    raiseText.gameObject.SetActive(false);
                    History h = new History();
                    h.refNum = 5;
                    h.type = History.Type.GeneralStaffResponse;
                    h.info = new string[1];
                    h.info[0] = ais.raiseAmount.ToString();
                    h.primaryInt = ais.raiseAmount;
                    currentStaff.AddHistory(h);
                    ais.ReceivedRaise(ais.raiseAmount);
                    // The request mail is removed because the request has now been answered.
                    Global.mailController.TrashMail(ais.myMail);
                }
                else if (!ais.requestedForRaise)
                {
                    History h = new History();
                    h.refNum = 5;
                    h.type = History.Type.GeneralStaffResponse;
                    h.info = new string[1];
                    h.info[0] = "10";
                    h.primaryInt = 10;
                    currentStaff.AddHistory(h);
                    currentStaff.RaiseWage();
                }
                // Redraws so the wage text and wage arrow show the new wage.
                UpdateStaffInfo(currentStaff);
            }
        }
    }
    /// <summary>
    /// Hands the worker to Global.staff.FireStaff, slides the staff strips away, stops the head
    /// arrow and records history entry 4.
    /// </summary>
    public void FireStaff()
    {
        if (currentStaff != null)
        {
            if (!currentStaff.fired)
            {
                Global.staff.FireStaff(currentStaff);
                // This animation only moves the strips and blocks input; it does not clear
                // currentStaff, so the history entry below still reaches the fired worker.
                StartCoroutine(HidePanelWithAnimation(true));
                if (TrackAIArrowCo != null)
                {
                    StopCoroutine(TrackAIArrowCo);
                    arrowObj.gameObject.SetActive(false);
                }
                History h = new History();
                h.refNum = 4;
                h.type = History.Type.GeneralStaffResponse;
                // Entry 4 carries a one-slot info array whose slot is left unset.
                h.info = new string[1];
                currentStaff.AddHistory(h);
            }
        }
    }
    /// <summary>
    /// Shows "count / max", for example "3 / 64", and restarts the pop animation from the
    /// beginning.
    /// </summary>
    public void SetAreaCountText(int _num, int _max)
    {
        areaCountText.text = _num + " / " + _max;
        if (AreaTextCo != null) { StopCoroutine(AreaTextCo); }
        AreaTextCo = AreaText();
        StartCoroutine(AreaTextCo);
    }
    /// <summary>
    /// Scales the text along textPopCurve over half a real second, because progress grows by twice
    /// the unscaled frame time, and then snaps back to scale 1.
    /// </summary>
    public IEnumerator AreaText()
    {
        for (float i = 0; i < 1f; i += Time.unscaledDeltaTime * 2f)
        {
            areaCountText.transform.localScale = Vector3.one * textPopCurve.Evaluate(i);
            yield return null;
        }
        areaCountText.transform.localScale = Vector3.one;
    }
    /// <summary>
    /// Bound to the area toggle, and also called when the first cell is added or the last one
    /// removed. It swaps the two toggle images and sets whether the worker covers an area.
    /// </summary>
    public void ToggleAreaClick(bool _on)
    {
        if (_on)
        {
            toggleGrey[0].SetActive(false);
            toggleGrey[1].SetActive(true);
        }
        else if (!_on)
        {
            toggleGrey[0].SetActive(true);
            toggleGrey[1].SetActive(false);
        }
        if (currentStaff != null)
        {
            currentStaff.GetComponent<AI_staff>().haveAreaToCover = _on;
        }
    }
    /// <summary>
    /// Hides every area marker; it runs whenever the staff panel is hidden.
    /// </summary>
    void ClearQuadVisibility()
    {
        for (int i = 0; i < toggleQuads.Length; i++)
        {
            if (toggleQuads[i].enabled)
            {
                toggleQuads[i].enabled = false;
            }
        }
    }
    /// <summary>
    /// Places one marker on each covered cell and hides the rest, so marker i always matches
    /// coverArea[i]. toggleQuads must be at least as long as coverArea.
    /// </summary>
    void ShowCurrentArea()
    {
        if (currentStaff != null)
        {
            AI_staff ais = currentStaff.GetComponent<AI_staff>();
            for (int i = 0; i < ais.coverArea.Count; i++)
            {
                toggleQuads[i].transform.position = ais.coverArea[i].transform.position;
                if (!toggleQuads[i].enabled)
                {
                    toggleQuads[i].enabled = true;
                }
            }
            for (int i = ais.coverArea.Count; i < toggleQuads.Length; i++)
            {
                if (toggleQuads[i].enabled)
                {
                    toggleQuads[i].enabled = false;
                }
            }
        }
    }
    #region EditArea
    /// <summary>
    /// Restarts the area edit coroutine, stopping an older one first.
    /// </summary>
    public void EditAreaToggle()
    {
        if(EditToggleArea != null) { StopCoroutine(EditToggleArea); }
        EditToggleArea = EditToggleAreaCo();
        StartCoroutine(EditToggleArea);
    }
    /// <summary>
    /// Swaps staffSlides[0] for areaSlide. Then, each frame, it moves the floor marker to the cell
    /// under the cursor. A left click adds or removes that cell, and a right click ends editing,
    /// after which the strips swap back and the four bar returns.
    /// </summary>
    public IEnumerator EditToggleAreaCo()
    {
        midAreaEdit = true;
        editArea = true;
        Global.panel.DeactivateFourBar();
        editAreaBtn.interactable = false;
        // Taken once, so the whole edit applies to the worker who was shown when editing began.
        AI_staff ais = currentStaff.GetComponent<AI_staff>();
        SetAreaCountText(ais.coverArea.Count, toggleQuads.Length);
        StartCoroutine(PanelSlide(staffSlides[0], false));
        // The first strip starts leaving; after the delay, the area strip slides in and is awaited
        // before the markers appear.
        yield return new WaitForSecondsRealtime(betweenSlideDelay);
        yield return StartCoroutine(PanelSlide(areaSlide, true));
        ShowCurrentArea();
        editArea = true;
        Global.grid.EnableCurrentGrid();
        yield return null;
        quickStaffFloorQuad.SetActive(true);
        while (editArea)
        {
            // Right click ends editing. editArea stays true until the end of this frame, so other
            // code checking it during this frame still sees editing as active.
            if (Input.GetKeyDown(KeyCode.Mouse1))
            {
                yield return new WaitForEndOfFrame();
                editArea = false;
                Global.grid.BlockCurrentGrid();
                quickStaffFloorQuad.SetActive(false);
            }
            // The frame yield sits inside this branch, so once a right click clears editArea the
            // loop exits at once.
            if (editArea)
            {
                if (Global.grid.currentGrid != null)
                {
                    quickStaffFloorQuad.transform.position = Global.grid.currentGrid.transform.position;
                }
                if (Input.GetKeyDown(KeyCode.Mouse0))
                {//left click to toggle the area
                    if (Global.grid.currentGrid != null)
                    {
                        // f is true when the cell is not yet covered.
                        bool f = !ais.coverArea.Contains(Global.grid.currentGrid);
                        if (f)
                        {//not containing this, add into the list
                            // Cells are capped at 64, and each is drawn by the marker with the
                            // same index, so toggleQuads needs at least 64 markers for the cap to
                            // be reached.
                            if (ais.coverArea.Count < 64)
                            {
                                ais.coverArea.Add(Global.grid.currentGrid);
                                // The first covered cell switches the area toggle on.
                                if (ais.coverArea.Count == 1)
                                {
                                    ToggleAreaClick(true);
                                }
                                // Only the new last marker needs placing, because adding to the
                                // end does not shift earlier indices.
                                int i = ais.coverArea.Count - 1;
                                toggleQuads[i].transform.position = ais.coverArea[i].transform.position;
                                toggleQuads[i].enabled = true;
                            }
                        }
                        else if (!f)
                        {//containing, remove from the list
                            // Removing a cell shifts later cells down one index, so
                            // ShowCurrentArea re-places all markers.
                            ais.coverArea.Remove(Global.grid.currentGrid);
                            if (ais.coverArea.Count == 0)
                            {
                                ToggleAreaClick(false);
                            }
                            ShowCurrentArea();
                        }
                        // Runs after both adding and removing, so the count text also pops when
                        // the 64 cap refuses a cell.
                        SetAreaCountText(ais.coverArea.Count, toggleQuads.Length);
                    }
                }
                yield return null;
            }
        }
        // The edit button stays disabled for the whole edit and is re-enabled only once the loop
        // ends.
        editAreaBtn.interactable = true;
        StartCoroutine(PanelSlide(areaSlide, false));
        yield return new WaitForSecondsRealtime(betweenSlideDelay);
        yield return StartCoroutine(PanelSlide(staffSlides[0], true));
        Global.panel.ActivateFourBar();
        // midAreaEdit clears only after the first strip has fully slid back.
        midAreaEdit = false;
    }
    #endregion
    /// <summary>
    /// Flips one job flag for the shown worker. staffRef picks the set: 0 is table, cook and
    /// research; 1 is bartend, gdServe and improveMead; 2 is clean, water and repair; 3 is
    /// reception, shop and info. _num picks 0 to 2, and any other value changes nothing.
    /// </summary>
    public void ToggleJob(int _num)
    {
        if (currentStaff != null)
        {
            AI_staff ais = currentStaff.GetComponent<AI_staff>();
            switch (ais.staffRef)
            {
                case 0:
                    if(_num == 0) { ApplyToggle(ref ais.p_table, _num); }
                    if (_num == 1) { ApplyToggle(ref ais.p_cook, _num); }
                    if (_num == 2) { ApplyToggle(ref ais.p_research, _num); }
                    break;
                case 1:
                    if (_num == 0) { ApplyToggle(ref ais.p_bartend, _num); }
                    if (_num == 1) { ApplyToggle(ref ais.p_gdServe, _num); }
                    if (_num == 2) { ApplyToggle(ref ais.p_improveMead, _num); }
                    break;
                case 2:
                    if (_num == 0) { ApplyToggle(ref ais.p_clean, _num); }
                    if (_num == 1) { ApplyToggle(ref ais.p_water, _num); }
                    if (_num == 2) { ApplyToggle(ref ais.p_repair, _num); }
                    break;
                case 3:
                    if (_num == 0) { ApplyToggle(ref ais.p_reception, _num); }
                    if (_num == 1) { ApplyToggle(ref ais.p_shop, _num); }
                    if (_num == 2) { ApplyToggle(ref ais.p_info, _num); }
                    break;
            }
        }
    }
    /// <summary>
    /// Shows each job's disable icon when that job is off, using the same staffRef sets as
    /// ToggleJob.
    /// </summary>
    public void UpdateToggleJob()
    {
        if (currentStaff != null)
        {
            AI_staff ais = currentStaff.GetComponent<AI_staff>();
            switch (ais.staffRef)
            {
                case 0:
                    disableIcons[0].SetActive(!ais.p_table);
                    disableIcons[1].SetActive(!ais.p_cook);
                    disableIcons[2].SetActive(!ais.p_research);
                    break;
                case 1:
                    disableIcons[0].SetActive(!ais.p_bartend);
                    disableIcons[1].SetActive(!ais.p_gdServe);
                    disableIcons[2].SetActive(!ais.p_improveMead);
                    break;
                case 2:
                    disableIcons[0].SetActive(!ais.p_clean);
                    disableIcons[1].SetActive(!ais.p_water);
                    disableIcons[2].SetActive(!ais.p_repair);
                    break;
                case 3:
                    disableIcons[0].SetActive(!ais.p_reception);
                    disableIcons[1].SetActive(!ais.p_shop);
                    disableIcons[2].SetActive(!ais.p_info);
                    break;
            }
        }
    }
    /// <summary>
    /// Takes the flag by ref so the worker's own field is flipped, then shows the disable icon when
    /// the job is now off.
    /// </summary>
    void ApplyToggle(ref bool _job, int _num)
    {//toggle the bool, and display the icon
        _job = !_job;
        disableIcons[_num].SetActive(!_job);
    }
    /// <summary>
    /// Starts training only when none is running. It stores the perk index, sets the remaining time
    /// to that perk's trainTime, then shows the progress view and rebuilds the perk list without
    /// that perk. currentStaff must be set.
    /// </summary>
    public void TrainPerk(int _num)
    {
        AI_staff ais = currentStaff.GetComponent<AI_staff>();
        if (!ais.trainForPerk)
        {
            ais.perkToTrain = _num;
            ais.trainingRemaining = Global.staff.staffPerkData.perks[_num].trainTime;
            ais.trainForPerk = true;
            ShowTrainingPanel();
            PopulatePerkBars();
        }
    }
    /// <summary>
    /// Cancels running training, releases the training cubicle and room held through AI_StaffRoom,
    /// resets the worker's AI, and then refreshes the views with a delay.
    /// </summary>
    public void StopPerkTraining()
    {
        AI_staff ais = currentStaff.GetComponent<AI_staff>();
        if (ais.trainForPerk)
        {
            // Clearing the time and the flag first means the delayed refresh shows the selection
            // view.
            ais.trainingRemaining = 0;
            ais.trainForPerk = false;
            AI_StaffRoom aisr = ais.GetComponent<AI_StaffRoom>();
            if (aisr.currentTrainingInteractable != null)
            {
                aisr.currentTrainingInteractable.GetComponent<TrainingCubicle>().HideDecal();
                Global.deskDirector.AddFurnitureRoomInt(aisr.currentTrainingInteractable, false);
                Global.aiReset.Reset(currentStaff);
            }
            if (aisr.currentTrainingRoom != null)
            {
                aisr.currentTrainingRoom.RemoveAI(currentStaff);
            }
            StartCoroutine("StopPerkTrainingCo");
        }
    }
    /// <summary>
    /// Waits one frame and then for the end of the next frame, and only after that shows the
    /// selection view and rebuilds the perk list.
    /// </summary>
    public IEnumerator StopPerkTrainingCo()
    {
        yield return null;
        yield return new WaitForEndOfFrame();
        ShowTrainingPanel();
        PopulatePerkBars();
    }
    /// <summary>
    /// Picks the progress view while the worker trains and the selection view otherwise, filling
    /// the progress values first. Any running panel pop is stopped before the new one starts.
    /// </summary>
    void ShowTrainingPanel()
    {//0 = progress 1 = select
        AI_staff ais = currentStaff.ais;
        if (TrainingPanelShow != null) { StopCoroutine(TrainingPanelShow); }
        if (ais.trainForPerk)
        {
            UpdateTrainingFillPanel();
            TrainingPanelShow = TrainingPanelShowCo(0);
        }
        else if (!ais.trainForPerk)
        {
            TrainingPanelShow = TrainingPanelShowCo(1);
        }
        // The perk list scroll bar is reset to value 1 every time the view changes.
        scrollBar.value = 1;
        StartCoroutine(TrainingPanelShow);
    }
    /// <summary>
    /// Hides every other view at once, then pops the chosen view in over half a real second with
    /// input blocked. Input is enabled only when the view is fully shown.
    /// </summary>
    public IEnumerator TrainingPanelShowCo(int _num)
    {
        for (int i = 0; i < trainingPanels.Length; i++)
        {
            if (i != _num)
            {
                trainingPanels[i].alpha = 0;
                trainingPanels[i].interactable = false;
                trainingPanels[i].blocksRaycasts = false;
            }
        }
        trainingPanels[_num].interactable = false;
        trainingPanels[_num].blocksRaycasts = false;
        for (float i = 0; i < 1f; i += Time.unscaledDeltaTime * 2f)
        {
            trainingPanels[_num].alpha = popAlphaCurve.Evaluate(i);
            trainingPanels[_num].transform.localScale = Vector3.one * popScaleCurve.Evaluate(i);
            yield return null;
        }
        trainingPanels[_num].transform.localScale = Vector3.one;
        trainingPanels[_num].alpha = 1;
        trainingPanels[_num].interactable = true;
        trainingPanels[_num].blocksRaycasts = true;
    }
    /// <summary>
    /// Shows the perk in training with its icon, its name and the remaining time in whole seconds.
    /// </summary>
    void UpdateTrainingFillPanel()
    {
        AI_staff ais = currentStaff.ais;
        trainingPerkIcon.sprite = Global.staff.staffPerkData.perks[ais.perkToTrain].icon;
        trainingPerkName.text = Global.staff.staffPerkData.perks[ais.perkToTrain].perkName;
        trainingPerkFillText.text = ais.trainingRemaining.ToString("F0") + " seconds";
        // The fill is remaining time over total training time, clamped to 0..1. For example, 45
        // seconds left of 90 gives 0.5, so the bar empties as training runs.
        float f = ais.trainingRemaining / Global.staff.staffPerkData.perks[ais.perkToTrain].trainTime;
        f = Mathf.Clamp01(f);
        trainingPerkFill.fillAmount = f;
    }
    /// <summary>
    /// Restarts the perk list rebuild, cancelling any rebuild still in progress so that two never
    /// fill the rows at once.
    /// </summary>
    void PopulatePerkBars()
    {
        if (PopulatePB != null) { StopCoroutine(PopulatePB); }
        PopulatePB = PopulatePBCo();
        StartCoroutine(PopulatePB);
    }
    /// <summary>
    /// Hides the list and gathers the perks Global.staff allows the worker to train, leaving out
    /// the one already in training. It then fills rows, hides the rest and fades the list in over
    /// one real second. The work is spread across frames: it yields after every 4 perks checked,
    /// every 3 rows filled and every 6 rows hidden.
    /// </summary>
    public IEnumerator PopulatePBCo()
    {
        perkBarCurtain.alpha = 0;
        perkBarCurtain.interactable = false;
        perkBarCurtain.blocksRaycasts = false;
        int breakCount = 0;
        List<int> trainablePerk = new List<int>();
        AI_staff ais = currentStaff.ais;
        // A worker with 12 or more perks gets an empty list, so every row is hidden.
        if (ais.GetPerkCount() < 12)
        {
            for (int i = 0; i < Global.staff.staffPerkData.perks.Count; i++)
            {
                if (Global.staff.CheckIfPerkCanBeTrained(ais, i))
                {
                    if (!ais.trainForPerk)
                    {
                        trainablePerk.Add(i);
                    }
                    else if (ais.trainForPerk && i != ais.perkToTrain)
                    {
                        trainablePerk.Add(i);
                    }
                }
                breakCount++;
                if (breakCount >= 4)
                {
                    breakCount = 0;
                    yield return null;
                }
            }
        }
        yield return null;
        // Rows are filled by list position, so perkBars must have at least as many rows as there
        // are trainable perks.
        for (int i = 0; i < trainablePerk.Count; i++)
        {
            perkBars[i].SetPerk(trainablePerk[i]);
            breakCount++;
            if (breakCount >= 3)
            {
                breakCount = 0;
                yield return null;
            }
        }
        for (int i = trainablePerk.Count; i < perkBars.Length; i++)
        {
            perkBars[i].HideBar();
            breakCount++;
            if (breakCount >= 6)
            {
                breakCount = 0;
                yield return null;
            }
        }
        // Input is enabled before the fade, so rows can be clicked while the list is still fading
        // in.
        perkBarCurtain.interactable = true;
        perkBarCurtain.blocksRaycasts = true;
        yield return null;
        // The layout is rebuilt after the rows change, so their positions are settled before the
        // list becomes visible.
        LayoutRebuilder.ForceRebuildLayoutImmediate(perkBarCurtain.GetComponent<RectTransform>());
        for (float i = 0; i < 1f; i += Time.unscaledDeltaTime)
        {
            perkBarCurtain.alpha = popAlphaCurve.Evaluate(i);
            yield return null;
        }
        perkBarCurtain.alpha = 1;
        perkBarCurtain.interactable = true;
        perkBarCurtain.blocksRaycasts = true;
    }
    /// <summary>
    /// Selects tab 0 (history) or tab 1 (training). It colours the tabs, refreshes the chosen
    /// content, and makes only that panel visible and clickable. For _num 1 the other panel is 0,
    /// and for 0 it is 1.
    /// </summary>
    public void ShowHistoryOrTrainingPanel(int _num)
    {
        int otherNum = 0;
        if (_num == 0) { otherNum = 1; }
        tabs[_num].color = tabSelectColor[0];
        tabs[otherNum].color = tabSelectColor[1];
        if (_num == 1)
        {
            ShowTrainingPanel();
            PopulatePerkBars();
        }else if(_num == 0)
        {
            RequestSATextUpdate(currentStaff);
        }
        historyOrTrainPanels[_num].alpha = 1;
        historyOrTrainPanels[_num].blocksRaycasts = true;
        historyOrTrainPanels[_num].interactable = true;

        historyOrTrainPanels[otherNum].alpha = 0;
        historyOrTrainPanels[otherNum].blocksRaycasts = false;
        historyOrTrainPanels[otherNum].interactable = false;
    }
    /// <summary>
    /// Rebuilds the perk icons and tips from the worker's current perks in the same way as
    /// UpdateStaffInfo, then refreshes the training view and the perk list.
    /// </summary>
    public void TrainingCompleteUpdateFromAIS()
    {
        AI_staff ais = currentStaff.GetComponent<AI_staff>();
        List<int> perkNum = new List<int>();
        for (int i = 0; i < ais.perks.Length; i++)
        {
            if (ais.perks[i])
            {
                perkNum.Add(i);
            }
            currentPerk[i] = ais.perks[i];
        }

        // Icon slot i shows the i-th owned perk in index order. For example, owning perks 2 and 7
        // fills slots 0 and 1 and hides every other slot.
        int totalPerks = perkNum.Count;
        for (int i = 0; i < perkIcons.Length; i++)
        {
            if (totalPerks > i)
            {//display icon
                perkIcons[i].GetComponent<Image>().sprite = Global.staff.staffPerkData.perks[perkNum[i]].icon;
                string fullString = Global.staff.staffPerkData.perks[perkNum[i]].perkName;
                fullString += "\n\n" + Global.staff.staffPerkData.perks[perkNum[i]].description;
                perkTips[i].tipText = fullString;
                perkIcons[i].SetActive(true);
            }
            else if (totalPerks <= i)
            {//hide
                perkIcons[i].SetActive(false);
            }
        }
        ShowTrainingPanel();
        PopulatePerkBars();
    }
    #region Initial Code
    /// <summary>
    /// Registers the global reference, hides both panels, and sets the visible (0) and hidden (300)
    /// strip positions used by every slide.
    /// </summary>
    private void Awake()
    {
        Global.aiQuickPanel = this;
        HidePanel(guestPanelCG, slides);
        HidePanel(staffPanelCG, staffSlides);
        slidedOut = 0;
        slidedIn = 300;
    }
    /// <summary>
    /// Run from the component's context menu in the editor; it moves the guest strips to x 300, the
    /// hidden position.
    /// </summary>
    [ContextMenu("Test Slide")]
    public void TestSlide()
    {
        for (int i = 0; i < slides.Length; i++)
        {
            slides[i].anchoredPosition = new Vector2(300, slides[i].anchoredPosition.y);
        }
    }
    #endregion

    #region Quick Panel Methods
    /// <summary>
    /// Hides whichever panel is visible. Only if one was visible does it stop every coroutine on
    /// this component, which ends the slide, refresh and arrow loops.
    /// </summary>
    public void RequestClose()
    {
        bool t = false;
        //close the current panel, and void any currently on coroutine
        if (staffPanelCG.alpha != 0)
        {
            t = true;
            HidePanel(staffPanelCG, staffSlides);
        }
        if (guestPanelCG.alpha != 0)
        {
            t = true;
            HidePanel(guestPanelCG, slides);
        }
        if (t)
        {
            StopAllCoroutines();
        }
    }
    /// <summary>
    /// Entry point for showing a character. It stops all coroutines, hides both panels, then opens
    /// the view that matches the character's type; any other type leaves both panels hidden.
    /// </summary>
    public void ShowAIC(AIController _aic)
    {
        StopAllCoroutines();
        HidePanel(guestPanelCG, slides);
        HidePanel(staffPanelCG, staffSlides);
        switch (_aic.type)
        {
            case AIController.Type.Guest:
                ShowGuest(_aic);
                break;
            case AIController.Type.Staff:
                ShowStaff(_aic);
                break;
        }
    }
    /// <summary>
    /// Blocks input, then slides the staff strips out of view one after another and ends when the
    /// last strip finishes. Passing false does nothing.
    /// </summary>
    public IEnumerator HidePanelWithAnimation(bool _isStaff)
    {
        if (_isStaff)
        {
            staffPanelCG.blocksRaycasts = false;
            staffPanelCG.interactable = false;
            for (int i = 0; i < staffSlides.Length - 1; i++)
            {
                StartCoroutine(PanelSlide(staffSlides[i], false));
                yield return new WaitForSecondsRealtime(betweenSlideDelay);
            }
            yield return StartCoroutine(PanelSlide(staffSlides[staffSlides.Length - 1], false));
        }
    }
    /// <summary>
    /// Hides a panel instantly. For the staff panel it also clears the area markers. It then makes
    /// the group invisible and inert, moves all its strips to the hidden x, and stops the head
    /// arrow.
    /// </summary>
    public void HidePanel(CanvasGroup _cg, RectTransform[] _rt)
    {//hide the current panel by
        if(_cg == staffPanelCG) { ClearQuadVisibility(); }
        // Cleared even when the guest panel is hidden, so ShowAIC has to hide the panels before
        // ShowStaff assigns a new worker.
        currentStaff = null;
        _cg.alpha = 0;
        _cg.blocksRaycasts = false;
        _cg.interactable = false;
        for (int i = 0; i < _rt.Length; i++)
        {
            _rt[i].anchoredPosition = new Vector2(slidedIn, _rt[i].anchoredPosition.y);
        }
        if (TrackAIArrowCo != null)
        {
            StopCoroutine(TrackAIArrowCo);
            arrowObj.gameObject.SetActive(false);
        }
    }
    #endregion
    #region Guest Panel
    /// <summary>
    /// Sets the guest, fills its type text and values, then starts the guest slide-in loop by name.
    /// </summary>
    private void ShowGuest(AIController _aic)
    {
        currentGuest = _aic;
        guestType.text = guestTypeString[(int)_aic.GetComponent<AI_guest>().aiClass];
        UpdateGuestInfo(_aic);
        StartCoroutine("GuestSlideCo");
    }
    /// <summary>
    /// Redraws the guest values. Patience drives the tiredness bar and happiness the happiness bar,
    /// each divided by 100 to give the fill amount and shown as a whole-number percentage.
    /// </summary>
    public void UpdateGuestInfo(AIController _aic)
    {
        guestTirednessFill.fillAmount = _aic.patience / 100;
        guestTirednessText.text = _aic.patience.ToString("F0") + "%";
        guestHappinessFill.fillAmount = _aic.happiness / 100;
        guestHappinessText.text = _aic.happiness.ToString("F0") + "%";
        guestState.text = _aic.aState;
        guestTotalSpent.text = "Total Gold Spent: " + _aic.totalGoldSpent.ToString("F0");
        RequestGHTextUpdate(_aic);
    }
    /// <summary>
    /// Rebuilds the whole guest history as TextMeshPro rich text. Entries are joined by newlines
    /// with none after the last, and each entry type reads its own response table by refNum.
    /// </summary>
    void RequestGHTextUpdate(AIController _aic)
    {
        string fullText = string.Empty;
        for (int i = 0; i < _aic.history.Count; i++)
        {
            Response r = null;
            switch (_aic.history[i].type)
            {
                // General responses get an optional grey date, and their line text is formatted
                // with the entry's info strings.
                case History.Type.GeneralGuestResponse:
                    r = Global.ai.aiResponseData.generalGuestResponse[_aic.history[i].refNum];
                    if (r.type == Response.Type.Positive) { fullText += posColor; }
                    if (r.type == Response.Type.Negative) { fullText += negColor; }
                    if (r.showDate)
                    {
                        fullText += "<color=#9F9F9EFF>";
                        // Each date part below 10 gets a leading zero; for example, month 3, day
                        // 7, year 2 gives "03/07/02".
                        if (_aic.history[i].month < 10) { fullText += "0"; }
                        fullText += _aic.history[i].month + "/";
                        if (_aic.history[i].day < 10) { fullText += "0"; }
                        fullText += _aic.history[i].day + "/";
                        if (_aic.history[i].year < 10) { fullText += "0"; }
                        fullText += _aic.history[i].year;
                        fullText += "</color> ";
                    }
                    fullText += string.Format(r.lineText, _aic.history[i].info);
                    // Only coloured lines are closed, matching the colour prefix added above.
                    if (r.type == Response.Type.Negative || r.type == Response.Type.Positive) { fullText += "</color>"; }
                    break;
                case History.Type.MeadResponse:
                    r = Global.ai.aiResponseData.meadResponse[_aic.history[i].refNum];
                    PressText(r, ref fullText, _aic.history[i], false);
                    break;
                case History.Type.FoodResponse:
                    r = Global.ai.aiResponseData.foodResponse[_aic.history[i].refNum];
                    PressText(r, ref fullText, _aic.history[i],true);
                    break;
                case History.Type.GymResponse:
                    r = Global.ai.aiResponseData.gymResponse[_aic.history[i].refNum];
                    PressText(r, ref fullText, _aic.history[i], false);
                    break;
                case History.Type.StudyResponse:
                    r = Global.ai.aiResponseData.studyResponse[_aic.history[i].refNum];
                    PressText(r, ref fullText, _aic.history[i], false);
                    break;
                case History.Type.RangeResponse:
                    // A negative refNum selects the single bad range response instead of indexing
                    // the table.
                    if (_aic.history[i].refNum >= 0)
                    {
                        r = Global.ai.aiResponseData.rangeResponse[_aic.history[i].refNum];
                        PressText(r, ref fullText, _aic.history[i], false);
                    }
                    else if(_aic.history[i].refNum < 0)
                    {
                        r = Global.ai.aiResponseData.badRangeResponse;
                        PressText(r, ref fullText, _aic.history[i], false);
                    }
                    break;
                case History.Type.Misc:
                    r = Global.ai.aiResponseData.miscResponse[_aic.history[i].refNum];
                    PressText(r, ref fullText, _aic.history[i], false);
                    break;
                case History.Type.TooExpensive:
                    r = Global.ai.aiResponseData.expensiveResponse[_aic.history[i].refNum];
                    PressText(r, ref fullText, _aic.history[i], true);
                    break;
                case History.Type.SpaResponse:
                    r = Global.ai.aiResponseData.spaResponse[_aic.history[i].refNum];
                    PressText(r, ref fullText, _aic.history[i], false);
                    break;
            }
            if (i < _aic.history.Count - 1)
            {
                fullText += "\n";
            }
        }
        guestHistory.text = fullText;
    }
    /// <summary>
    /// Appends one quoted line: the colour prefix, the response text in doubled apostrophes, sprite
    /// 0 and a value. Without formatting the value is info[0]. With formatting, the text is filled
    /// from info and the value is info[1], so those entries need at least two info strings.
    /// </summary>
    public void PressText(Response _r, ref string _newText, History _aicH, bool _format)
    {
        if (_r.type == Response.Type.Positive) { _newText += posColor; }
        else if (_r.type == Response.Type.Negative) { _newText += negColor; }
        if (!_format)
        {
            _newText += "''" + _r.lineText + "'' <sprite=0>" + _aicH.info[0];
        }
        else if (_format)
        {
            _newText += "''" + string.Format(_r.lineText, _aicH.info) + "'' <sprite=0>" + _aicH.info[1];
        }
        // Any response that is not neutral closes the colour tag opened above.
        if (_r.type != Response.Type.Neutral) { _newText += "</color>"; }
    }
    /// <summary>
    /// Waits a frame, shows the panel and staggers the strip slides, then enables input once the
    /// last strip arrives. It loops each frame until Fire2, refreshing guest values every 31
    /// frames, and hides the panel at the end.
    /// </summary>
    public IEnumerator GuestSlideCo()
    {
        yield return null;
        guestPanelCG.alpha = 1;
        for (int i = 0; i < slides.Length - 1; i++)
        {
            StartCoroutine(PanelSlide(slides[i], true));
            yield return new WaitForSecondsRealtime(betweenSlideDelay);
        }
        yield return StartCoroutine(PanelSlide(slides[slides.Length - 1], true));
        guestPanelCG.blocksRaycasts = true;
        guestPanelCG.interactable = true;
        //active all, and allow closing
        bool close = false;
        int checkStateUpdate = 30;
        while (!close)
        {
            if (Input.GetButtonDown("Fire2"))
            {
                close = true;
            }
            if (currentGuest != null)
            {
                // Counts from 30 down to 0; the next frame refreshes and resets the count, so
                // refreshes fall every 31 frames.
                if (checkStateUpdate > 0)
                {
                    checkStateUpdate--;
                }
                else if (checkStateUpdate >= 0)
                {
                    UpdateGuestInfo(currentGuest);
                    checkStateUpdate = 30;
                }
            }
            yield return null;
        }
        HidePanel(guestPanelCG, slides);
        if (TrackAIArrowCo != null)
        {
            StopCoroutine(TrackAIArrowCo);
            arrowObj.gameObject.SetActive(false);
        }
    }
    #endregion
    #region Staff Panel
    /// <summary>
    /// Sets and draws the worker, restarts the head arrow for it, and starts the staff slide-in
    /// loop by name.
    /// </summary>
    private void ShowStaff(AIController _aic)
    {
        currentStaff = _aic;
        UpdateStaffInfo(_aic);
        if (TrackAIArrowCo != null)
        {
            StopCoroutine(TrackAIArrowCo);
            arrowObj.gameObject.SetActive(false);
        }
        TrackAIArrowCo = TrackAIArrow(_aic);
        StartCoroutine(TrackAIArrowCo);
        StartCoroutine("StaffSlideCo");
    }
    /// <summary>
    /// Moves the arrow to the head's screen position every frame. When the followed character
    /// becomes null, it falls back to the staff or guest of a visible panel, with the guest winning
    /// when both are visible. The arrow is hidden if neither exists, and the coroutine runs until
    /// it is stopped.
    /// </summary>
    public IEnumerator TrackAIArrow(AIController _ai)
    {
        arrowObj.transform.position = Global.controller.WorldToScreen(_ai.headRef.transform.position);
        arrowObj.gameObject.SetActive(true);
        yield return null;
        AIController ai = _ai;
        while (true)
        {
            if (ai != null)
            {
                arrowObj.transform.position = Global.controller.WorldToScreen(ai.headRef.transform.position);
                yield return null;
            }
            else if (ai == null)
            {
                if (staffPanelCG.alpha > 0) { ai = currentStaff; }
                if (guestPanelCG.alpha > 0) { ai = currentGuest; }
                if (ai == null)
                {
                    arrowObj.gameObject.SetActive(false);
                }
                else if (ai != null)
                {
                    arrowObj.gameObject.SetActive(true);
                }
                yield return null;
            }
        }
    }
    /// <summary>
    /// Full redraw of the staff view, combining the worker's AIController values with its AI_staff
    /// data. It ends by choosing the history or training tab.
    /// </summary>
    private void UpdateStaffInfo(AIController _aic)
    {
        staffName.text = _aic.aName;
        staffState.text = _aic.aState;
        AI_staff ais = _aic.GetComponent<AI_staff>();
        toggleGrey[0].SetActive(!ais.haveAreaToCover);
        toggleGrey[1].SetActive(ais.haveAreaToCover);
        if (ais.requestedForRaise)
        {
            raiseText.text = "Raise" + ais.raiseAmount;
            raiseText.gameObject.SetActive(true);
        }
        else if (!ais.requestedForRaise)
        {
            raiseText.gameObject.SetActive(false);
        }
        float descend = 0;
        switch (ais.staffRef)
        {
            // Type 0 uses the maiden sprites and descriptions; every job array must hold at least
            // as many entries as jobBtnsIcons.
            case 0:
                staffTypeLevel.text = "Maiden Lv." + ais.level;

                for (int i = 0; i < jobBtnsIcons.Length; i++)
                {
                    jobBtnsIcons[i].sprite = maidenJobsSprite[i];
                    jobTip[i].tipText = maidenJobDesc[i];
                }

                descend = _aic.aWage - Global.levelHappiness.data.maidenCurve.Evaluate(_aic.aAbility);
                break;
            case 1:
                staffTypeLevel.text = "Bartender Lv." + ais.level;

                for (int i = 0; i < jobBtnsIcons.Length; i++)
                {
                    jobBtnsIcons[i].sprite = bartenderJobsSprite[i];
                    jobTip[i].tipText = bartenderJobDesc[i];
                }

                descend = _aic.aWage - Global.levelHappiness.data.bartenderCurve.Evaluate(_aic.aAbility);
                break;
            case 2:
                staffTypeLevel.text = "Handyman Lv." + ais.level;

                for (int i = 0; i < jobBtnsIcons.Length; i++)
                {
                    jobBtnsIcons[i].sprite = handymanJobsSprite[i];
                    jobTip[i].tipText = handymanJobDesc[i];
                }

                descend = _aic.aWage - Global.levelHappiness.data.handymanCurve.Evaluate(_aic.aAbility);
                break;
            case 3:
                staffTypeLevel.text = "Clerk Lv." + ais.level;

                for (int i = 0; i < jobBtnsIcons.Length; i++)
                {
                    jobBtnsIcons[i].sprite = clerkJobsSprite[i];
                    jobTip[i].tipText = clerkJobDesc[i];
                }

                descend = _aic.aWage - Global.levelHappiness.data.receptionistCurve.Evaluate(_aic.aAbility);
                break;
        }
        // descend is the wage minus what the type's curve gives for the worker's ability, mapped
        // to arrow x. A wage 35 above the curve gives 35 / 70 * 128 = 64, and any gap of 70 or
        // more pins the arrow at 128, or at -128 below the curve.
        descend = descend / 70 * 128;
        descend = Mathf.Clamp(descend, -128, 128);
        wageArrow.anchoredPosition = new Vector2(descend, 0);
        wageText.text = _aic.aWage.ToString();
        UpdateToggleJob();
        // Tiredness is shown inverted, as energy left; for example, tiredness 30 shows "70%".
        staffTirednessFill.fillAmount = 1 - _aic.tiredness / 100;
        staffTirednessText.text = (100 - _aic.tiredness).ToString("F0") + "%";
        staffHappinessFill.fillAmount = _aic.happiness / 100;
        staffHappinessText.text =_aic.happiness.ToString("F0") + "%"; ;
        abilityBarText.text = "Skill: " + _aic.aAbility.ToString("F0");
        // Skill and potential share a 0..500 scale, and each marker's x is its fill times 272. For
        // example, ability 250 gives a 0.5 fill and x 136.
        abilityBar.fillAmount = _aic.aAbility / 500f;
        potentialBarText.text = "Potential: " + _aic.aPotential.ToString("F0");
        potentialBar.fillAmount = _aic.aPotential / 500f;
        Vector2 v2 = abilityLiner.anchoredPosition;
        v2.x = abilityBar.fillAmount * 272;
        abilityLiner.anchoredPosition = v2;
        v2 = potentialLiner.anchoredPosition;
        v2.x = potentialBar.fillAmount * 272;
        potentialLiner.anchoredPosition = v2;
        expFill.fillAmount = ais.exp / 100;
        expText.text = "Experience: " + ais.exp.ToString("F0") + "%"; ;
        List<int> perkNum = new List<int>();
        for (int i = 0; i < ais.perks.Length; i++)
        {
            if (ais.perks[i])
            {
                perkNum.Add(i);
            }
            // currentPerk is written for every index of the worker's perk array, owned or not.
            currentPerk[i] = ais.perks[i];
        }

        int totalPerks = perkNum.Count;
        for (int i = 0; i < perkIcons.Length; i++)
        {
            if (totalPerks > i)
            {//display icon
                perkIcons[i].GetComponent<Image>().sprite = Global.staff.staffPerkData.perks[perkNum[i]].icon;
                string fullString = Global.staff.staffPerkData.perks[perkNum[i]].perkName;
                fullString += "\n\n" + Global.staff.staffPerkData.perks[perkNum[i]].description;
                perkTips[i].tipText = fullString;
                perkIcons[i].SetActive(true);
            }
            else if (totalPerks <= i)
            {//hide
                perkIcons[i].SetActive(false);
            }
        }
        ShowTrainingPanel();
        ShowCurrentArea();
        UpdateStaffFace(ais);
        // Opens the training tab while the worker trains, and the history tab otherwise.
        if (!ais.trainForPerk)
        {
            ShowHistoryOrTrainingPanel(0);
        }
        else if (ais.trainForPerk)
        {
            ShowHistoryOrTrainingPanel(1);
        }
    }
    /// <summary>
    /// Light periodic refresh of values that change while the panel is open. The training countdown
    /// updates only when the training tab is visible and the worker is training.
    /// </summary>
    void QuickUpdateStaffInfo(AIController _aic,AI_staff _ais)
    {
        if (historyOrTrainPanels[1].alpha > 0 && _ais.trainForPerk)
        {//only update when training panel is shown
            trainingPerkFillText.text = _ais.trainingRemaining.ToString("F0") + " seconds";
            float f = _ais.trainingRemaining / Global.staff.staffPerkData.perks[_ais.perkToTrain].trainTime;
            f = Mathf.Clamp01(f);
            trainingPerkFill.fillAmount = f;
        }
        staffTirednessFill.fillAmount = 1 - _aic.tiredness / 100;
        staffTirednessText.text = (100 - _aic.tiredness).ToString("F0") + "%";
        staffState.text = _aic.aState;
        staffHappinessFill.fillAmount = _aic.happiness / 100;
        staffHappinessText.text = _aic.happiness.ToString("F0") + "%"; ;
        expFill.fillAmount = _ais.exp / 100;
        expText.text = "Experience: " + _ais.exp.ToString("F0") + "%"; ;
        if (_ais.requestedForRaise)
        {
            raiseText.text = "Raise" + _ais.raiseAmount;
            raiseText.gameObject.SetActive(true);
        }
        else if (!_ais.requestedForRaise)
        {
            raiseText.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Rebuilds the avatar from the worker's stored face and body parts.
    /// </summary>
    void UpdateStaffFace(AI_staff _ais)
    {
        //update face
        aBox.SetAvatar(_ais.isMale, _ais.baseImg, _ais.eyeImg, _ais.noseImg, _ais.mouthImg, _ais.hairImg, _ais.browImg, _ais.fAddImg, _ais.bodyImg,_ais.accImg);
    }
    /// <summary>
    /// Rebuilds the staff history only for the worker currently shown, and only while the staff
    /// panel is fully visible.
    /// </summary>
    public void RequestStaffHistoryTextUpdate(AIController _aic)
    {
        if (_aic == currentStaff && staffPanelCG.alpha == 1)
        {
            RequestSATextUpdate(_aic);
        }
    }
    /// <summary>
    /// Lists only general staff responses, each with a grey zero-padded date and its line text
    /// formatted from the entry's info strings.
    /// </summary>
    void RequestSATextUpdate(AIController _aic)
    {
        string fullText = string.Empty;
        for (int i = 0; i < _aic.history.Count; i++)
        {
            if (_aic.history[i].type == History.Type.GeneralStaffResponse)
            {
                Response r = Global.ai.aiResponseData.generalStaffResponse[_aic.history[i].refNum];
                fullText += "<color=#9F9F9EFF>";
                if (_aic.history[i].month < 10) { fullText += "0"; }
                fullText += _aic.history[i].month + "/";
                if (_aic.history[i].day < 10) { fullText += "0"; }
                fullText += _aic.history[i].day + "/";
                if (_aic.history[i].year < 10) { fullText += "0"; }
                fullText += _aic.history[i].year;
                fullText += "</color> ";
                fullText += string.Format(r.lineText, _aic.history[i].info);
            }
            if (i < _aic.history.Count - 1)
            {
                fullText += "\n";
            }
        }
        staffHistory.text = fullText;
    }
    /// <summary>
    /// Resets the area strip to hidden and shows the staff panel with staggered slides, enabling
    /// the edit button before the last strip arrives. It then loops until Fire2 is pressed outside
    /// area editing, runs QuickUpdateStaffInfo every 31 frames, and hides the panel at the end.
    /// </summary>
    public IEnumerator StaffSlideCo()
    {
        areaSlide.anchoredPosition = new Vector2(slidedIn, areaSlide.anchoredPosition.y);
        yield return null;
        staffPanelCG.alpha = 1;
        for (int i = 0; i < staffSlides.Length - 1; i++)
        {
            StartCoroutine(PanelSlide(staffSlides[i], true));
            yield return new WaitForSecondsRealtime(betweenSlideDelay);
        }
        editAreaBtn.interactable = true;
        yield return StartCoroutine(PanelSlide(staffSlides[staffSlides.Length - 1], true));
        staffPanelCG.blocksRaycasts = true;
        staffPanelCG.interactable = true;
        bool close = false;
        int checkStateUpdate = 30;
        // Looked up once; if no worker is set, the panel closes straight away.
        AI_staff ais = null;
        if (currentStaff != null)
        {
            ais = currentStaff.GetComponent<AI_staff>();
        }
        else if (currentStaff == null)
        {
            close = true;
        }
        while (!close)
        {
            // Fire2 is ignored while editArea is set, so ending area editing does not also close
            // the panel.
            if (Input.GetButtonDown("Fire2") && !editArea)
            {
                close = true;
            }
            if (currentStaff != null)
            {
                if (checkStateUpdate > 0)
                {
                    checkStateUpdate--;
                }
                else if (checkStateUpdate >= 0)
                {
                    QuickUpdateStaffInfo(currentStaff, ais);
                    checkStateUpdate = 30;
                }
            }
            yield return null;
        }
        HidePanel(staffPanelCG, staffSlides);
    }
    #endregion

    #region Personal Slide
    /// <summary>
    /// Moves a strip along x between the hidden position (slidedIn) and the visible one
    /// (slidedOut), keeping its y; _out true shows the strip. Progress uses unscaled time, so
    /// slides play even when the time scale is 0. The curve value is not clamped, so the strip can
    /// overshoot, and it snaps to the exact target at the end.
    /// </summary>
    public IEnumerator PanelSlide(RectTransform _rt, bool _out)
    {
        //target position, start pos
        if (_out)
        {
            Vector2 target = new Vector2(slidedOut, _rt.anchoredPosition.y);
            Vector2 startPos = new Vector2(slidedIn, _rt.anchoredPosition.y);
            for (float i = 0; i < 1; i += Time.unscaledDeltaTime * slideSpeed)
            {
                _rt.anchoredPosition = Vector2.LerpUnclamped(startPos, target, slideCurve.Evaluate(i));
                yield return null;
            }
            _rt.anchoredPosition = target;
        }
        else if (!_out)
        {
            Vector2 target = new Vector2(slidedIn, _rt.anchoredPosition.y);
            Vector2 startPos = new Vector2(slidedOut, _rt.anchoredPosition.y);
            for (float i = 0; i < 1; i += Time.unscaledDeltaTime * slideSpeed)
            {
                _rt.anchoredPosition = Vector2.LerpUnclamped(startPos, target, slideCurve.Evaluate(i));
                yield return null;
            }
            _rt.anchoredPosition = target;
        }
    }
    #endregion
}
