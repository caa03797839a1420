/*
 * Drives one tavern guest's behaviour: it arrives (EnterTavern or WalkThrough), and then Decide
 * repeatedly picks one next action and starts the matching coroutine on the navigation or activity
 * components. Those coroutines are expected to call Decide again when they finish. StoreBaggage
 * and PickupBaggage do this themselves through SendMessage at their end. Each pass of Decide works
 * through a fixed priority chain, and the first branch that starts something claims the turn. The
 * queued flags, one per service queue, carry state between passes so the guest waits in only one
 * line at a time. The guest's baggage can travel as a prop on the spine bone, be stored on a shelf
 * reserved from the desk director's shelf list, or be picked back up before the guest leaves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class AI_guest : MonoBehaviour
{
    /// <summary>
    /// Public per-guest reference number; nothing in this class reads or writes it.
    /// </summary>
    public int guestRef;
    /// <summary>
    /// Sibling components fetched once in Awake; every decision reads the guest's needs from ai and
    /// moves the guest through nav.
    /// </summary>
    private AIController ai;
    private Navigate nav;
    /// <summary>
    /// Added at runtime in Awake rather than fetched, so each guest owns a fresh AI_State whose
    /// state value marks entering, free roaming or exiting.
    /// </summary>
    private AI_State state;
    public OfficeController.AIAdminEffects aiAdminEffects;
    public AIClass aiClass;
    public Renderer r;
    /// <summary>
    /// Set in EnterTavern when a bard rolls as a maestro candidate. While true, Decide only
    /// free-roams the guest until TimeForMaestroRelease clears it.
    /// </summary>
    public bool canBeContracted;
    public TirednessController tirednessController;
    /// <summary>
    /// Level-time stamp and random length (50 to 180 s) of the maestro window; for example, a start
    /// at 100 s with a duration of 90 s ends the window once more than 190 s have passed.
    /// </summary>
    public float maestroBeginTime;
    public float maestroDuration;
    public Transform spineRef;

    [HideInInspector]
    public bool havePerformed;
    /// <summary>
    /// One flag per service queue: 0 restroom, 1 bar, 2 table, 3 study, 4 gym, 5 spa, 6 shop, 7
    /// gambling den, 8 reception desk, 9 guest or shared room, 10 archery range. A flag stays true
    /// while the guest is waiting in that line.
    /// </summary>
    public bool[] queued = new bool[11];
    /// <summary>
    /// Incremented on every Decide call.
    /// </summary>
    public int numDecides;

    /// <summary>
    /// Level time of the last thought bubble shown, used by CheckLastBubble to space bubbles out.
    /// </summary>
    public float lastThoughtBubble;
    /// <summary>
    /// Set to 60 when the guest first joins the bar queue.
    /// </summary>
    public float graceTime;

    public GameObject bagObj;
    public Vector3 bagOffset;
    /// <summary>
    /// Bookkeeping record for this guest's luggage. bagObj is only the visible prop, and it is
    /// destroyed while the bag sits on a shelf.
    /// </summary>
    public BaggageClass aiBaggage;

    public Mesh originalMesh;
    public Mesh pumpedMesh;
    public Mesh nakedMesh;



    /// <summary>
    /// Caches sibling components and resets the queue flags; Decide depends on all of these being
    /// present.
    /// </summary>
    private void Awake()
    {
        ai = GetComponent<AIController>();
        nav = GetComponent<Navigate>();
        
        state = gameObject.AddComponent<AI_State>();
        // Reallocates the flags so a size or values serialized in the Inspector never leak in; the
        // indices 0 to 10 used by Decide need exactly 11 entries.
        queued = new bool[11];

        tirednessController = GetComponent<TirednessController>();
    }

    public void Flee()
    {
        // Started by name so it can also be stopped by name with StopCoroutine("FleeCo").
        StartCoroutine("FleeCo");
    }

    /// <summary>
    /// Plays the flee animation, waits 2.8 s for it, switches to flee locomotion, then hands off to
    /// nav.FleeTavern at a speed that depends on whether a bag is carried.
    /// </summary>
    public IEnumerator FleeCo()
    {
        // Waits one frame before touching the animator.
        yield return null;

        ai.anim.SetBool("Flee", true);
        yield return new WaitForSeconds(2.8f);
        ai.anim.SetBool("FleeLocomotion", true);

        ai.aState = "Fleeing...";
        // A guest without a bag flees at speed 6, and a guest carrying one flees at half that.
        if (ai.GetComponent<AI_guest>().bagObj == null) { ai.nav.SetUnitSpeed(6f); }
        else if (ai.GetComponent<AI_guest>().bagObj != null) { ai.nav.SetUnitSpeed(3f); }
        StartCoroutine(nav.FleeTavern());
    }

    /// <summary>
    /// Starts a guest that will stay: marks it as entering, counts it for feedback, may turn a bard
    /// into a maestro candidate, records the arrival happiness in the history, and walks it to the
    /// nearest gate.
    /// </summary>
    public void EnterTavern(Transform _target)
    {
        state.state = AI_State.State.EnteringTavern;
        Global.feedback.AddGuest();

        // Random.Range with floats gives a value from 0 to 100, so the level's probability reads
        // as a percentage. With a probability of 30, a roll of 25 qualifies and a roll of 31 does
        // not.
        float randomAppeal = Random.Range(0f, 100f);

        // Three conditions must all hold: the guest is a bard, the roll passes, and fewer maestro
        // bards have been counted than the level's maximum. Passing increments that count so later
        // bards see the cap.
        if (aiClass == AIClass.bard && randomAppeal <= Global.currentLevel.bardMaestroProbability && Global.staffManager.lastBardCount < Global.currentLevel.bardMaestroMax)
        {
            Global.staffManager.AddBardCount();
            canBeContracted = true;
            GetComponent<AI_Maestro>().RequestProfile();
            maestroBeginTime = Time.timeSinceLevelLoad;
            // The window therefore lasts between 50 and 180 seconds of level time.
            maestroDuration = Random.Range(50f, 180f);
        }

        // Logs arrival happiness as a whole number ("F0" format), so 63.7 is recorded as "64".
        History h = new History{
            refNum = 0,
            type = History.Type.GeneralGuestResponse,
            info = new string[1] {ai.happiness.ToString("F0")}
        };
        ai.AddHistory(h);

        StartCoroutine(nav.MoveToNearestGate(_target));
    }

    /// <summary>
    /// Handles a guest that only passes through. It is still counted for feedback, and a bard still
    /// requests a profile, but there is no maestro roll and no gate walk here.
    /// </summary>
    public void WalkThrough()
    {
        Global.feedback.AddGuest();

        if (aiClass == AIClass.bard)
        {
            GetComponent<AI_Maestro>().RequestProfile();
        }
    }

    /// <summary>
    /// Returns true unless the guest still wants a drink; no other need is considered.
    /// </summary>
    bool TimeToLeave()
    {
        bool _b = true;
        if (ai.wantsDrink) { _b = false; }
        return _b;
    }

    public void ClearQueue()
    {
    }

    /// <summary>
    /// Reports whether the guest is waiting in any queue other than index _num. Passing -1 matches
    /// no index, so it asks whether the guest is queued anywhere at all. Passing a queue's own
    /// index lets a guest already in that line re-check it.
    /// </summary>
    bool IsQueuedForSomething(int _num)
    {
        bool _b = false;
        
        for(int i = 0; i < queued.Length; i++)
        {
            if(queued[i] && i != _num) { _b = true; break; }
        }
        return _b;
    }

    /// <summary>
    /// Invokes Decide by name after one second, through MonoBehaviour.Invoke.
    /// </summary>
    public void DelayedDecide()
    {
        Invoke("Decide", 1f);
    }

    /// <summary>
    /// Rate-limits thought bubbles: returns true and restamps the time only when enough time has
    /// passed since the last one. Standing guests wait 10 s. Seated guests wait 14 s plus a random
    /// 0 to 10 s, so 14 to 24 s.
    /// </summary>
    public bool CheckLastBubble()
    {
        bool _b = false;
        var _seatedgrace = 10f;
        if (nav.isSeated)
        {
            _seatedgrace = 14f + Random.Range(0f, 10f);
        }
        // Example: last bubble at 100 s while standing; at 108 s this returns false, and at 110 s
        // it returns true and the stamp becomes 110.
        if (Time.timeSinceLevelLoad - lastThoughtBubble >= _seatedgrace)
        {
            lastThoughtBubble = Time.timeSinceLevelLoad;
            _b = true;
        }
        return _b;
    }
    /// <summary>
    /// Ends the maestro window once elapsed level time exceeds maestroDuration. It runs only from
    /// Decide's maestro branch, so the guest still free-roams on that pass, and the next Decide no
    /// longer enters that branch.
    /// </summary>
    private void TimeForMaestroRelease()
    {
        if (Time.timeSinceLevelLoad - maestroBeginTime > maestroDuration)
        {
            canBeContracted = false;
        }
    }

    /// <summary>
    /// Picks this guest's next action. decisionBool starts true, and each branch that launches a
    /// coroutine sets it false, so every later check is skipped. The earlier a branch appears, the
    /// higher its priority.
    /// </summary>
    public void Decide()
    {
        numDecides++;
        ai.aState = "Thinking about what to do";
        var decisionBool = true;

        //Check for and leave room
        if (decisionBool && ai.CheckIfInsideRoom()) 
        { 
            StartCoroutine(nav.ExitRoom(false)); 
            decisionBool = false; 
        }

        //Check for maestro and predefined member
        if (decisionBool && canBeContracted)
        {
            decisionBool = false;            
            TimeForMaestroRelease();
            state.state = AI_State.State.FreeRoaming;
            StartCoroutine(nav.FreeRoam(true, false, false));
        }

        //Stop tiredness loss
        tirednessController.StopTirednessLoss();

        // Raises the restroom need at a bladder of 75 or more, but only for a sober guest that is
        // not waiting in any queue. Setting the flag does not itself claim the turn.
        if (ai.bladder >= 75f && !ai.isDrunk && !IsQueuedForSomething(-1))
        {
            ai.wantsRestroom = true;
        }

        // Guests with happiness above 25 go through the full chain of needs; those at 25 or below
        // only collect their baggage and leave.
        if (ai.happiness > 25f)
        {
            //check if they are drunk
            if (decisionBool && ai.isDrunk)
            {
                decisionBool = false;
                ai.aState = "Definitely drunk...";
                StartCoroutine(nav.FreeRoam(false, false, false));
            }

            //Baggage back
            if (decisionBool && !IsQueuedForSomething(-1) && bagObj != null && aiBaggage.state == BaggageClass.StoredState.OnGuest && Global.deskDirector.sr_Shelf.Count > 0)
            {
                var toGoShelf =Random.Range(0, Global.deskDirector.sr_Shelf.Count);
                var currentShelf = Global.deskDirector.sr_Shelf[toGoShelf];
                Global.deskDirector.sr_Shelf.RemoveAt(toGoShelf);
                // Started by name with the shelf as its single argument.
                StartCoroutine("StoreBaggage", currentShelf);
                decisionBool = false;
            }

            //Check bard for performance
            if (decisionBool && !havePerformed && !IsQueuedForSomething(-1) )
            {
                if ((aiClass == AIClass.bard || aiClass == AIClass.jester) && Global.deskDirector.io_music.Count > 0)
                {
                    var rand = Random.Range(0, 4);

                    if(rand == 0)
                    {
                        Item i = Global.deskDirector.FindNearestAvailableItem(Global.deskDirector.io_music);

                        // If the roll succeeds but no music item is free, the turn is not claimed
                        // and the chain continues.
                        if (i != null)
                        {
                            decisionBool = false;
                            havePerformed = true;
                            StartCoroutine(GetComponent<AI_Music>().VisitMusic(i));
                        }
                    }
                }
                
            }

            //Check bard for maestro
            if (decisionBool && !IsQueuedForSomething(-1) && aiClass == AIClass.bard)
            {
                if (Global.deskDirector.io_music.Count > 0)
                {
                    AI_Maestro _aiM = GetComponent<AI_Maestro>();
                    if (_aiM.contracted)
                    {
                        Item i = Global.deskDirector.FindNearestAvailableItem(Global.deskDirector.io_music);

                        if (i != null)
                        {
                            decisionBool = false;
                            StartCoroutine(GetComponent<AI_Music>().VisitMusic(i));
                            _aiM.UpdateContract();
                        }
                    }
                }
                else if (Global.deskDirector.io_music.Count == 0)
                {                    
                    ai.aState = "Waiting for a stage or a piano to become available.";

                    decisionBool = false;
                    state.state = AI_State.State.FreeRoaming;
                    StartCoroutine(nav.FreeRoam(false, false, false));
                }
            }

            //check restroom
            if (decisionBool && ai.wantsRestroom && !IsQueuedForSomething(0))
            {
                Global.aiQueue.AddRestroomQueue(ai);
                queued[0] = true;
                
                var checkRestroomQueueBool = Global.aiQueue.CheckRestroomQueue(ai);
                decisionBool = false;

                if (checkRestroomQueueBool)
                {
                    queued[0] = false;
                    StartCoroutine(GetComponent<AI_RestRoom>().VisitRestroom());
                }
                else if (!checkRestroomQueueBool)
                {
                    if (Global.aiQueue.waitForRestroom)
                    {
                        if (CheckLastBubble())
                        {
                            Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Restroom_need, 4f, 4f);
                        }                        
                        ai.aState = "Waiting for restroom";
                        StartCoroutine(nav.FreeRoam(false, false, false));
                    }
                    else if (!Global.aiQueue.waitForRestroom)
                    {
                        //remove from restroom queue
                        queued[0] = false;

                        //the naughty part
                        ai.wantsRestroom = false;
                        // The happiness penalty is 10 plus a random value from -10 to 20, so 0 to
                        // 30 points. For example, a roll of 5 costs 15 points.
                        ai.happiness -= 10f + Random.Range(-10f, 20f);
                        // Giving up on the restroom empties the bladder and leaves a mess at the
                        // guest's position.
                        ai.bladder = 0f;

                        //remove stuff
                        Global.aiQueue.HaveRestroom(ai);
                        Global.aiQueue.ForceRemoveFromQueue(ai, Global.aiQueue.restroomQueue);

                        ai.aState = "Not waiting for restroom";
                        StartCoroutine(nav.FreeRoam(false, false, false));

                        //add mess
                        Global.dirt.AddMess(transform.position);
                    }
                }
            }

            //Check activity
            if (decisionBool && !IsQueuedForSomething(-1))
            {
                if (Global.deskDirector.io_activity.Count > 0 || Global.deskDirector.io_activitySub.Count > 0)
                {
                    var rand = Random.Range(0, 4);
                    
                    if(rand == 0)
                    {
                        // Sub-activities are tried first; the main activity list is the fallback
                        // when no sub-activity item is free.
                        Item subAct = Global.deskDirector.FindNearestAvailableItem(Global.deskDirector.io_activitySub);

                        if (subAct != null)
                        {
                            decisionBool = false;
                            StartCoroutine(GetComponent<AI_Activity>().VisitSubActivity(subAct));
                        }
                        else if(subAct == null)
                        {
                            Item act = Global.deskDirector.FindNearestAvailableItem(Global.deskDirector.io_activity);
                            if (act != null)
                            {
                                decisionBool = false;
                                StartCoroutine(GetComponent<AI_Activity>().VisitActivity(act));
                            }
                        }
                    }
                }

            }

            //check for a drink
            if (decisionBool && ai.wantsDrink && !IsQueuedForSomething(1))
            {
                Global.aiQueue.AddBarQueue(ai);

                // graceTime is reset to 60 only on first joining. A guest already in line keeps
                // its current value across repeated Decide passes.
                if(!queued[1])
                {
                    graceTime = 60f;
                }
                queued[1] = true;
                
                var checkBarQueueBool = Global.aiQueue.CheckBarQueue(ai);
                decisionBool = false;

                if (checkBarQueueBool)
                {
                    //remove from queue
                    queued[1] = false;
                    
                    //visit bar
                    StartCoroutine(GetComponent<AI_Bar>().VisitBar());
                }
                else if (!checkBarQueueBool)
                {
                    //check the queue bool
                    if (Global.aiQueue.waitForBar)
                    {
                        if (CheckLastBubble())
                        {
                            Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Bar_need, 4f, 4f);
                        }

                        ai.aState = "Waiting for a seat on the bar for a drink.";

                        //start the wait for            
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Bar, false, false, false));
                    }
                    else if (!Global.aiQueue.waitForBar)
                    {
                        //remove from queue
                        queued[1] = false;

                        //no drink for now, sucks
                        ai.wantsDrink = false;

                        //remove from all queues
                        Global.aiQueue.ForceRemoveFromQueue(ai, Global.aiQueue.barQueue);
                        Global.aiQueue.HaveBar(ai);
                        
                        //internal stuff
                        ai.happiness -= 10f + Random.Range(-10f, 20f);
                        ai.aState = "Not waiting for a drink.";

                        //start the wait till free roam
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Bar, false, false, false));
                    }
                }


            }

            //check for a fight
            if(decisionBool && ai.wantsFight && !IsQueuedForSomething(-1))
            {
                decisionBool = false;
                StartCoroutine(GetComponent<AI_Fight>().FindFight());
            }

            //check for food
            if (decisionBool && ai.wantsFood && !IsQueuedForSomething(2))
            {
                Global.aiQueue.AddTableQueue(ai);
                queued[2] = true;
                
                var checkTableQueueBool = Global.aiQueue.CheckTableQueue(ai);
                decisionBool = false;

                if (checkTableQueueBool)
                {
                    //remove from queue
                    queued[2] = false;
                    
                    //visit table
                    StartCoroutine(GetComponent<AI_Dine>().VisitTable());
                }
                else if (!checkTableQueueBool)
                {
                    //check the queue bool
                    if (Global.aiQueue.waitForTable)
                    {
                        if (CheckLastBubble())
                        {
                            Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Food_need, 4f, 4f);
                        }
                        ai.aState = "Waiting for a table.";

                        //start the wait for            
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Food, false, false, false));
                    }
                    else if (!Global.aiQueue.waitForTable)
                    {
                        //remove from queue
                        queued[2] = false;

                        //no food for now, sucks
                        ai.wantsFood = false;

                        //remove from all queues
                        Global.aiQueue.ForceRemoveFromQueue(ai, Global.aiQueue.tableQueue);
                        Global.aiQueue.HaveTable(ai);

                        //internal stuff
                        ai.happiness -= 10f + Random.Range(-10f, 20f);
                        ai.aState = "Not waiting for a table.";

                        //start the wait till free roam
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Food, false, false, false));
                    }
                }


            }

            //check study
            if (decisionBool && ai.wantsStudy && !IsQueuedForSomething(3))
            {
                Global.aiQueue.AddStudyQueue(ai);
                queued[3] = true;
                var checkStudyQueueBool = Global.aiQueue.CheckStudyQueue(ai);
                decisionBool = false;

                if (checkStudyQueueBool)
                {
                    //remove from queue
                    queued[3] = false;

                    //visit study
                    StartCoroutine(GetComponent<AI_Study>().VisitStudy());
                }
                else if (!checkStudyQueueBool)
                {
                    //check the queue bool
                    if (Global.aiQueue.waitForStudy)
                    {
                        if (CheckLastBubble())
                        {
                            Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Library_need, 4f, 4f);
                        }
                        ai.aState = "Waiting for arcane study.";

                        //start the wait for            
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Study, false, false, false));
                    }
                    else if (!Global.aiQueue.waitForStudy)
                    {
                        //remove from queue
                        queued[3] = false;

                        //no study for now, sucks
                        ai.wantsStudy = false;

                        //remove from all queues
                        Global.aiQueue.ForceRemoveFromQueue(ai, Global.aiQueue.studyQueue);
                        Global.aiQueue.HaveStudy(ai);

                        //internal stuff
                        ai.happiness -= 10f + Random.Range(-10f, 20f);
                        ai.aState = "Not waiting for study.";

                        //start the wait till free roam
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Study, false, false, false));
                    }
                }
            }

            //check gym
            if (decisionBool && ai.wantsWorkout && !IsQueuedForSomething(4))
            {
                Global.aiQueue.AddGymQueue(ai);
                queued[4] = true;
                var checkGymQueueBool = Global.aiQueue.CheckGymQueue(ai);
                decisionBool = false;

                if (checkGymQueueBool)
                {
                    //remove from queue
                    queued[4] = false;

                    //visit gym
                    StartCoroutine(GetComponent<AI_Gym>().VisitGym());
                }
                else if (!checkGymQueueBool)
                {
                    //check the queue bool
                    if (Global.aiQueue.waitForGym)
                    {
                        if (CheckLastBubble())
                        {
                            Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Gym_need, 4f, 4f);
                        }
                        ai.aState = "Waiting for gymnasium.";

                        //start the wait for            
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Gym, false, false, false));
                    }
                    else if (!Global.aiQueue.waitForGym)
                    {
                        //remove from queue
                        queued[4] = false;

                        //no gym for now, sucks
                        ai.wantsWorkout = false;

                        //remove from all queues
                        Global.aiQueue.ForceRemoveFromQueue(ai, Global.aiQueue.gymQueue);
                        Global.aiQueue.HaveGym(ai);

                        //internal stuff
                        ai.happiness -= 10f + Random.Range(-10f, 20f);
                        ai.aState = "Not waiting for gym.";

                        //start the wait till free roam
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Gym, false, false, false));
                    }
                }
            }

            //check archery range
            if (decisionBool && ai.wantsRange && !IsQueuedForSomething(10))
            {
                Global.aiQueue.AddRangeQueue(ai);
                queued[10] = true;
                var checkRangeQueueBool = Global.aiQueue.CheckRangeQueue(ai);
                decisionBool = false;

                if (checkRangeQueueBool)
                {
                    //remove from queue
                    queued[10] = false;

                    //visit archery range
                    StartCoroutine(GetComponent<AI_Range>().VisitRange());
                }
                else if (!checkRangeQueueBool)
                {
                    //check the queue bool
                    if (Global.aiQueue.waitForRange)
                    {
                        if (CheckLastBubble())
                        {
                            Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Range_need, 4f, 4f);
                        }
                        ai.aState = "Waiting for archery range.";

                        //start the wait for            
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Range, false, false, false));
                    }
                    else if (!Global.aiQueue.waitForRange)
                    {
                        //remove from queue
                        queued[10] = false;

                        //no archery range for now, sucks
                        ai.wantsRange = false;

                        //remove from all queues
                        Global.aiQueue.ForceRemoveFromQueue(ai, Global.aiQueue.rangeQueue);
                        Global.aiQueue.HaveRange(ai);

                        //internal stuff
                        ai.happiness -= 10f + Random.Range(-10f, 20f);
                        ai.aState = "Not waiting for archery range.";

                        //start the wait till free roam
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Range, false, false, false));
                    }
                }
            }

            //check spa
            if (decisionBool && ai.wantsSpa && !IsQueuedForSomething(5))
            {
                Global.aiQueue.AddSpaQueue(ai);
                queued[5] = true;
                var checkSpaQueueBool = Global.aiQueue.CheckSpaQueue(ai);
                decisionBool = false;

                if (checkSpaQueueBool)
                {
                    //remove from queue
                    queued[5] = false;

                    //visit spa
                    StartCoroutine(GetComponent<AI_Spa>().VisitSpa());
                }
                else if (!checkSpaQueueBool)
                {
                    //check the queue bool
                    if (Global.aiQueue.waitForSpa)
                    {
                        if (CheckLastBubble())
                        {
                            Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Spa_need, 4f, 4f);
                        }
                        ai.aState = "Waiting for spa";

                        //start the wait for            
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Spa, false, false, false));
                    }
                    else if (!Global.aiQueue.waitForSpa)
                    {
                        //remove from queue
                        queued[5] = false;

                        //no spa for now, sucks
                        ai.wantsSpa = false;

                        //remove from all queues
                        Global.aiQueue.ForceRemoveFromQueue(ai, Global.aiQueue.spaQueue);
                        Global.aiQueue.HaveSpa(ai);

                        //internal stuff
                        ai.happiness -= 10f + Random.Range(-10f, 20f);
                        ai.aState = "Not waiting for spa.";

                        //start the wait till free roam
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Spa, false, false, false));
                    }
                }
            }

            //check shopBuy
            if (decisionBool && ai.wantsBuy && !IsQueuedForSomething(6))
            {
                Global.aiQueue.AddShopBuyQueue(ai);
                queued[6] = true;
                var checkShopBuyQueueBool = Global.aiQueue.CheckShopBuyQueue(ai);
                decisionBool = false;

                if (checkShopBuyQueueBool)
                {
                    //remove from queue
                    queued[6] = false;

                    //visit shop
                    StartCoroutine(GetComponent<AI_Buy>().VisitShop());
                }
                else if (!checkShopBuyQueueBool)
                {
                    //check the queue bool
                    if (Global.aiQueue.waitForShopBuy)
                    {
                        if (CheckLastBubble())
                        {
                            Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Shop_need, 4f, 4f);
                        }
                        ai.aState = "Waiting for express shop";

                        //start the wait for            
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Shop, false, false, false));
                    }
                    else if (!Global.aiQueue.waitForShopBuy)
                    {
                        //remove from queue
                        queued[6] = false;

                        //no shopping for now, sucks
                        ai.wantsBuy = false;

                        //remove from all queues
                        Global.aiQueue.ForceRemoveFromQueue(ai, Global.aiQueue.shopBuyQueue);
                        Global.aiQueue.HaveShopBuy(ai);

                        //internal stuff
                        ai.happiness -= 10f + Random.Range(-10f, 20f);
                        ai.aState = "Not waiting for express shop.";

                        //start the wait till free roam
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Shop, false, false, false));
                    }
                }
            }

            //check casino
            if (decisionBool && ai.wantsGamble && !IsQueuedForSomething(7))
            {
                Global.aiQueue.AddGamblingDenQueue(ai);
                queued[7] = true;
                var GamblingDenQueueBool = Global.aiQueue.CheckGamblingDenQueue(ai);
                decisionBool = false;

                if (GamblingDenQueueBool)
                {
                    //remove from queue
                    queued[7] = false;

                    //visit gambling den
                    StartCoroutine(GetComponent<AI_Gamble>().VisitGamblingDen());
                }
                else if (!GamblingDenQueueBool)
                {
                    //check the queue bool
                    if (Global.aiQueue.waitForGamblingDen)
                    {
                        if (CheckLastBubble())
                        {
                            Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Casino_need, 4f, 4f);
                        }
                        ai.aState = "Waiting for gambling den";

                        //start the wait for            
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.GamblingDen, false, false, false));
                    }
                    else if (!Global.aiQueue.waitForGamblingDen)
                    {
                        //remove from queue
                        queued[7] = false;

                        //no gambling for now, sucks
                        ai.wantsGamble = false;

                        //remove from all queues
                        Global.aiQueue.ForceRemoveFromQueue(ai, Global.aiQueue.gamblingDenQueue);
                        Global.aiQueue.HaveGamblingDen(ai);

                        //internal stuff
                        ai.happiness -= 10f + Random.Range(-10f, 20f);
                        ai.aState = "Not waiting for gambling den.";

                        //start the wait till free roam
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.GamblingDen, false, false, false));
                    }
                }
            }

            //set to wait for reception desk
            if (decisionBool && ai.wantsRoom && !IsQueuedForSomething(8))
            {
                Global.aiQueue.AddReceptionDeskQueue(ai);
                queued[8] = true;
                var guestRoomQueueBool = Global.aiQueue.CheckReceptionDeskQueue(ai);
                decisionBool = false;

                if (guestRoomQueueBool)
                {
                    //remove from queue
                    queued[8] = false;

                    //visit reception desk
                    StartCoroutine(GetComponent<AI_ReceptionDesk>().VisitReceptionDesk());
                }
                else if (!guestRoomQueueBool)
                {
                    //check the queue bool
                    if (Global.aiQueue.waitForGuestRoom)
                    {
                        if (CheckLastBubble())
                        {
                            Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.ReceptionDesk_need, 4f, 4f);
                        }
                        ai.aState = "Waiting for reception desk.";

                        //start the wait for            
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Guestroom, false, false, false));
                    }
                    else if (!Global.aiQueue.waitForGuestRoom)
                    {
                        //remove from queue
                        queued[8] = false;

                        //no room for now, sucks
                        ai.wantsRoom = false;

                        //remove from all queues
                        Global.aiQueue.ForceRemoveFromQueue(ai, Global.aiQueue.receptionDeskQueue);
                        Global.aiQueue.HaveReceptionDesk(ai);

                        //internal stuff
                        ai.happiness -= 10f + Random.Range(-10f, 20f);
                        ai.aState = "Not waiting for a room.";

                        //start the wait till free roam
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Guestroom, false, false, false));
                    }
                }
            }
            //set to guest room
            if (decisionBool && ai.bookedRoom && !IsQueuedForSomething(9))
            {
                Global.aiQueue.AddGuestRoomQueue(ai);
                queued[9] = true;
                var guestRoomQueueBool = Global.aiQueue.CheckGuestRoomQueue(ai);
                decisionBool = false;

                if (guestRoomQueueBool) 
                {
                    //remove from queue
                    queued[9] = false;

                    //visit guest room
                    StartCoroutine(GetComponent<AI_GuestRoom>().VisitGuestRoom());
                }
                else if (!guestRoomQueueBool)
                {
                    //check the queue bool
                    if(Global.aiQueue.waitForGuestRoom)
                    {
                        if (CheckLastBubble())
                        {
                            Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Guestroom_need, 4f, 4f);
                        }
                        ai.aState = "Waiting for guest room.";                        

                        //start the wait for            
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Guestroom, false, false, false));
                    }
                    else if(!Global.aiQueue.waitForGuestRoom)
                    {
                        //remove from queue
                        queued[9] = false;

                        //no room for now, sucks
                        ai.wantsRoom = false;
                        ai.bookedRoom = false;

                        //remove from all queues
                        Global.aiQueue.ForceRemoveFromQueue(ai, Global.aiQueue.guestRoomQueue);
                        Global.aiQueue.HaveGuestRoom(ai);

                        //internal stuff
                        ai.happiness -= 10f + Random.Range(-10f, 20f);
                        ai.aState = "Not waiting for a guest room.";

                        //start the wait till free roam
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Guestroom, false, false, false));
                    }

                }
            }

            // Shared rooms reuse index 9 and the guest-room wait flag. A guest in the booked-room
            // line therefore passes this check only because both use the same index.
            if (decisionBool && ai.wantsSharedRoom && !IsQueuedForSomething(9))
            {
                Global.aiQueue.AddSharedRoomQueue(ai);
                queued[9] = true;
                var sharedRoomQueueBool = Global.aiQueue.CheckSharedRoomQueue(ai);
                decisionBool = false;

                if (sharedRoomQueueBool)
                {
                    //remove from queue
                    queued[9] = false;

                    //visit shared room
                    StartCoroutine(GetComponent<AI_GuestRoom>().VisitSharedRoom());
                }
                else if (!sharedRoomQueueBool)
                {
                    //check the queue bool
                    if (Global.aiQueue.waitForGuestRoom)
                    {
                        if (CheckLastBubble())
                        {
                            Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.SharedRoom_need, 4f, 4f);
                        }
                        ai.aState = "Waiting for bunk bed.";

                        //start the wait for            
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Guestroom, false, false, false));
                    }
                    else if (!Global.aiQueue.waitForGuestRoom)
                    {
                        //remove from queue
                        queued[9] = false;

                        //no shared room for now, sucks
                        ai.wantsSharedRoom = false;

                        //remove from all queues
                        Global.aiQueue.ForceRemoveFromQueue(ai, Global.aiQueue.sharedRoomQueue);
                        Global.aiQueue.HaveSharedRoom(ai);

                        //internal stuff
                        ai.happiness -= 10f + Random.Range(-10f, 20f);
                        ai.aState = "Not waiting for a shared guest room.";

                        //start the wait till free roam
                        StartCoroutine(nav.WaitFor(Navigate.WaitType.Guestroom, false, false, false));

                    }

                }
            }


            //leave
            if (decisionBool && !ai.wantsDrink && !ai.wantsFood && !ai.wantsRoom && !ai.wantsSharedRoom && !ai.bookedRoom  && !ai.wantsWorkout && !ai.wantsStudy && !ai.wantsSpa && !ai.wantsBuy && !ai.wantsGamble && !ai.wantsRestroom && !ai.wantsFight)
            {
                //bag check
                if(decisionBool && aiBaggage != null)
                {
                    if(aiBaggage.state == BaggageClass.StoredState.Stored || aiBaggage.state == BaggageClass.StoredState.StoredWithoutShelf)
                    {
                        //break out when storage is empty
                        if(aiBaggage.shelf == null)
                        {
                            if(!Global.buffController.buffs[8].midThread)
                            {
                                Global.buffController.StartLostAndFoundBuff();
                                Global.tavern.AddRep(-10f);
                            }
                            else if(Global.buffController.buffs[8].midThread)
                            {
                                Global.tavern.AddRep(-2f);

                            }

                            Global.baggageController.UpdateBaggageUI();

                            //exit
                            state.state = AI_State.State.ExitingTavern;
                            StartCoroutine(nav.LeaveTavern(false));
                            decisionBool = false;
                        }
                        else if(aiBaggage.shelf != null)
                        {
                            // Goes to fetch the bag instead; PickupBaggage calls Decide again
                            // afterwards, and that later pass can then take the leave path.
                            StartCoroutine("PickupBaggage", aiBaggage.shelf);
                            decisionBool = false;
                        }
                    }
                }


                // No baggage to deal with, or the bag is still carried: the guest leaves directly.
                if (decisionBool)
                {
                    state.state = AI_State.State.ExitingTavern;
                    StartCoroutine(nav.LeaveTavern(false));
                    decisionBool = false;
                }
            }

            //walk around
            if(decisionBool)
            {
                state.state = AI_State.State.FreeRoaming;
                StartCoroutine(nav.FreeRoam(true, false, false));
            }
        }
        else if(ai.happiness <= 25f)
        {
            // Unhappy guests still try to reclaim luggage, but this branch checks only the Stored
            // state, not StoredWithoutShelf.
            if(decisionBool && aiBaggage != null)
            {
                if(aiBaggage.state == BaggageClass.StoredState.Stored)
                {
                    //break out when storage is empty
                    if(aiBaggage.shelf == null)
                    {
                        if(!Global.buffController.buffs[8].midThread)
                        {
                            Global.buffController.StartLostAndFoundBuff();
                            Global.tavern.AddRep(-10f);
                        }
                        else if(Global.buffController.buffs[8].midThread)
                        {
                            Global.tavern.AddRep(-2f);

                        }

                        Global.baggageController.UpdateBaggageUI();

                        //exit
                        state.state = AI_State.State.ExitingTavern;
                        StartCoroutine(nav.LeaveTavern(false));
                        decisionBool = false;
                    }
                    else if(aiBaggage.shelf != null)
                    {
                        StartCoroutine("PickupBaggage", aiBaggage.shelf);
                        decisionBool = false;
                    }
                }
            }

            //leave
            if(decisionBool)
            {
                state.state = AI_State.State.ExitingTavern;
                StartCoroutine(nav.LeaveTavern(false));
                decisionBool = false;
            }
        }
    }


    /// <summary>
    /// Only a free-roaming guest reacts: it is flagged to flee and passed to the global reset, and
    /// guests in any other state ignore the interruption.
    /// </summary>
    public void InteruptByEnemy()
    {
        if (state.state == AI_State.State.FreeRoaming)
        {
            ai.flee = true;
            Global.aiReset.Reset(ai);
        }
    }

    /// <summary>
    /// Attaches the luggage prop to the spine bone and slows the guest to speed 1. For a new bag
    /// (_isPickup false) it also creates and registers the bookkeeping record. For a pickup it
    /// keeps the existing aiBaggage record.
    /// </summary>
    public void SpawnBaggage(BaggageController.bType _type, bool _isPickup)
    {
        // The enum value cast to int is the index into the baggage prefab array, so the enum order
        // must match that array.
        bagObj = Instantiate(Global.baggageController.baggageObj[(int)_type], spineRef.position, transform.rotation, spineRef) as GameObject;
        // Zeroing the local pose pins the prop exactly on the bone, whatever the spawn position
        // was.
        bagObj.transform.localPosition = Vector3.zero;
        bagObj.transform.localRotation = Quaternion.identity;
        nav.SetUnitSpeed(1f);

        if(!_isPickup)
        {
            BaggageClass bc = new BaggageClass();
            bc.type = _type;
            bc._owner = ai;
            bc.state = BaggageClass.StoredState.OnGuest;
            aiBaggage = bc;
            Global.baggageController.activeBaggage.Add(bc);
        }


    }

    /// <summary>
    /// Walks the guest to a reserved shelf, moves the luggage record into storage, removes the
    /// prop, shows the shelf's stored object and walks out of the room. The guest is registered in
    /// the room for the whole trip and always ends by calling Decide.
    /// </summary>
    public IEnumerator StoreBaggage(RoomInt _shelf)
    {
        //register with the shelf's room
        Room _cRoom = _shelf.furniture.root;
        // Registers the guest with the room before yielding, so the room counts it while the
        // relocation check below runs.
        _cRoom.AddAI(ai);
        yield return null;

        //add a bool check
        bool _skipToDecide = false;

        //break out if v pressed is waiting
        if (Global.quickPanelController.waitingForV && Global.quickPanelController.waitingForV && Global.quickPanelController.currentRelocatingRoom != null && Global.quickPanelController.currentRelocatingRoom == _cRoom)
        {
            Debug.Log("Guest took shelf(for drop off) when the room was waiting for V. Breaking out of StoreBaggage Coroutine and calling to Decide", gameObject);
            _skipToDecide = true;
        }

        if (!_skipToDecide)
        {
            // Marks the shelf as taken by this guest and links it to the luggage before walking
            // there.
            _shelf.posted = ai;
            aiBaggage.shelf = _shelf;


            ai.aState = "Moving to storage";
            yield return StartCoroutine(nav.MoveToFixedDestination(_shelf.standPoint, true, false, true));

            yield return new WaitForSeconds(1.5f);

            ai.anim.SetTrigger("Door");

            yield return new WaitForSeconds(1f);

            // Storage is updated before the prop is destroyed, with a frame in between.
            Global.baggageController.MoveToStorage(aiBaggage);

            yield return null;

            Destroy(bagObj.gameObject);

            // With the bag gone the guest moves at 1.8 instead of the carrying speed of 1.
            nav.SetUnitSpeed(1.8f);

            _shelf.obj.gameObject.SetActive(true);

            yield return new WaitForSeconds(1.5f);

            //leave the room
            switch (Global.pathChecker.rem)
            {
                case PathChecker.RoomExitMethod.ExitPoint:
                    yield return StartCoroutine(nav.MoveToFixedDestination(_cRoom.door.exitPoint, false, false, true));
                    break;
                case PathChecker.RoomExitMethod.ExitPointLargeRadius:
                    yield return StartCoroutine(nav.MoveToFixedDestination(_cRoom.door.exitPoint, false, true, true));
                    break;
                case PathChecker.RoomExitMethod.ExitExitPoint:
                    yield return StartCoroutine(nav.MoveToFixedDestination(_cRoom.door.exitExitPoint, false, false, true));
                    break;
            }
        }

        _cRoom.RemoveAI(ai);
        // Reaches Decide on every component of this GameObject that has it; DontRequireReceiver
        // avoids an error when none does.
        SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Mirror of StoreBaggage: walks to the shelf, takes the luggage back out of storage, hides the
    /// shelf object, respawns the prop and returns the shelf to sr_Shelf before leaving the room.
    /// </summary>
    public IEnumerator PickupBaggage(RoomInt _shelf)
    {
        //register with the shelf's room
        Room _cRoom = _shelf.furniture.root;
        _cRoom.AddAI(ai);
        yield return null;

        //add a bool check
        bool _skipToDecide = false;

        //break out if v pressed is waiting
        if (Global.quickPanelController.waitingForV && Global.quickPanelController.waitingForV && Global.quickPanelController.currentRelocatingRoom != null && Global.quickPanelController.currentRelocatingRoom == _cRoom)
        {
            Debug.Log("Guest took shelf(for pick up) when the room was waiting for V. Breaking out of StoreBaggage Coroutine and calling Decide after free roam", gameObject);
            _skipToDecide = true;
        }

        if (!_skipToDecide)
        {
            _shelf.posted = ai;

            ai.aState = "Moving to storage to pickup baggage.";
            yield return StartCoroutine(nav.MoveToFixedDestination(_shelf.standPoint, true, false, true));

            yield return new WaitForSeconds(1.5f);

            ai.anim.SetTrigger("Door");

            yield return new WaitForSeconds(1f);

            Global.baggageController.PickUpStorage(aiBaggage);

            _shelf.obj.gameObject.SetActive(false);

            yield return new WaitForSeconds(1.5f);

            // Passes true so the existing luggage record is reused, not replaced.
            SpawnBaggage(aiBaggage.type, true);

            // Returning the shelf makes it available to the next guest's StoreBaggage.
            Global.deskDirector.sr_Shelf.Add(_shelf);

            yield return new WaitForEndOfFrame();

            //leave the room
            switch (Global.pathChecker.rem)
            {
                case PathChecker.RoomExitMethod.ExitPoint:
                    yield return StartCoroutine(nav.MoveToFixedDestination(_cRoom.door.exitPoint, false, false, true));
                    break;
                case PathChecker.RoomExitMethod.ExitPointLargeRadius:
                    yield return StartCoroutine(nav.MoveToFixedDestination(_cRoom.door.exitPoint, false, true, true));
                    break;
                case PathChecker.RoomExitMethod.ExitExitPoint:
                    yield return StartCoroutine(nav.MoveToFixedDestination(_cRoom.door.exitExitPoint, false, false, true));
                    break;
            }
        }
        else if (_skipToDecide)
        {
            //treat the baggage as lost
            if (!Global.buffController.buffs[8].midThread)
            {
                Global.buffController.StartLostAndFoundBuff();
                Global.tavern.AddRep(-10f);
            }
            else if (Global.buffController.buffs[8].midThread)
            {
                Global.tavern.AddRep(-2f);

            }

            //remove thread
            if(aiBaggage != null)
            {
                Global.baggageController.ForceRemoveBaggageFromGuest(aiBaggage);
            }
            //reset_baggage
            aiBaggage = null;



        }


        _cRoom.RemoveAI(ai);
        SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Swaps the body mesh to the pumped version for barbarians and warriors only. It sets the
    /// shared mesh asset on the renderer, not a per-instance copy.
    /// </summary>
    public void CheckPumpedHumor()
    {
        if(aiClass == AIClass.barbarian || aiClass == AIClass.warrior)
        {
            r.GetComponent<SkinnedMeshRenderer>().sharedMesh = pumpedMesh;
        }
    }

    /// <summary>
    /// Guest classes. Decide reads bard and jester, and CheckPumpedHumor reads barbarian and
    /// warrior.
    /// </summary>
    public enum AIClass
    {
        none,
        localGuest,
        traveller,
        warrior,
        wizard,
        thief,
        barbarian,
        skeleton,
        bard,
        mage,
        rogue,
        jester
    }
}
