/*
 * Keeps the list of hired staff and handles the operations on them: restoring them from the
 * current save, charging wages into this month's totals, carrying a picked-up staff member under
 * the mouse until dropped, and deciding whether a perk may be trained. Awake registers the
 * instance as Global.staff, through which other scripts reach staffList and staffPerkData.
 * FireStaff and the refund path of PickUpCo remove members from staffList, and the wage code skips
 * null entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Staff : MonoBehaviour {
	public GameObject[] staffObj;
	public List<AIController> staffList = new List<AIController>();
	public Transform caster;
	/// <summary>
	/// Screen width over height, taken once in Awake: 1920 by 1080 gives about 1.78.
	/// FindOnScreenPos uses it to widen the horizontal offset.
	/// </summary>
	float horizontalRatio;
	public LayerMask dropLayer;
	public GameObject levelUpFX;
	public AudioClip[] maidenVoice;
	public AudioClip[] bartenderVoice;
	public AudioClip[] handymanVoice;
	public AudioClip[] receptionistVoice;
	public AudioClip[] barVoice;
	public AnimationCurve toleranceBaseCurve;
	public Sprite[] staffFaceIcon;
	public string[] staffText;
	public AnimationCurve clerkWaitTime;

	[Header("[Staff Perks] ===========================================================================================")]
	public StaffPerkData staffPerkData;

	void Awake() {
		Global.staff = this;
		horizontalRatio = (float)Screen.width * 1f / (float)Screen.height * 1f;
		staffDropPlane.SetActive(true);
	}

	void LoadGameStart() {
		StartCoroutine("LoadGameStaffSpawnCo");
	}

	public IEnumerator LoadGameStaffSpawnCo() {
		// Spawning starts one frame later, after the current frame's Awake and Start calls have
		// run.
		yield return null;

		for(int a=0;a<Global.currentSaveData.staffArr.Length;a++) {
			StaffData sd = Global.currentSaveData.staffArr[a];
			GameObject ai = (GameObject) Instantiate(staffObj[sd.staffType],Loader.ConvertFToV3(sd.staffPos),Loader.ConvertFToQ(sd.staffRot));
			AIController aic = ai.GetComponent<AIController>();

			aic.happiness=sd.happiness;
			aic.tiredness=sd.tiredness;
			aic.bladder=sd.bladder;
			aic.patience=sd.patience;
			aic.aName=sd.staffName;
			aic.aState=sd.aState;
			aic.aInfo=sd.aInfo;
			aic.aWage=sd.aWage;
			aic.aAbility=sd.aAbility;
			aic.aPotential=sd.aPotential;
			aic.GetComponent<Animator>().SetBool("Existed",true);
			aic.justDropped=true;
			aic.SendMessage("Decide");

			AI_staff ais = aic.GetComponent<AI_staff>();

			for(int b=0;b<sd.history.Length;b++) {
				aic.history.Add(sd.history[b]);
			}
			ais.exp=sd.exp;
			ais.level=sd.level;
			ais.haveAreaToCover=sd.haveAreaToCover;
			for(int c=0;c<sd.areaArr.Length;c++) {
				// Each saved area is a child index under the grid root, resolved back to its
				// GridPanel.
				ais.coverArea.Add(Global.grid.gridRoot.GetChild(sd.areaArr[c]).GetComponent<GridPanel>());
			}
			// Exactly 32 perk flags are copied, so both the saved and the live arrays must hold at
			// least 32.
			for(int d=0;d<32;d++) {
				ais.perks[d]=sd.perks[d];
			}
			aic.SetSpeedBasedOnPerk();

			ais.trainForPerk=sd.trainForPerk;
			ais.perkToTrain=sd.perkToTrain;
			ais.trainingRemaining=sd.trainingRemaining;

			ais.baseImg=sd.baseImg;
			ais.eyeImg=sd.eyeImg;
			ais.bodyImg=sd.bodyImg;
			ais.isMale=sd.isMale;
			ais.mouthImg=sd.mouthImg;
			ais.hairImg=sd.hairImg;
			ais.browImg=sd.browImg;
			ais.fAddImg=sd.fAddImg;
			ais.accImg=sd.accImg;
			ais.noseImg=sd.noseImg;

			ais.p_clean=sd.p_clean;
			ais.p_repair=sd.p_repair;
			ais.p_water=sd.p_water;
			ais.p_table=sd.p_table;
			ais.p_cook=sd.p_cook;
			ais.p_research=sd.p_research;
			ais.p_bartend=sd.p_bartend;
			ais.p_gdServe=sd.p_gdServe;
			ais.p_improveMead=sd.p_improveMead;
			ais.p_reception=sd.p_reception;
			ais.p_shop=sd.p_shop;
			ais.p_info=sd.p_info;

			staffList.Add(aic);

			// Two frames pass per staff member, spreading the instantiation: ten staff take about
			// twenty frames.
			yield return null;
			yield return null;
		}
	}

    public void PayWage() {
        StartCoroutine("PayWageCo");
    }

    /// <summary>
    /// Charges each listed member's wage, adds it to this month's wage total and has the member
    /// evaluate it. count includes null entries, so the coroutine yields after every fifth entry.
    /// Twelve entries pause after the fifth and tenth and finish in the third frame.
    /// </summary>
    public IEnumerator PayWageCo() {
        int count = 0;
        for(int i=0;i<staffList.Count;i++) {
            if(staffList[i] != null) {
                int r = staffList[i].aWage;
                Global.money.RemoveGold(r);
                Global.policy.thisMonth.staffWage += r;
                staffList[i].GetComponent<AI_staff>().EvaluateWageMonthly();
            }

            count++;
            if(count >= 5) {
                yield return null;
                count=0;
            }
        }
    }
    
    public AIController currentAI;

    public float wageMaginot;

    public void PickUp(AIController _ai) {
        currentAI=_ai;

        StartCoroutine(PickUpCo());
    }

    public int TotalWage() {
        int r = 0;
        if(staffList.Count>0) {
            for(int i=0;i<staffList.Count;i++) {
                if(staffList[i]!=null) {
                    r+=staffList[i].aWage;
                }
            }
        }
        return r;
    }

    public IEnumerator PickUpCo() {
        float pickedUpTime = Time.realtimeSinceStartup;
        Vector3 offSet = Vector3.zero;
        bool offSetSet = false;

        // On a first pick-up the offset stays zero, so the staff member snaps to the cursor's
        // ground point. The start time is also moved back 0.4 s, leaving only 0.1 s before a click
        // counts.
        if(currentAI.firstPickUp) {
            offSetSet=true;
            currentAI.firstPickUp=false;
            pickedUpTime -= 0.4f;
        }
        while(true) {
            bool canBeDropped = false;
            // Only a perspective main camera is handled; with an orthographic one the loop just
            // waits each frame without moving or dropping the staff member.
            if(!Camera.main.orthographic) {
                Vector3 adjGridPos = Vector3.zero;
                // A segment along the cursor ray, from depth 5 to depth 300, is tested against the
                // ground layer. On a miss the position falls back to the world origin plus the
                // offset.
                Vector3 pointA = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,5));
                Vector3 pointB = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,300));

                RaycastHit hit;
                if (Physics.Linecast(pointA, pointB, out hit, (int)Global.zone.zeroHeightLayer)) {
                    adjGridPos = hit.point;
                }

                // Later pick-ups record the gap between the staff member and the ground point on
                // the first frame, so the grab point stays under the cursor.
                if(!offSetSet) {
                    offSetSet=true;
                    offSet = currentAI.transform.position - adjGridPos;
                }
                currentAI.transform.position = adjGridPos + offSet;

                if (Physics.Linecast(pointA, pointB, (int)dropLayer)) {
                    canBeDropped = true;
                }

                // A left click drops the member only where the same segment also hits dropLayer
                // and at least 0.5 real seconds have passed since pick-up.
                if(Input.GetKeyDown(KeyCode.Mouse0) && canBeDropped && Time.realtimeSinceStartup - pickedUpTime > 0.5f) {
                    currentAI.Drop();
                    currentAI=null;
                    break;
                } else if (Input.GetKeyDown(KeyCode.Mouse1) && currentAI.justHired && !Global.tutorialController.midTutorial && Time.realtimeSinceStartup - pickedUpTime > 0.5f) {
                    currentAI.gameObject.SetActive(false);
                    currentAI.GetComponent<AI_staff>().Fired();
                    Global.staff.staffList.Remove(currentAI);
                    yield return null;
                    yield return null;
                    yield return null;
                    float thisMonthWage = currentAI.aWage * Global.date.ReturnWageRatio();
                    Global.money.AddRefundGold(thisMonthWage,currentAI.transform.position);
                    yield return null;
                    Destroy(currentAI.gameObject);

                    Global.panel.ActivateFourBar();
                    currentAI=null;
                    break;
                }
            }
            yield return null;
        }
    }

    Vector3 targetPos;
    public GameObject staffDropPlane;

    /// <summary>
    /// Maps the mouse into the main camera's orthographic view: normalised 0..1 coordinates become
    /// -size..+size, with x also scaled by horizontalRatio. With size 10 on a 16:9 screen, the
    /// top-right corner gives about (17.8, 10). The caster casts 100 units forward from there
    /// against dropLayer, and a miss returns the zero vector.
    /// </summary>
    public Vector3 FindOnScreenPos() {
        Vector3 r = Vector3.zero;

        Vector3 mPos = new Vector3(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height,0);
        mPos.y = (mPos.y*Global.controller.mainCam.orthographicSize*2) - Global.controller.mainCam.orthographicSize;
        mPos.x = ((mPos.x*Global.controller.mainCam.orthographicSize*2) - Global.controller.mainCam.orthographicSize) * horizontalRatio;
        caster.localPosition = mPos;

        RaycastHit h;
        if(Physics.Raycast(caster.position, caster.forward, out h, 100, dropLayer)) {
            r = h.point;
        }

        return r;
    }

    public void FireStaff(AIController _ai) {
        staffList.Remove(_ai);
        _ai.StaffFired();
    }

    /// <summary>
    /// A perk already owned is never trainable. Some pairs are ordered: perk 1 needs perk 0, and
    /// owning 1 blocks training 0. Likewise perk 6 needs 5 and blocks 5, and perk 12 needs 11. The
    /// perk must also be enabled for the current level and available for this member's staffRef.
    /// </summary>
    public bool CheckIfPerkCanBeTrained(AI_staff _ais, int _num) {
        bool r = false;
        if(!_ais.perks[_num]) {
            r = true;
            switch(_num) {
                case 0:
                    if(_ais.perks[1]) {
                        r = false;
                    }
                break;
                case 1:
                    if(!_ais.perks[0]) {
                        r = false;
                    }
                break;
                case 5:
                    if(_ais.perks[6]) {
                        r = false;
                    }
                break;
                case 6:
                    if(!_ais.perks[5]) {
                        r = false;
                    }
                break;
                case 12:
                    if(!_ais.perks[11]) {
                        r = false;
                    }
                break;
            }
        }
        if(r && !Global.currentLevel.trainablePerks[_num]) {
            r = false;
        }
        if(r && !staffPerkData.perks[_num].availability[_ais.staffRef]) {
            r = false;
        }
        return r;
    }
}
