/*
 * Fills and drives one staff member's row in the staff list. SetStaff binds the row to an
 * AIController, caches its AI_staff and draws everything: name and level, wage, skill and
 * potential bars, a raise request label, role-specific job buttons, a wage arrow, owned perk
 * icons, tiredness and happiness. The bonus, raise, fire and job buttons act on the bound member,
 * and UpdateState redraws the values those actions can change. Methods that check ais or ai do
 * nothing until SetStaff has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StaffBar : MonoBehaviour {
	public AIController ai;
    /// <summary>
    /// Cached by SetStaff and fetched again by UpdateState.
    /// </summary>
    AI_staff ais;

    [Header("[Staff Bar UI] ===============================================================================================")]
    public TMPro.TMP_Text numText;
    public TMPro.TMP_Text nameText;
    public UnityEngine.UI.Text wageText;
    public UnityEngine.UI.Image skillBarFill;
    public UnityEngine.UI.Text skillBarText;
    public UnityEngine.UI.Image potentBarFill;
    public UnityEngine.RectTransform wageArrow;

    //Tiredness
    public UnityEngine.UI.Image staffTirednessFill;
	public UnityEngine.UI.Text staffTirednessText;

    //Happiness
	public UnityEngine.UI.Text staffHappinessText;

    public UnityEngine.UI.Text raiseText;
    public Emoticon emoticon;

    public UnityEngine.Transform bonusBtn;

	[Header("[Staff Bar Job and Perks] ===============================================================================================")]
	public GameObject[] perkIcons;
	public Tip[] perkTips;
	public UnityEngine.UI.Image[] jobBtnsIcons;
	public Tip[] jobTip;
	public GameObject[] disableIcons;

    public UnityEngine.UI.LayoutElement le;

	public void TransitionToQuick() {
		Global.panel.HideAllPanels();
		Global.aiQuickPanel.ShowAIC(ai);
	}

    public void SetStaff(AIController _ai, int _num) {
        ai=_ai;
        ais = ai.GetComponent<AI_staff>();

        numText.text=_num.ToString()+".";
        nameText.text=ai.aName + " (Lv."+ais.level.ToString()+")";
        wageText.text=ai.aWage.ToString();

        // Ability and potential are drawn against 500, so an ability of 250 fills half the bar;
        // Unity clamps fillAmount to 0..1.
        skillBarFill.fillAmount = ai.aAbility/500f;
        skillBarText.text = ai.aAbility.ToString("F0");
        potentBarFill.fillAmount = ai.aPotential/500f;

        // The label shows the pending amount, e.g. Raise15; without a request it is hidden.
        if(ais.requestedForRaise) {
            raiseText.text = "Raise"+ais.raiseAmount.ToString();
            raiseText.gameObject.SetActive(true);
        }else if(!ais.requestedForRaise) {
            raiseText.gameObject.SetActive(false);
        }

        float wageMaginot = 0f;
		// staffRef 0 to 3 picks the role's job icons, tips and wage curve. Any other value leaves
		// the icons as they were and the arrow centred.
		switch(ais.staffRef) {
			case 0:
				for(int a=0;a<jobBtnsIcons.Length;a++) {
					jobBtnsIcons[a].sprite = Global.aiQuickPanel.maidenJobsSprite[a];
					jobTip[a].tipText = Global.aiQuickPanel.maidenJobDesc[a];
				}
				// Positive when the wage is above what the role's curve gives for this ability,
				// negative when below.
				wageMaginot = ai.aWage - Global.levelHappiness.data.maidenCurve.Evaluate(ai.aAbility);
			break;
			case 1:
				for(int a=0;a<jobBtnsIcons.Length;a++) {
					jobBtnsIcons[a].sprite = Global.aiQuickPanel.bartenderJobsSprite[a];
					jobTip[a].tipText = Global.aiQuickPanel.bartenderJobDesc[a];
				}
				wageMaginot = ai.aWage - Global.levelHappiness.data.bartenderCurve.Evaluate(ai.aAbility);
			break;
			case 2:
				for(int a=0;a<jobBtnsIcons.Length;a++) {
					jobBtnsIcons[a].sprite = Global.aiQuickPanel.handymanJobsSprite[a];
					jobTip[a].tipText = Global.aiQuickPanel.handymanJobDesc[a];
				}
				wageMaginot = ai.aWage - Global.levelHappiness.data.handymanCurve.Evaluate(ai.aAbility);
			break;
			case 3:
				for(int a=0;a<jobBtnsIcons.Length;a++) {
					jobBtnsIcons[a].sprite = Global.aiQuickPanel.clerkJobsSprite[a];
					jobTip[a].tipText = Global.aiQuickPanel.clerkJobDesc[a];
				}
                wageMaginot = ai.aWage - Global.levelHappiness.data.receptionistCurve.Evaluate(ai.aAbility);
			break;
		}
		// Every 70 of difference moves the arrow 74 units, clamped to ±74. A wage 35 above the
		// curve puts it at 37; a wage 100 below gives -105.7, pinned at -74.
		wageMaginot/=70;
		wageMaginot*=74;
		wageMaginot = Mathf.Clamp(wageMaginot,-74,74);
		wageArrow.anchoredPosition = new Vector2(wageMaginot,0);
		UpdateToggleJob();

        // Owned perk indexes are gathered in ascending order and shown in the first icons; the
        // remaining icons are hidden, and owned perks beyond the icon count are not shown. With
        // perks 2 and 7 owned and four icons, icons 0 and 1 show them and icons 2 and 3 are
        // hidden.
        List<int> actives = new List<int>();

        for(int a=0;a<ais.perks.Length;a++) {
            if(ais.perks[a]) {
                actives.Add(a);
            }
        }

        int count = actives.Count;
        for(int a=0;a<perkIcons.Length;a++) {
            if(count>a) {
                perkIcons[a].GetComponent<Image>().sprite = Global.staff.staffPerkData.perks[actives[a]].icon;
				string temp = Global.staff.staffPerkData.perks[actives[a]].perkName;
				// The tooltip is the perk name, a blank line, then its description.
				temp = temp + "\n\n" + Global.staff.staffPerkData.perks[actives[a]].description;
				perkTips[a].tipText = temp;
                perkIcons[a].SetActive(true);
            }else if(count<=a) {
                perkIcons[a].SetActive(false);
            }
        }

        // Shows the inverse of tiredness, treating 100 as the top: tiredness 30 fills the bar to
        // 0.7 and reads 70%.
        staffTirednessFill.fillAmount = 1-(ai.tiredness/100f);
        staffTirednessText.text = (100-ai.tiredness).ToString("F0")+"%";

        // Only the number is set here; the emoticon is updated by UpdateState.
        staffHappinessText.text=ai.happiness.ToString("F0");

    }

    /// <summary>
    /// Needs a bound, unfired staff member. With enough gold it records history entry 6 holding the
    /// bonus amount, calls BonusWage and redraws. Otherwise it plays the not-enough-gold sound and
    /// shows the message at the bonus button.
    /// </summary>
    public void GiveBonusToStaff() {
        if(ais!=null) {
			if(!ai.fired) {
				if(Global.money.gold>=Global.policy.staffBonus) {
					Global.uiSound.PlayMoneySpend();
					History h = new History();
					h.refNum = 6;
					h.type = History.Type.GeneralStaffResponse;
					h.info = new string[1];
					h.info[0]=Global.policy.staffBonus.ToString();
					h.primaryInt = Global.policy.staffBonus;
					ai.AddHistory(h);
					ai.BonusWage();
					UpdateState();
				}else if(Global.money.gold<Global.policy.staffBonus) {
					Global.uiSound.PlayNotEnoughtGold();
					Global.money.ShowNotEnoughGoldMsg(bonusBtn.position);
				}
			}
        }
    }

    /// <summary>
    /// The spend sound plays in either case. A pending request is granted at its requested amount,
    /// its label hidden and its mail trashed. Without one, a raise of 10 is recorded as history and
    /// RaiseWage is called.
    /// </summary>
    public void RaiseStaffWage() {
        if(ai!=null) {
			if(!ai.fired && ais!=null) {
                Global.uiSound.PlayMoneySpend();
                if(ais.requestedForRaise) {

                    raiseText.gameObject.SetActive(false);

                    History h = new History();
                    h.refNum = 5;
                    h.type = History.Type.GeneralStaffResponse;
                    h.info = new string[1];
                    h.info[0]=ais.raiseAmount.ToString();
                    h.primaryInt = ais.raiseAmount;
                    ai.AddHistory(h);
                    ais.ReceivedRaise(ais.raiseAmount);
                    Global.mailController.TrashMail(ais.myMail);
                }else if(!ais.requestedForRaise) {
                    History h = new History();
                    h.refNum = 5;
                    h.type = History.Type.GeneralStaffResponse;
                    h.info = new string[1];
                    h.info[0]="10";
                    h.primaryInt = 10;
                    ai.AddHistory(h);
                    ai.RaiseWage();
                }
                UpdateState();
            }
        }
    }

    /// <summary>
    /// Removes the member through Staff.FireStaff and records history entry 4 with one empty info
    /// slot. It then refreshes the staff manager panel and hides any open tooltip.
    /// </summary>
    public void FireStaff() {
        if(ai!=null) {
			if(!ai.fired) {
                Global.staff.FireStaff(ai);
                History h = new History();
                h.refNum = 4;
                h.type = History.Type.GeneralStaffResponse;
                h.info = new string[1];
                ai.AddHistory(h);
                Global.staffManager.UpdatePanel();
                Global.tooltip.HideTooltip();
			}
        }
    }

    /// <summary>
    /// Buttons 0 to 2 map to the role's job flags in the same order UpdateToggleJob reads them, so
    /// icons and flags stay matched. Other values change nothing.
    /// </summary>
    public void ToggleJob(int _num) {
		if(ais!=null) {
			switch(ais.staffRef) {
				case 0:
					if(_num==0) {
						ApplyToggle(ref ais.p_table,_num);
					}else if(_num==1) {
						ApplyToggle(ref ais.p_cook,_num);
					}else if(_num==2) {
						ApplyToggle(ref ais.p_research,_num);
					}
				break;
				case 1:
					if(_num==0) {
						ApplyToggle(ref ais.p_bartend,_num);
					}else if(_num==1) {
						ApplyToggle(ref ais.p_gdServe,_num);
					}else if(_num==2) {
						ApplyToggle(ref ais.p_improveMead,_num);
					}
				break;
				case 2:
					if(_num==0) {
						ApplyToggle(ref ais.p_clean,_num);
					}else if(_num==1) {
						ApplyToggle(ref ais.p_water,_num);
					}else if(_num==2) {
						ApplyToggle(ref ais.p_repair,_num);
					}
				break;
				case 3:
					if(_num==0) {
						ApplyToggle(ref ais.p_reception,_num);
					}else if(_num==1) {
						ApplyToggle(ref ais.p_shop,_num);
					}else if(_num==2) {
						ApplyToggle(ref ais.p_info,_num);
					}
				break;
			}
		}
    }

    public void UpdateToggleJob() {
        if(ais!=null) {
			switch(ais.staffRef) {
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
    /// The ref parameter lets ToggleJob flip the chosen AI_staff field in place; the disable icon
    /// is shown while the job is off.
    /// </summary>
    void ApplyToggle(ref bool _job, int _num) {
        _job = !_job;
        disableIcons[_num].SetActive(!_job);
    }

    /// <summary>
    /// Unlike the null-checked button handlers, this uses ai directly, so it must run only after
    /// SetStaff.
    /// </summary>
    public void UpdateState() {
        ais = ai.GetComponent<AI_staff>();
        nameText.text=ai.aName + " (Lv."+ais.level.ToString()+")";
        wageText.text=ai.aWage.ToString();

        if(ais.requestedForRaise) {
            raiseText.text = "Raise"+ais.raiseAmount.ToString();
            raiseText.gameObject.SetActive(true);
        }else if(!ais.requestedForRaise) {
            raiseText.gameObject.SetActive(false);
        }
        staffTirednessFill.fillAmount = 1-(ai.tiredness/100f);
        staffTirednessText.text = (100-ai.tiredness).ToString("F0")+"%";
		emoticon.SetEmoticon(ai.happiness);
        staffHappinessText.text=ai.happiness.ToString("F0");

        // Same wage arrow calculation as SetStaff, without reloading job icons or perks.
        float wageMaginot = 0f;
		switch(ais.staffRef) {
			case 0:
				wageMaginot = ai.aWage - Global.levelHappiness.data.maidenCurve.Evaluate(ai.aAbility);
			break;
			case 1:
				wageMaginot = ai.aWage - Global.levelHappiness.data.bartenderCurve.Evaluate(ai.aAbility);
			break;
			case 2:
				wageMaginot = ai.aWage - Global.levelHappiness.data.handymanCurve.Evaluate(ai.aAbility);
			break;
			case 3:
                wageMaginot = ai.aWage - Global.levelHappiness.data.receptionistCurve.Evaluate(ai.aAbility);
			break;
		}
		wageMaginot/=70;
		wageMaginot*=74;
		wageMaginot = Mathf.Clamp(wageMaginot,-74,74);
		wageArrow.anchoredPosition = new Vector2(wageMaginot,0);
    }
}
