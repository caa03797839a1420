/*
 * Runs the admin office panel, where gold buys timed group buffs. Groups are indexed by GroupType
 * (Coupon 0, Discount 1, Magic 2), and each uses buff slot 9 plus that index in
 * Global.buffController. A bar click passes through BarSelected into BarSelectionCo, which either
 * cancels the group's active buff or charges gold, starts the buff and marks the chosen bar.
 * BuffEnded clears a group's active flag and its bar marks. LoadOfficeFromSave restores each
 * group's state and restarts the guest coupon or discount thread.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Apex.AI;
using UnityEngine.UI;

public class OfficeController : MonoBehaviour {
	public CanvasGroup notBuiltPanel;
	public CanvasGroup builtPanel;

	[Header("[Groups] =========================================================================================")]
	public Group[] groups;

	/// <summary>
	/// Handle to the running BarSelectionCo, so that a new click can stop the previous run before
	/// starting its own.
	/// </summary>
	IEnumerator BarSelection;

	[Header("[Layout] =========================================================================================")]
	public float space = -41f;

	[Header("[Animation] =========================================================================================")]
	public float showSpeed = 5;
	public float hideSpeed = 3;

	public enum GroupType {
		Coupon,
		Discount,
		Magic
	}

	void Awake() {
		Global.officeController = this;
	}

	void Start() {
		UpdatePanelLayout();
	}

	public bool IsAdminOfficeBuilt() {
		bool b = false;

		// Any exception during the room scan is logged and the method returns b. A failure before
		// an office is found therefore reads as not built.
		try {
			for (int i = 0; i < Global.zone.roomRoot.childCount; i++) {
				Room r = Global.zone.roomRoot.GetChild(i).GetComponent<Room>();
				if (r.type == Room.RoomType.Office) {
					b = true;
					break;
				}
			}
		}
		catch (Exception e) {
			Debug.Log("Something went wrong during checking if Admin office is built. " + e);
		}

		return b;
	}

	public void ShowPanel() {
		// check if office is built
		bool isBuilt = IsAdminOfficeBuilt();

		// interactable is checked so that ShowCG or HideCG is called only when a panel's state has
		// to change.
		if (isBuilt) {
			if (!builtPanel.interactable) {
                Global.ShowCG(builtPanel);
            }
			if (notBuiltPanel.interactable) {
                Global.HideCG(notBuiltPanel);
            }
		}
		else if (!isBuilt) {
			if (builtPanel.interactable) {
                Global.HideCG(builtPanel);
            }
			if (!notBuiltPanel.interactable) {
                Global.ShowCG(notBuiltPanel);
            }
		}
	}

	#region Layout
	public void UpdatePanelLayout() {
		int c = 0;

		for (int i = 0; i < groups.Length; i++) {
			for (int j = 0; j < groups[i].groupBars.Length; j++) {
				// Unlocked bars are stacked with one counter shared by all groups, not one per
				// group. For example, with two unlocked bars in group 0, group 1's first unlocked
				// bar sits at 2 * space. unlockStage must be at least as long as groupBars. Locked
				// bars are deactivated, and BarSelectionCo skips inactive bars.
				if (groups[i].unlockStage[j] <= Global.currentLevel.levelInt) {
					groups[i].groupBars[j].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, c * space);
					c++;
				}
				else if (groups[i].unlockStage[j] > Global.currentLevel.levelInt) {
					groups[i].groupBars[j].gameObject.SetActive(false);
				}
			}
		}
	}
	#endregion Layout

	#region Save
	public void LoadOfficeFromSave() {
        // loop all group buffs
        for (int i = 0; i < Global.currentSaveData.groupData.Length; i++) {   
            try {
                groups[i].isActive = Global.currentSaveData.groupData[i].isActive;
                groups[i].currentActive = Global.currentSaveData.groupData[i].currentActive;
            }
            catch (Exception e) {
                Debug.Log("Error loading office group buff. Skipping " + i + ". " + e);
            }
        }

        // reobtain the group buffs if any
        for (int i = 0; i < groups.Length; i++) {           
            if (groups[i].isActive) {
                // update visuals to remind which is active                        
                for (int j = 0; j < groups[i].groupBars.Length; j++) {                 
                    // currentActive is compared here with the bar's array index, but
                    // BarSelectionCo stores the bar's refNum. The restored bar matches only if
                    // each refNum equals its index.
                    if (j == groups[i].currentActive) {                        
                        groups[i].groupBars[j].ShowTickImmediate();

                        // update tip text
                        int k = i + 9;
                        Global.buffController.buffs[k].GetComponent<Tip>().tipText = groups[i].groupBars[j].buffName;

                        // update coupon type
                        switch (i) {
                            case 0:
                                Global.guest.StartCouponThread(groups[i].groupBars[j].couponType);
                                break;
                            case 1:
                                Global.guest.StartDiscountThread(groups[i].groupBars[j].couponType);
                                break;
                        }
                    } 
                    else if (j != groups[i].currentActive) {
                        groups[i].groupBars[j].ShowCrossImmediate();
                    }
                }
            }
        }
	}
	#endregion Save

	public void BarSelected(AdminBar _incoming) {
		// Stopping the previous run cuts off its staggered bar animation partway. Any state
		// changes it made before its first yield remain.
		if (BarSelection != null) {
			StopCoroutine(BarSelection);
		}
		BarSelection = BarSelectionCo(_incoming);
		StartCoroutine(BarSelection);
	}

	public IEnumerator BarSelectionCo(AdminBar _incoming) {
		int groupInt = (int)_incoming.group;
		Group selectedGroup = groups[groupInt];

		// if group is already active
		if (selectedGroup.isActive) {
			selectedGroup.isActive = false;

			// cancel effect
			switch (_incoming.group) {
				case GroupType.Coupon:
					Global.buffController.buffs[9].ForceEndAndClearBuff();
					Global.guest.EndCouponThread();
					break;
				case GroupType.Discount:
					Global.buffController.buffs[10].ForceEndAndClearBuff();
					Global.guest.EndDiscountThread();
					break;
				case GroupType.Magic:
					Global.buffController.buffs[11].ForceEndAndClearBuff();
					break;
			}

			List<AdminBar> bars = new List<AdminBar>();
			// make list of bars that are active
			for (int i = 0; i < selectedGroup.groupBars.Length; i++) {
				if (selectedGroup.groupBars[i].gameObject.activeSelf) {
					bars.Add(selectedGroup.groupBars[i]);
				}
			}

			// Bars reset one at a time, 0.1 s of real time apart, so the animation is unaffected
			// by Time.timeScale.
			for (int i = 0; i < bars.Count; i++) {
				bars[i].ShowNothing();
				yield return new WaitForSecondsRealtime(0.1f);
			}
		}
		// if group is not active
		else if (!selectedGroup.isActive) {

			// check to see if player have enough money
			bool canPay = false;

			// Gold is deducted and added to this month's masterContract before the buff starts.
			// With too little gold the group stays inactive, and only the warning plays, at the
			// clicked bar's first tick object.
			if (Global.money.gold >= _incoming.goldCost) {
                Global.money.AddGold(-_incoming.goldCost);
				Global.policy.thisMonth.masterContract += _incoming.goldCost;
				canPay = true;
			}
			else if (Global.money.gold < _incoming.goldCost) {
				Global.uiSound.PlayNotEnoughtGold();
            	Global.money.ShowNotEnoughGoldMsg(_incoming.tickObj[0].transform.position);
			}
			// if player have enough money
			if (canPay) {
				selectedGroup.isActive = true;

				// start effect
				switch (_incoming.group) {
					case GroupType.Coupon:
						Global.buffController.StartCouponBuff(_incoming.buffName, _incoming.duration);
						break;
					case GroupType.Discount:
						Global.buffController.StartDiscountBuff(_incoming.buffName, _incoming.duration);
						break;
					case GroupType.Magic:
						Global.buffController.StartMagicBuff(_incoming.buffName, _incoming.duration);
						break;
				}

				List<AdminBar> bars = new List<AdminBar>();
				// make list of bars that are active
				for (int i = 0; i < selectedGroup.groupBars.Length; i++) {
					if (selectedGroup.groupBars[i].gameObject.activeSelf) {
						bars.Add(selectedGroup.groupBars[i]);
					}
				}

				for (int i = 0; i < bars.Count; i++) {
					// show the selected bar
					if (_incoming == bars[i]) {
						bars[i].ShowTick();
						selectedGroup.currentActive = bars[i].refNum;

						// update coupon type
						switch (_incoming.group) {
							case GroupType.Coupon:
								Global.guest.StartCouponThread(bars[i].couponType);
								break;
							case GroupType.Discount:
								Global.guest.StartDiscountThread(bars[i].couponType);
								break;
						}
					}
				}

				// hide other bars
				for (int i = 0; i < bars.Count; i++) {
					if (_incoming != bars[i]) {
						bars[i].ShowCross();
						yield return new WaitForSecondsRealtime(0.1f);
					}
				}
			}
		}
	}

	public void BuffEnded(GroupType _incoming) {
		// Uses the same GroupType-to-index mapping as BarSelectionCo. Unlike it, this resets every
		// bar, inactive ones included, with no delay and no buff or guest-thread calls.
		Group selectedGroup = groups[(int)_incoming];
		selectedGroup.isActive = false;

		for (int i = 0; i < selectedGroup.groupBars.Length; i++) {
			selectedGroup.groupBars[i].ShowNothing();
		}
	}

	#region Classes
	[Serializable]
	public class Group {
		public string description;
		public bool isActive;
		public int currentActive;
		public AdminBar[] groupBars;
		public int[] unlockStage;
	}

	[Serializable]
	public class AIAdminEffects {
		public bool freeDrink;
		public bool freeGym;
		public bool freeStudy;
		public bool freeRange;
		public bool freeCoupon;
		public bool halfPrice;
		public bool magicMind;
	}
	#endregion Classes

}
