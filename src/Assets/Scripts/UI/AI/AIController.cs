/*
 * Holds the state of one tavern character (guest, staff and other kinds): 0–100 needs such as
 * happiness, patience, tiredness and drunkenness, its wants, a history log, and links to its
 * Animator, Navigate and FX pivot found in Awake. Mouse callbacks open the quick panel on left
 * click and start a pick-up on right click. PickUpStaff hands off to Global.aiReset, PickUp
 * freezes navigation, and Drop later schedules ResumeAgent at 0.9 s and DropDelay at 1 s.
 * ShowExpression and StopExpression create particle effects on first use and keep one posture
 * coroutine running while any effect is active. EvaluatePrice and EvaluateRoomIntPrice turn a
 * price into a fraction and roll it against a probability curve.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// Flags for the free items and the half-price discount a character holds; Serializable so they
/// appear in the Inspector.
/// </summary>
[Serializable]
public class CouponAndDiscounts
{
    public bool freeDrink;
    public bool freeGym;
    public bool freeStudy;
    public bool freeRange;
    public bool freeSpa;
    public bool discountHalfPrice;
}

/// <summary>
/// Renderers that DetectMesh caches and that ToggleVisibleMesh switches on and off together.
/// </summary>
[Serializable]
public class VisibleMesh
{
    public SkinnedMeshRenderer smr;
    public MeshRenderer[] mr;
}

/// <summary>
/// Awake reads Animator, Navigate and AI_Maestro from this GameObject, so headRef and fxPivot must
/// be assigned in the prefab before Awake runs.
/// </summary>
public class AIController : MonoBehaviour
{
    public enum State
    {
        None,
        EnteringTavern,
        FreeRoaming,
        LeavingTavern,
        PickedUp,
        OpenToFight
    }

    public enum Type
    {
        None,
        Guest,
        Staff,
        Agent,
        Enemy,
        Champion
    }

    public Type type;
    public CouponAndDiscounts cad;
    public string aName;
    public State state;
    public bool canBreakAway;
    [HideInInspector] public string aInfo;
    public int aAbility;
    public int aAddedAbility;
    [HideInInspector] public int aWage;
    [HideInInspector] public int aPotential;
    [HideInInspector] public Sprite aFaceIcon;
    [HideInInspector] public int aAcc;

    /// <summary>
    /// Status text for display; PickUp sets it to "Picked up.".
    /// </summary>
    public string aState;

    /// <summary>
    /// The adder methods clamp these to 0–100, but MusicBlessCo adds to happiness directly without
    /// AddHappiness.
    /// </summary>
    public float happiness;
    public float tiredness;
    public float bladder;
    public float drunk;

    public Transform headRef;
    public Transform lHandRef;
    public Transform rHandRef;

    public GameObject couponInHand;
    public bool canBePickedUp = true;
    [HideInInspector] public int colorRef;

    [HideInInspector] public Animator anim;
    [HideInInspector] public Transform lookTarget;
    [HideInInspector] public bool look;
    [HideInInspector] public float lookWeight;

	public AudioSource speaker;

    public bool wantsRoom;
    public bool wantsSharedRoom;
    public bool wantsDrink;
    public bool wantsFood;
    public bool wantsStudy;
    public bool wantsSpa;
    public bool wantsWorkout;
    public bool wantsFight;
    public bool bookedRoom;
    public bool wantsRestroom;
    public bool wantsBuy;
    public bool wantsSell;
    public bool wantsGamble;
    public bool wantsRange;
    public float addRep;
    public bool isDrunk;

	public bool flee;
    [HideInInspector] public bool fireBlessed;
    [HideInInspector] public bool musicBlessed;

    public GameObject mesh;

    [HideInInspector] public bool leavingUnhappy;

    public float totalMusicHappiness;
    /// <summary>
    /// Stays true while a MusicBlessCo runs, so MusicBless starts at most one at a time per
    /// character.
    /// </summary>
    bool midMusicBless;

    public GameObject fxPivot;

    /// <summary>
    /// Chosen in Awake from the tag and left null for any other tag. DropDelay plays clip 0, a left
    /// click picks from index 1 up, and a pick-up picks from the whole array.
    /// </summary>
    AudioClip[] voiceArr;

    /// <summary>
    /// Starts at 100 in Awake; LoseGuestPatience uses it up before it touches happiness.
    /// </summary>
    public float patience;

    [HideInInspector] public Navigate nav;
    /// <summary>
    /// Time of the last voice clip; left clicks wait 1.5 s after it and drops wait 4 s.
    /// </summary>
    float lastVoice;

    public GameObject meshObj;
    public VisibleMesh vMesh;

    public AI_Maestro aim;
    [HideInInspector] public InvasionBar ib;

    [HideInInspector] public bool justDropped;
    [HideInInspector] public bool pickedUp;

    public AnimationCurve abilitySpeed;

    public bool justHired;

    public GameObject[] acc;

    /// <summary>
    /// AddHistory appends here and can merge repeated entries into the last one.
    /// </summary>
    public List<History> history = new List<History>();

    [HideInInspector] public bool arrived;

    [HideInInspector] public int totalGoldSpent;
    [HideInInspector] public float additionalRep;

    [HideInInspector] public AI_staff ais;

	[HideInInspector] public bool firstPickUp = true;

    public bool fired;

    public FXPivot fx;
    /// <summary>
    /// Handle of the running CorrectFXPosture coroutine, or null when none runs.
    /// </summary>
    IEnumerator FXCo;

    /// <summary>
    /// Shows or hides the coupon prop, if there is one.
    /// </summary>
    public void CheckShowCoupon(bool _show)
    {
        if(couponInHand!=null)
        {
            couponInHand.SetActive(_show);
        }
    }

    /// <summary>
    /// When _check is true, destroys the coupon prop and clears the caller's flag through ref, so a
    /// later call with the same flag does not destroy again.
    /// </summary>
    public void DeleteCouponObj(ref bool _check)
    {
        if(_check)
        {
            if(couponInHand!=null)
            {
                Destroy(couponInHand);
            }
            _check = false;
        }

        if(couponInHand!=null)
        {
            couponInHand.SetActive(true);
        }
    }

    /// <summary>
    /// Example: 95 + 10 becomes 100, and 5 - 8 becomes 0.
    /// </summary>
    public void AddHappiness(float _amount)
    {
        happiness += _amount;
        happiness = Mathf.Clamp(happiness, 0f, 100f);
    }

    /// <summary>
    /// Patience absorbs losses first. Example: patience 3 and amount 5 give patience 0 and leave
    /// happiness alone; the next call of 5 takes happiness down by 5.
    /// </summary>
    public void LoseGuestPatience(float _amount)
    {
        if (patience > 0f)
        {
            patience -= _amount;
            patience = Mathf.Clamp(patience, 0f, 100);
        }
        else if (patience <= 0f)
        {
            AddHappiness(-_amount);
        }
    }

    public void AddGuestPatience(float _amount)
    {
        patience += _amount;
        patience = Mathf.Clamp(patience, 0f, 100);
    }

    /// <summary>
    /// Adds 10 to 15 happiness.
    /// </summary>
    public void FireBless()
    {
        AddHappiness(10f + UnityEngine.Random.Range(0f, 5f) );
    }

    /// <summary>
    /// A drunk character has drunk reset to 0 and gains 3–6 happiness, counted into
    /// totalMusicHappiness; isDrunk itself is left unchanged here.
    /// </summary>
    public void MusicBless(RangedMusic _rm)
    {
        if(isDrunk)
        {
            drunk = 0f;

            float happinessModifier = UnityEngine.Random.Range(3f, 6f);
            AddHappiness(happinessModifier);
            totalMusicHappiness += happinessModifier;

           
        }

        // Further calls while a session runs only apply the sobering part above.
        if (midMusicBless == false)
        {
            StartCoroutine(MusicBlessCo(_rm));
        }
        
    }

    /// <summary>
    /// Waits a few frames before showing the music effect. Each loop lasts 5 seconds and adds 1
    /// happiness at each of the first four seconds, so +4 per cycle. After each cycle it stops if
    /// the music source is gone, not playing, or farther than its effectiveDist.
    /// </summary>
    public IEnumerator MusicBlessCo(RangedMusic _rm)
    {
        midMusicBless = true;
        yield return null;
        yield return new WaitForEndOfFrame();
        yield return null;
        ShowExpression(FXPivot.Particle.music);

		bool continueToBeMusiced = true;
        while (continueToBeMusiced)
        {
		    yield return new WaitForSeconds(1f);
		    happiness += 1f;
            totalMusicHappiness += 1f;
		    yield return new WaitForSeconds(1f);
		    happiness += 1f;
            totalMusicHappiness += 1f;
		    yield return new WaitForSeconds(1f);
		    happiness += 1f;
            totalMusicHappiness += 1f;
		    yield return new WaitForSeconds(1f);
		    happiness += 1f;
            totalMusicHappiness += 1f;
		    yield return new WaitForSeconds(1f);

            // Unity's == also counts a destroyed object as null, so a removed music source ends
            // the loop.
            if(_rm == null)
            {
                continueToBeMusiced = false;
            }
            else if (_rm != null)
            {
                bool check = true;

                if (_rm.CheckIfPlaying() == false)
                {
                    check = false;
                    continueToBeMusiced = false;
                }

                if (check)
                {
                    float dist = Vector3.Distance(this.transform.position, _rm.transform.position);

                    if (dist > _rm.effectiveDist)
                    {
                        continueToBeMusiced = false;
                    }
                }
               
            }

           
        }

        yield return new WaitForSeconds(1f);
        StopExpression(FXPivot.Particle.music);

		yield return null;
        // Nothing in this class resets totalMusicHappiness, so the entry reports the running total
        // across all sessions, including the sobering bonus.
        if(totalMusicHappiness>0f)
        {
            History _nh = new History();
            _nh.refNum = 0;
            _nh.type = History.Type.Misc;
            _nh.info = new string[1];
            _nh.info[0] = "+" + totalMusicHappiness.ToString("F0");
            AddHistory(_nh);
        }

       
        midMusicBless = false;
    }


    /// <summary>
    /// Example: drunk 50 plus 15 gives 65, which is at least 60, so the character counts as drunk.
    /// Every call at or above 60 shows the drunk effect again and sets speed 0.7.
    /// </summary>
    public void AddAlcohol(float _amount)
    {
        drunk += _amount;
        drunk = Mathf.Clamp(drunk, 0f, 100f);

        if (drunk >= 60)
        {
            isDrunk = true;
            ShowExpression(FXPivot.Particle.drunk);
            nav.SetUnitSpeed(0.7f);

            // Starts Navigate's Drunk coroutine only when its drunkCo flag says none runs.
            if (GetComponent<Navigate>().drunkCo==false)
            {
                StartCoroutine(GetComponent<Navigate>().Drunk());
            }
        }
    }

    public void StartVomit()
    {
        ShowExpression(FXPivot.Particle.vomit);
        // Places the vomit half a unit in front of the character.
        Global.dirt.AddVomit(transform.position + transform.forward * 0.5f);
    }

    public void EndVomit()
    {
        StopExpression(FXPivot.Particle.vomit);
    }

    /// <summary>
    /// Unity calls this during the IK pass. The lookTarget check turns look off when the target is
    /// gone, so SetLookAtPosition never reads a null transform.
    /// </summary>
    private void OnAnimatorIK()
    {
        if (lookTarget == null)
        {
            look = false;
        }

        if (look == true)
        {
            anim.SetLookAtWeight(lookWeight);
            anim.SetLookAtPosition(lookTarget.position);
        }
    }

    private void Awake()
    {
        aim = GetComponent<AI_Maestro>();
        // Starting happiness falls between 45 and 75, and bladder between 0 and 10.
        happiness = 60f + UnityEngine.Random.Range(-15f, 15f);
        tiredness = 0f;
        patience = 100f;
        bladder = UnityEngine.Random.Range(0f, 10f);
        anim = GetComponent<Animator>();
        nav = GetComponent<Navigate>();

        // The FX pivot becomes a child of the head so effects follow it; ShowExpression needs fx
        // set here.
        GameObject _gameObj = Instantiate(fxPivot, headRef.position, headRef.rotation, headRef );
        

        fx = _gameObj.GetComponent<FXPivot>();

        ReflectGILevel();

        if (this.CompareTag("Maiden"))
        {
            voiceArr = Global.staff.maidenVoice;
        }

        if (this.CompareTag("Bartender"))
        {
            voiceArr = Global.staff.bartenderVoice;
        }

        if (this.CompareTag("Handyman"))
        {
            voiceArr = Global.staff.handymanVoice;
        }

        if (this.CompareTag("Receptionist"))
        {
            voiceArr = Global.staff.receptionistVoice;
        }
    }

    /// <summary>
    /// GI levels 0 and 1 put the mesh on layer 22 and levels 2 and 3 on layer 0; any other value
    /// leaves the layer as it is.
    /// </summary>
    public void ReflectGILevel()
    {
        if (Global.options.globalIllumination == 0)
        {
            mesh.layer = 22;
        }

        if (Global.options.globalIllumination == 1)
        {
            mesh.layer = 22;
        }

        if (Global.options.globalIllumination == 2)
        {
            mesh.layer = 0;

        }

        if (Global.options.globalIllumination == 3)
        {
            mesh.layer = 0;
        }
    }

    /// <summary>
    /// Run from the component's context menu in the Editor; ToggleVisibleMesh relies on the cached
    /// renderers, smr included.
    /// </summary>
    [ContextMenu("DetectMesh")]
    public void DetectMesh()
    {
        vMesh.smr = transform.GetComponentInChildren<SkinnedMeshRenderer>();
        vMesh.mr = transform.GetComponentsInChildren<MeshRenderer>();
    }

    public void ToggleVisibleMesh(bool _show)
    {
        vMesh.smr.enabled = _show;

        for(int i=0; i < vMesh.mr.Length; i++)
        {
            vMesh.mr[i].enabled = _show;
        }
      
    }

    public void OnMouseEnter()
    {

		if (aim != null)
		{
            string statusText = aim.mName;

            int _years = (int)(aim.remaining / Global.date.monthDuration);
            float _cal1 = aim.remaining - _years * Global.date.monthDuration;
            int _days = (int)(_cal1 / Global.date.monthDuration * 30f);
			
            if (aim.contracted == true) {
                string conSt = string.Empty;
			    if(_years > 0) {
                    conSt = _years.ToString() + "m " + _days.ToString() + "d";
			    }else if(_years <= 0) {
                    conSt = _days.ToString() + "d";
			    }
                statusText = statusText + " <size=11><color=white>(Contracted - " + conSt + ")</color></size>" + "";
			}
        }

        // Hover highlighting applies only to staff and guests that are not held, and only when no
        // panel is open or panel 8 is visible.
        if (type == Type.Staff || type == Type.Guest)
        {
            if (pickedUp == false)
            {
                if (Global.panel.somePanelIsOn == false || Global.panel.panels[8].alpha != 0f)
                {
                    Global.cursorAnimator.EnterAI();
                    meshObj.layer = 26;
                }
            }
        }

        // A held character is kept off the highlight layer.
        if (pickedUp == true)
        {
            meshObj.layer = 0;
        }
    }

    /// <summary>
    /// Records a won fight as a Misc entry with refNum 2 and a plus sign.
    /// </summary>
    public void AddFightWonHistory(int _happinessChange)
    {
		History _nh = new History ();
		_nh.refNum = 2;
		_nh.type = History.Type.Misc;
		_nh.info = new string[1];
		_nh.info [0] = "+" + _happinessChange.ToString ("F0");
		AddHistory(_nh);
    }

    /// <summary>
    /// Records a lost fight as a Misc entry with refNum 1; no sign is added, so the caller's value
    /// shows as given.
    /// </summary>
    public void AddFightLostHistory(int _happinessChange)
    {
        History _nh = new History();
        _nh.refNum = 1;
        _nh.type = History.Type.Misc;
        _nh.info = new string[1];
        _nh.info[0] = _happinessChange.ToString("F0");
        AddHistory(_nh);
    }

    /// <summary>
    /// Clears the hover highlight and cursor state for staff and guests.
    /// </summary>
    public void OnMouseExit()
    {
        if (type == Type.Staff || type == Type.Guest)
        {
                Global.cursorAnimator.ExitAI();
                meshObj.layer = 0;
        }
    }

    public void OnMouseDown()
    {
        // The XOR means exactly one of the two mouse buttons went down this frame, so a press of
        // both does nothing.
        if (Input.GetKeyDown(KeyCode.Mouse0) ^ Input.GetKeyDown(KeyCode.Mouse1))
        {
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                bool check = true;

                if (Global.panel.somePanelIsOn == true)
                {
                    check = false;
                }

                if (Global.panel.blueprintPanelOn == true)
                {
                    check = false;
                }

                if (Global.panel.itemPlacerPanelOn == true)
                {
                    check = false;
                }

                if (Global.inGameMenu.menuIsOn == true)
                {
                    check = false;
                }

                if (Global.tutorialController.midTutorial == true)
                {
                    check = false;
                }

                if (Global.tavern.nameSettingNow == true)
                {
                    check = false;
                }

                if (Global.quickPanelController.waitingForV == true)
                {
                    check = false;
                }

                if (Global.quickPanelController.miditemMove == true)
                {
                    check = false;
                }

                if(pickedUp==true)
                {
                    check = false;
                }

                if(Global.aiQuickPanel.editArea==true)
                {
                    check = false;
                }

                if (EventSystem.current.IsPointerOverGameObject() == true)
                {
                    check = false;
                }

                // Any open quick panel is closed before the character's panel is shown.
                if(check==true && Global.quickPanelController.SomeQuickPanelIsOn())
                {
                    Global.quickPanelController.RequestPanelCloseExternal();
                }
                

                if (check)
                {
                    Global.aiQuickPanel.ShowAIC(this);
                    
                }

                // The staff voice plays on any left click, even one the checks above blocked, at
                // most once per 1.5 s. The int Random.Range excludes its upper bound, so indexes
                // run from 1 to Length - 1.
                if (type == Type.Staff)
                {
                    if (Time.timeSinceLevelLoad - lastVoice > 1.5f)
                    {
                        lastVoice = Time.timeSinceLevelLoad;
                        speaker.PlayOneShot(voiceArr[UnityEngine.Random.Range(1, voiceArr.Length)]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Right click starts a pick-up only after the load curtain has cleared and only for characters
    /// that allow it. The blocking checks mirror OnMouseDown and add relocation, area editing and
    /// an active zone.
    /// </summary>
    public void OnMouseOver()
    {
        if (pickedUp == true)
        {
            meshObj.layer = 0;
        }

        if (canBePickedUp)
        {
            if (Global.loadAnimator.curtainCleared == true)
            {
                if (Input.GetKeyDown(KeyCode.Mouse0) ^ Input.GetKeyDown(KeyCode.Mouse1))
                {
                    if (Input.GetKeyDown(KeyCode.Mouse1))
                    {
                        bool check = true;

                        if (Global.panel.somePanelIsOn == true)
                        {
                            check = false;
                        }

                        if (Global.panel.blueprintPanelOn == true)
                        {
                            check = false;
                        }

                        if (Global.panel.itemPlacerPanelOn == true)
                        {
                            check = false;
                        }

                        if (Global.inGameMenu.menuIsOn == true)
                        {
                            check = false;
                        }

                        if (Global.tutorialController.midTutorial == true)
                        {
                            check = false;
                        }

                        if (Global.tavern.nameSettingNow == true)
                        {
                            check = false;
                        }

                        if (pickedUp == true)
                        {
                            check = false;
                        }

                        if (Global.quickPanelController.waitingForV == true)
                        {
                            check = false;
                        }

                        if (Global.relocate.isRelocating == true)
                        {
                            check = false;
                        }

                        if (Global.aiQuickPanel.midAreaEdit == true)
                        {
                            check = false;
                        }

                        if (Global.quickPanelController.miditemMove == true)
                        {
                            check = false;
                        }

                        if(Global.zone.currentZone!=null)
                        {
                            check = false;
                        }

                        if (check)
                        {

                            // The int Random.Range here can pick any clip, clip 0 included.
                            speaker.PlayOneShot(voiceArr[UnityEngine.Random.Range(0, voiceArr.Length)]);
                            PickUpStaff();
                            meshObj.layer = 26;
                            Global.uiSound.PlayPickupAI();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Casts 4 units down from 1 unit above the feet on the item mask. Returns null on a miss; the
    /// collider hit must carry an ItemTileDetector.
    /// </summary>
    public Item CheckDroppedOnItem()
    {
        Item item = null;
        RaycastHit hit;

        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 4f, Global.ai.itemDetectMask))
        {
            item = hit.transform.GetComponent<ItemTileDetector>().root;
        }

        return item;
    }

    /// <summary>
    /// Returns true only on the first call after Drop: justDropped is cleared whether or not a
    /// roomed grid panel was hit.
    /// </summary>
    public bool CheckIfDroppedInRoom()
    {
        bool check = false;

        if (justDropped == true)
        {
            RaycastHit hit;

            if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 4f, Global.deskDirector.gridMask))
            {
                if (hit.transform.GetComponent<GridPanel>().roomed == true)
                {
                    check = true;
                }

            }

            justDropped = false;
        }


        return check;
    }

    /// <summary>
    /// The same downward cast as above, without the one-shot flag, so it can be polled.
    /// </summary>
    public bool CheckIfInsideRoom()
    {
        bool check = false;

        RaycastHit hit;

        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 4f, Global.deskDirector.gridMask))
        {
            if (hit.transform.GetComponent<GridPanel>().roomed == true)
            {
                check = true;
            }
        }

        return check;
    }

    /// <summary>
    /// Returns the room of the grid panel below, or null if nothing is hit or the panel is not
    /// roomed.
    /// </summary>
    public Room CheckDroppedRoom()
    {
        Room room = null;
        RaycastHit hit;

        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 4f, Global.deskDirector.gridMask))
        {
            if (hit.transform.GetComponent<GridPanel>().roomed == true)
            {
                room = hit.transform.GetComponent<GridPanel>().room;
            }
            
        }
        
        return room;
    }

    /// <summary>
    /// Shows panel 8 in place of the four-bar, only when full is true.
    /// </summary>
    public void QuickPanel(bool full)
    {
        if (full == true)
        {
            Global.panel.DeactivateFourBar();
            Global.panel.ShowPanel(8);
        }
    }

    /// <summary>
    /// Does nothing while Global.staff already holds a character. SendMessage calls OnPickedUp on
    /// every component of this GameObject and, by default, logs an error if none has it.
    /// </summary>
    public void PickUpStaff()
    {
        if (Global.staff.currentAI == null)
        {
            SendMessage("OnPickedUp");
            Global.aiReset.ResetByPickUp(this);
        }
    }

    /// <summary>
    /// Unscaled time and AlwaysAnimate keep the held pose animating under any time scale and off
    /// camera; DropDelay restores both.
    /// </summary>
    public void PickUp()
    {
        Global.staff.currentAI = this;
        Global.panel.DeactivateFourBar();

        anim.updateMode = AnimatorUpdateMode.UnscaledTime;
        anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        Global.staff.PickUp(this);

        anim.SetBool("Picked", true);

        // A just-hired character skips the pick-up trigger animation.
        if (anim.GetBool("JustHired") == false)
        {
            anim.SetTrigger("PickedUpTrigger");
        }

        pickedUp = true;
        // The agent is stopped and disabled so it cannot move the held character.
        nav.suc.Stop();
        nav.suc.enabled = false;
        state = State.PickedUp;
        aState = "Picked up.";
    }

    /// <summary>
    /// Perk 1 replaces the perk 0 bonus rather than adding to it. Example: base speed 2 gives 2.4
    /// with perk 0 and 2.8 with perk 1 or both. ais.perks needs at least two entries.
    /// </summary>
    public void SetSpeedBasedOnPerk()
    {
        float _addedSpeed = 0f;
        float _baseSpeed = abilitySpeed.Evaluate(aAbility);

        

        if(ais==null)
        {
            ais = GetComponent<AI_staff>();
        }

        if(ais.perks[0] == true)
        {
            _addedSpeed = _baseSpeed * 0.2f;
        }

        if(ais.perks[1] == true)
        {
            _addedSpeed = _baseSpeed * 0.4f;
        }

        nav.SetUnitSpeed(_baseSpeed + _addedSpeed);
    }

    

    /// <summary>
    /// ResumeAgent runs at 0.9 s, before DropDelay at 1 s, so the agent is enabled again before
    /// OnDropped goes out.
    /// </summary>
    public void Drop()
    {
        anim.SetBool("JustHired", false);
        justDropped = true;
        anim.SetBool("Picked", false);

        pickedUp = false;

        Global.uiSound.PlayDropAI();

        Invoke("DropDelay", 1f);
        Invoke("ResumeAgent", 0.9f);

        SetSpeedBasedOnPerk();
        Global.panel.ActivateFourBar();

        // The hire message shows skill as half of aAbility, rounded for display.
        if (justHired == true)
        {
            QuickMsg _qm = new QuickMsg();
            _qm.colorRef = 1;
           
            _qm.textContent = "You hired " + Global.staff.staffText[this.GetComponent<AI_staff>().staffRef].ToLower() + " (" + aName + ") - wage: " + aWage.ToString("F0") + " Gold | skill: " + (aAbility / 2f).ToString("F0");
            Global.quickMsgController.AddMsg(_qm);
            
        }

        justHired = false;
    }

    /// <summary>
    /// Stamps the current date, then either merges into or appends to the log, and always asks the
    /// staff panel to refresh its history text.
    /// </summary>
    public void AddHistory(History _h)
    {
        _h.month = Global.date.GetIntMonth();
        _h.day = Global.date.GetIntDay();
        _h.year = Global.date.GetIntYear();

        bool shouldInsert = true;

        // Merging is considered only once the list holds at least two entries and the last one has
        // the same type and refNum.
        if(history.Count > 1)
        {
            if(history[history.Count-1].type == _h.type && history[history.Count-1].refNum == _h.refNum)
            {
                if (history[history.Count - 1].type == History.Type.Misc)
                {
                    // Misc refNum 5 grows the last entry by 10, and refNum 6 by the current staff
                    // bonus, and rewrites its text; other repeats are appended as new entries.
                    if (history[history.Count - 1].refNum == 5)
                    {
                        history[history.Count - 1].primaryInt += 10;
                        history[history.Count - 1].info[0] = history[history.Count - 1].primaryInt.ToString();
                        shouldInsert = false;
                    }

                    if (history[history.Count - 1].refNum == 6)
                    {
                        history[history.Count - 1].primaryInt += Global.policy.staffBonus;
                        history[history.Count - 1].info[0] = history[history.Count - 1].primaryInt.ToString();
                        shouldInsert = false;
                    }
                }
            }
        }

        if(shouldInsert)
        {
            history.Add(_h);
        }
        
        Global.aiQuickPanel.RequestStaffHistoryTextUpdate(this);
    }

    /// <summary>
    /// Clears the highlight, plays clip 0 if 4 s have passed since the last voice, sends OnDropped,
    /// and restores the animator modes set in PickUp.
    /// </summary>
    public void DropDelay()
    {
        meshObj.layer = 0;

        if (Time.timeSinceLevelLoad - lastVoice > 4)
        {
            lastVoice = Time.timeSinceLevelLoad;
            speaker.PlayOneShot(voiceArr[0]);
        }
        

        SendMessage("OnDropped");
        anim.updateMode = AnimatorUpdateMode.Normal;
        anim.cullingMode = AnimatorCullingMode.CullCompletely;
    }

    /// <summary>
    /// Enables the agent first if it was disabled, so Resume acts on an active component.
    /// </summary>
    public void ResumeAgent()
    {
        if (nav.suc.enabled == false)
        {
            nav.suc.enabled = true;
        }

        nav.suc.Resume();
    }


    private void Update()
    {
        // The velocity is turned into local space before its magnitude is passed on, with 0.2 s
        // damping, to the Forward parameter.
        Vector3 vDir = transform.InverseTransformVector(nav.suc.actualVelocity);
        anim.SetFloat("Forward", vDir.magnitude, 0.2f, Time.deltaTime);
    }

    /// <summary>
    /// Keeps only accessory _ref and destroys the rest. acc is null afterwards, so call this at
    /// most once.
    /// </summary>
    public void SetCharacter(int _ref)
    {
        for(int i=0; i < acc.Length; i++)
        {
            if(i!=_ref)
            {
                Destroy(acc[i]);
            }
        }

        acc = null;
    }

    public void Arrived()
    {
        // Stops the coroutine named CheckStuck on this behaviour.
        StopCoroutine("CheckStuck");

        arrived = true;
    }

    public void DestroyAI()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Staff with perk 3 gain 70% of the amount. Above 75 tiredness, happiness drops by 10% of the
    /// raw amount. Example: staff with perk 3 at 70 and amount 10 reaches 77 and loses 1 happiness.
    /// </summary>
    public void AddTiredness(float amount)
    {
        if (type == Type.Staff)
        {
            float factor = 1f;

            if (ais.perks[3] == true)
            {
                factor = 0.7f;
            }

            tiredness += (amount * factor);
        }
        else
        {
            tiredness += amount;
        }
        
        tiredness = Mathf.Clamp(tiredness, 0f, 100f);

        if (tiredness > 75f)
        {
            happiness -= (amount * 0.1f);
            happiness = Mathf.Clamp(happiness, 0f, 100f);
        }
    }

	/// <summary>
	/// Adds 10 to the wage, charges 10 gold now, counts it in this month's staff bonus, and adds 12
	/// to 16 happiness, since the int range 0..5 excludes 5.
	/// </summary>
	public void RaiseWage(){
		aWage += 10;
		Global.money.AddGold(-10);

        Global.policy.thisMonth.staffBonus += 10f;



        float _increment = 12 + UnityEngine.Random.Range(0, 5);
        AddHappiness(_increment);
    }

    /// <summary>
    /// Charges the policy bonus at this position and adds bonus - 2 plus 0..3 happiness. Example: a
    /// bonus of 20 gives 18 to 21.
    /// </summary>
    public void BonusWage()
    {
        Global.money.AddGold(-Global.policy.staffBonus,transform.position);

        Global.policy.thisMonth.staffBonus += Global.policy.staffBonus;

        float _increment = Global.policy.staffBonus - 2 + UnityEngine.Random.Range(0, 4);
        AddHappiness(_increment);
    }

    /// <summary>
    /// Marks the staff member fired, blocks pick-up, sets happiness to 0, shows anger, and records
    /// the name in statistics.
    /// </summary>
    public void StaffFired()
    {
        fired = true;
        GetComponent<AI_staff>().Fired();
        canBePickedUp = false;
        happiness = 0f;
        ShowExpression(FXPivot.Particle.angry);
        Global.statistics.staffFired.Add(aName);
    }

    /// <summary>
    /// Each particle kind maps to a slot in fxPivotController.particleFX. The first use
    /// instantiates the prefab under the pivot, offset by the prefab's own position and rotation,
    /// and stores it back on fx so later calls reuse it.
    /// </summary>
    public void ShowExpression(FXPivot.Particle _incoming)
    {
        ParticleSystem _fx=null;

        int _switchRef=-1;

        switch (_incoming)
        {
            case FXPivot.Particle.angry:
                _fx = fx.angryFX;
                _switchRef = 3;
                break;
            case FXPivot.Particle.confused:
                _fx = fx.confusedFX;
                _switchRef = 8;
                break;
            case FXPivot.Particle.drunk:
                _fx = fx.drunkFX;
                _switchRef = 2;
                break;
            case FXPivot.Particle.fight:
                _fx = fx.fightFX;
                _switchRef = 7;
                break;
            case FXPivot.Particle.heal:
                _fx = fx.healFX;
                _switchRef = 1;
                break;
            case FXPivot.Particle.music:
                _fx = fx.musicFX;
                _switchRef = 4;
                break;
            case FXPivot.Particle.research:
                _fx = fx.researchFX;
                _switchRef = 6;
                break;
            case FXPivot.Particle.sleep:
                _fx = fx.sleepFX;
                _switchRef = 0 ;
                break;
            case FXPivot.Particle.vomit:
                _fx = fx.vomitFX;
                _switchRef = 5;
                break;
        }

        if(_fx==null)
        {
            GameObject _gameObj = Instantiate(Global.fxPivotController.particleFX[_switchRef].obj, this.fx.transform.position + Global.fxPivotController.particleFX[_switchRef].obj.transform.position, this.fx.transform.rotation * Global.fxPivotController.particleFX[_switchRef].obj.transform.rotation, this.fx.transform);
            _fx = _gameObj.GetComponent<ParticleSystem>();

            switch(_switchRef)
            {
                case 0:
                    fx.sleepFX = _fx;
                    break;
                case 1:
                    fx.healFX = _fx;
                    break;
                case 2:
                    fx.drunkFX = _fx;
                    break;
                case 3:
                    fx.angryFX = _fx;
                    break;
                case 4:
                    fx.musicFX = _fx;
                    break;
                case 5:
                    fx.vomitFX = _fx;
                    break;
                case 6:
                    fx.researchFX = _fx;
                    break;
                case 7:
                    fx.fightFX = _fx;
                    break;
                case 8:
                    fx.confusedFX = _fx;
                    break;
            }
        }

        // Only one posture coroutine runs however many effects are shown.
        if(FXCo==null)
        {
            FXCo = CorrectFXPosture();
            StartCoroutine(FXCo);
        }

		SyleTor.EnableEmission (_fx, true);
    }

    /// <summary>
    /// Turns off emission for the effect if it exists and is playing. Once fx.StackCount() returns
    /// 0, it also stops the posture coroutine and clears its handle.
    /// </summary>
    public void StopExpression(FXPivot.Particle _incoming)
    {
        ParticleSystem _fx = null;

        switch (_incoming)
        {
            case FXPivot.Particle.angry:
                _fx = fx.angryFX;
                break;
            case FXPivot.Particle.confused:
                _fx = fx.confusedFX;
                break;
            case FXPivot.Particle.drunk:
                _fx = fx.drunkFX;
                break;
            case FXPivot.Particle.fight:
                _fx = fx.fightFX;
                break;
            case FXPivot.Particle.heal:
                _fx = fx.healFX;
                break;
            case FXPivot.Particle.music:
                _fx = fx.musicFX;
                break;
            case FXPivot.Particle.research:
                _fx = fx.researchFX;
                break;
            case FXPivot.Particle.sleep:
                _fx = fx.sleepFX;
                break;
            case FXPivot.Particle.vomit:
                _fx = fx.vomitFX;
                break;
        }

        if(_fx!=null)
        {
            if(_fx.isPlaying)
            {
                SyleTor.EnableEmission(_fx, false);
            }
        }

        if(fx.StackCount()==0)
        {
            if(FXCo!=null)
            {
                StopCoroutine(FXCo);
                FXCo = null;
            }
        }
    }

    /// <summary>
    /// Resets the pivot's world rotation every other frame so effects stay upright whatever the
    /// head does.
    /// </summary>
    public IEnumerator CorrectFXPosture()
    {
        while(true)
        {
            fx.transform.rotation = Quaternion.identity;
            yield return null;
            yield return null;
        }
    }

    /// <summary>
    /// Passes the interruption on as a RoomInterruption message to this GameObject's components.
    /// </summary>
    public void InterruptionByRoomDelete()
    {
        SendMessage("RoomInterruption");
    }

    /// <summary>
    /// Root motion moves the transform, so the navigation component is turned off to leave the
    /// animation in control; DisableRMotion reverses both.
    /// </summary>
    public void EnableRMotion()
    {
        anim.applyRootMotion = true;
        nav.suc.enabled = false;
    }

    public void DisableRMotion()
    {
        anim.applyRootMotion = false;
        nav.suc.enabled = true;
    }

    /// <summary>
    /// Returns true when the character should leave unhappy. A price below tas always gives true.
    /// Otherwise t = (price - (tas + adj)) / (tad - (tas + adj)), where adj is mead quality for the
    /// bar only. Example: tas 10, tad 20, adj 0, price 15 gives t 0.5; if the curve gives 0.7, the
    /// result is false 70% of the time.
    /// </summary>
    public bool EvaluatePrice(WaitLeaveController.WaitType _waitType, int _price)
    {
        bool shouldLeaveUnhappy = true;

        Pricing _p = Global.pricingChart.GetPricing(_waitType);

        if (_price >= _p.tas)
        {
            float adjustmentPerLvl = 0f;

            if(_waitType == WaitLeaveController.WaitType.bar)
            {
                adjustmentPerLvl = Global.research.meadQuality;
            }

            // adj is not part of the tas check above, so a price between tas and tas + adj gives a
            // negative t.
            float t = (float)(_price - (_p.tas + adjustmentPerLvl)) / (float)(_p.tad- (_p.tas + adjustmentPerLvl));

            

            if (t >= 1f)
            {
                shouldLeaveUnhappy = false;
            }
            else if (t<1f)
            {
                float probability = Global.pricingChart.probCurve.Evaluate(t);

                float ranNum = UnityEngine.Random.Range(0f, 1f);
                

                // A higher curve value makes staying more likely.
                if (probability >= ranNum)
                {
                    shouldLeaveUnhappy = false;
                }
            }
        }

        return shouldLeaveUnhappy;
    }

    /// <summary>
    /// Adds two fractions, the interior price against its range and the room price against its
    /// range, with no lower threshold. Example: 0.6 + 0.5 = 1.1 reaches 1, so the character stays;
    /// a sum below 1 is rolled against the curve as in EvaluatePrice.
    /// </summary>
    public bool EvaluateRoomIntPrice(WaitLeaveController.WaitType _waitType, int _roomPrice, PricingChart.RIType _intType, int _price)
    {
        bool shouldLeaveUnhappy = true;

        Pricing _p = Global.pricingChart.GetPricing(_waitType);
        RoomIntPricing _rip = Global.pricingChart.GetRoomIntPricing(_intType);

        float t = (float)(_price - _rip.tas) / (float)(_rip.tad- _rip.tas) + (float)(_roomPrice - _p.tas) / (float)(_p.tad- _p.tas);


        if (t >= 1f)
        {
            shouldLeaveUnhappy = false;
        }
        else if (t < 1f)
        {
            float probability = Global.pricingChart.probCurve.Evaluate(t);

            float ranNum = UnityEngine.Random.Range(0f, 1f);


            if (probability >= ranNum)
            {
                shouldLeaveUnhappy = false;
            }
        }

        return shouldLeaveUnhappy;
    }

    /// <summary>
    /// Picks a random response index and stores the price, the happiness loss and the target name
    /// for the log. It then takes the same loss off happiness.
    /// </summary>
    public void AddTooExpensiveHistory(string _targetName, int _price)
    {
        History _nh = new History();
        _nh.refNum = UnityEngine.Random.Range(0, Global.ai.aiResponseData.expensiveResponse.Count);
        _nh.type = History.Type.TooExpensive;
        _nh.info = new string[3];
        _nh.info[0] = _price.ToString();
        _nh.info[1] = (-Global.levelHappiness.data.tooExpensiveLoss).ToString("F0");
        _nh.info[2] = _targetName;

        AddHistory(_nh);
        AddHappiness(-Global.levelHappiness.data.tooExpensiveLoss);
    }
}
