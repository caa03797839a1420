/*
 * Drives a staff member who can tend a bar or deal at a gambling table, and can hand off to rest,
 * training and research routines on sibling components. Decide is the hub: it picks one job by a
 * fixed priority and starts its coroutine. JobBar ends by calling Decide again, while JobDealer
 * ends by starting the navigator's ExitRoom. OnPickedUp releases every reservation the character
 * holds across those components so furniture returns to the shared pools, and OnDropped re-enters
 * Decide. The mug helpers move one mug from the bar into the hand and then down to the guest who
 * ordered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CrazyMinnow.SALSA;

public class AI_bartender : MonoBehaviour
{
    private AIController ai;
    private Navigate nav;
    private AI_staff staff;
    private Look look;
    private AI_StaffRoom ais;
    public AudioSource speaker;
    public AudioClip pourSound;

    private RoomInt currentTable;
	private Room currentRoom;
    private Item currentItemBar;
    /// <summary>
    /// Sampled in JobBar at aAbility divided by 100. An ability of 50 reads the curve at 0.5,
    /// giving the extra wait in seconds between orders.
    /// </summary>
    public AnimationCurve abilitySpeed;

    /// <summary>
    /// The order being served. OnPickedUp hands it back to the bar, and MoveMugDown clears it after
    /// delivery.
    /// </summary>
    private ItemProxy currentOrder;

    public GameObject mugObj;
    [HideInInspector]
    public Transform rightHandRef;
    private AI_guest currentGuest;
    [HideInInspector]
    public GameObject m;
    private bool spawnedMug;
    private IEnumerator CheckCo;

	/// <summary>
	/// Hand-local position and rotation applied to every mug in SpawnMug, both for new and for
	/// reused mugs.
	/// </summary>
	Vector3 mugPosOffset = new Vector3(0.076f, 0.3f, 0.111f);
	Vector3 mugRotOffset = new Vector3 (-55.308f, -30.278f, 126.812f);

    private void Awake()
    {
        ai = GetComponent<AIController>();
        staff = GetComponent<AI_staff>();
        look = GetComponent<Look>();
        ais = GetComponent<AI_StaffRoom>();
		nav = GetComponent<Navigate> ();
    }

    /// <summary>
    /// Dropping the character restarts the decision chain from its current position.
    /// </summary>
    public void OnDropped()
    {
        Decide();
    }

    /// <summary>
    /// Releases everything this character holds so other AIs can claim it. That covers the bar, the
    /// pending order, staff and training rooms, and the dealer table and room. It also covers the
    /// research barrel on AI_Workshop, which must be present.
    /// </summary>
    public void OnPickedUp()
    {
        if (currentItemBar != null)
        {
            // Removes this AI from the bar's item and moves the bar from the multi-user set back
            // to the available items.
            currentItemBar.Remove(ai);
            Global.deskDirector.RemoveItemMulti(currentItemBar);
            Global.deskDirector.AddItem(currentItemBar);
            if(currentOrder != null)
            {
                // An order taken but not yet delivered is passed back to the bar through
                // RequestDrink.
                currentItemBar.GetComponent<Bar>().RequestDrink(currentOrder);
            }
        }

        if (spawnedMug && m != null)
        {
        }

        AI_StaffRoom aiRoom = GetComponent<AI_StaffRoom>();
        if(aiRoom.currentStaffRoom != null)
        {
            aiRoom.currentStaffRoom.RemoveAI(ai);
        }

        if (aiRoom.currentInteractable != null)
        {
            Global.deskDirector.AddFurnitureRoomInt(aiRoom.currentInteractable);
        }

        if (aiRoom.currentTrainingRoom != null)
        {
            aiRoom.currentTrainingRoom.RemoveAI(ai);
        }

        if (aiRoom.currentTrainingInteractable != null)
        {
            // The training cubicle's decal is hidden before the cubicle returns to the pool.
            aiRoom.currentTrainingInteractable.GetComponent<TrainingCubicle>().HideDecal();
            Global.deskDirector.AddFurnitureRoomInt(aiRoom.currentTrainingInteractable);
        }

        if (currentTable != null)
        {
            // The dealer table is released to the pool, and the AI leaves its room only if one was
            // recorded.
            Global.deskDirector.AddFurnitureRoomInt(currentTable);
            if (currentRoom != null)
            {
                currentRoom.RemoveAI(ai);
            }
        }

        if(GetComponent<AI_Workshop>().currentInteractable != null)
        {
            GetComponent<AI_Workshop>().currentInteractable.GetComponent<ResearchBarrel>().StopBarrel();
            Global.deskDirector.AddFurnitureRoomInt(GetComponent<AI_Workshop>().currentInteractable);
        }
    }

    /// <summary>
    /// Picks exactly one activity: each check runs only while decisionState is still true, so the
    /// first match in this order wins. Fired comes first, then the drop-room cases, leaving a room,
    /// training, resting, bar, research, dealing, and free roam.
    /// </summary>
    void Decide()
    {
        // While the character is held, no check passes and nothing starts.
        bool decisionState = !ai.pickedUp;

        // A fired character runs FiredCoroutine, and every later branch is skipped.
        if (ai.fired)
        {
            StartCoroutine(FiredCoroutine());
            decisionState = false;
        }

        if(decisionState && ai.CheckIfDroppedInRoom())
        {
            Room room = ai.CheckDroppedRoom();
            if (room != null)
            {
                // A staff room drop starts rest whatever the tiredness. The training, workshop and
                // gambling drops below require tiredness under the bartender tolerance.
                if (decisionState && room.type == Room.RoomType.StaffRoom)
                {
                    StartCoroutine(ais.RestAtStaffRoom(room, true));
                    decisionState = false;
                }

                if (decisionState && ai.tiredness < Global.policy.bartenderTolerance && room.type == Room.RoomType.StaffTrainingRoom && staff.trainForPerk)
                {
                    StartCoroutine(GetComponent<AI_StaffRoom>().TrainAtTrainingRoom(room, true));
                    decisionState = false;
                }

                if (decisionState && ai.tiredness < Global.policy.bartenderTolerance && room.type == Room.RoomType.Workshop)
                {
                    StartCoroutine(GetComponent<AI_Workshop>().ResearchBarrel(room, true));
                    decisionState = false;
                }

                if (decisionState && ai.tiredness < Global.policy.bartenderTolerance && room.type == Room.RoomType.GamblingDen)
                {
                    StartCoroutine(JobDealer(room, true));
                    decisionState = false;
                }
            }
        }

        // Still inside a room with no matching drop case, the character first walks out. The next
        // Decide call then chooses the job.
        if (decisionState && ai.CheckIfInsideRoom())
        {
            StartCoroutine(nav.ExitRoom());
            decisionState = false;
        }

        // Training is tried before the tiredness check, so it starts whenever trainForPerk is set
        // and a cubicle exists.
        if (decisionState && staff.trainForPerk && Global.deskDirector.st_Cubicle.Count > 0)
        {
            StartCoroutine(GetComponent<AI_StaffRoom>().TrainAtTrainingRoom(null, false));
            decisionState = false;
        }

        // At or above the tolerance, the character rests if any staff-room couch exists. Otherwise
        // the player is asked for a staff room and the character wanders.
        if(decisionState && ai.tiredness >= Global.policy.bartenderTolerance)
        {
            
            Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.StaffRest_need, 3, 6);

            if (Global.deskDirector.sr_Couch.Count > 0)
            {
                StartCoroutine(ais.RestAtStaffRoom());
                decisionState = false;
            }
            else if (Global.deskDirector.sr_Couch.Count == 0)
            {
                Global.messageCenter.WantStaffRoom();
                ai.aState = "Too tired to work";
                StartCoroutine(nav.FreeRoam(false, true, false));
                decisionState = false;
            }
        }

        // Bartending needs the bartend flag, a free bar and tiredness below the tolerance. A tired
        // bartender never reaches this point anyway, because the branch above already cleared
        // decisionState.
        if (decisionState && staff.p_bartend && Global.deskDirector.io_bar.Count > 0 && ai.tiredness < Global.policy.bartenderTolerance)
        {
            StartCoroutine(JobBar());
            decisionState = false;
        }

        if (decisionState && staff.p_improveMead && Global.deskDirector.rw_barrel.Count > 0)
        {
            if (ai.tiredness < Global.policy.bartenderTolerance)
            {
                StartCoroutine(GetComponent<AI_Workshop>().ResearchBarrel());
                decisionState = false;
            }
            else if (ai.tiredness >= Global.policy.bartenderTolerance)
            {
                ai.aState = "Too tired to research";
                StartCoroutine(nav.FreeRoam(false, true, false));
                decisionState = false;
            }
        }

        if (decisionState && staff.p_gdServe && Global.deskDirector.gd_GamblingServe.Count > 0)
        {
            if (ai.tiredness < Global.policy.bartenderTolerance)
            {
                StartCoroutine(JobDealer(null, false));
                decisionState = false;
            }
            else if (ai.tiredness >= Global.policy.bartenderTolerance)
            {
                ai.aState = "Too tired to work";
                StartCoroutine(nav.FreeRoam(false, true, false));
                decisionState = false;
            }
        }

        // Nothing else applied, so the character free-roams.
        if (decisionState)
        {
            StartCoroutine(nav.FreeRoam(true, true, false));
            decisionState = false;
        }
    }

    /// <summary>
    /// Plays the shake-off animation and fades the Emotion parameter to 1. It slows the walk, waits
    /// about 10.5 seconds in total, then leaves the tavern.
    /// </summary>
    public IEnumerator FiredCoroutine()
    {
        yield return null;

        yield return new WaitForSeconds(1.5f);
        ai.anim.SetTrigger("ShakeItOff");
        // Adds the frame time each step, so the 0 to 1 ramp takes about one second at any frame
        // rate. Emotion is then set to exactly 1.
        for (float i = 0; i < 1f; i += Time.deltaTime)
        {
            ai.anim.SetFloat("Emotion", i);
            yield return null;
        }

        ai.anim.SetFloat("Emotion", 1);
        ai.nav.SetUnitSpeed(1.1f);
        yield return new WaitForSeconds(9);

        yield return null;

        StartCoroutine(nav.LeaveTavern());

    }

    /// <summary>
    /// _r with _inRoom true means the character was dropped in a gambling den. _r null with _inRoom
    /// false means it searches the whole tavern for a free serving spot.
    /// </summary>
    public IEnumerator JobDealer(Room _r, bool _inRoom)
    {
        if (_r != null)
        {
            _r.AddAI(ai);
            currentRoom = _r;
        }

        yield return null;

        if (!_inRoom && Global.deskDirector.gd_GamblingServe.Count > 0)
        {
            // The nearest free serving spot decides the room, and the AI is registered there.
            currentTable = Global.deskDirector.FindNearestAvailableRoomInt(Global.deskDirector.gd_GamblingServe, this.transform);
            _r = currentTable.furniture.root;
			currentRoom = _r;
			_r.AddAI (ai);
        }

        if (_inRoom)
        {
            _r.AddAI(ai);
            currentRoom = _r;
            currentTable = Global.deskDirector.FindAvailableRoomIntInRoom(_r, Global.deskDirector.gd_GamblingServe);
            if(currentTable != null)
            {
                currentTable.posted = ai;
            }
            else if(currentTable == null)
            {
                // No free spot in the room, so the character takes element 3 of each gambling
                // table's RoomIntMulti and keeps the nearest one, even if another AI holds it.
                List<RoomInt> availableTables = new List<RoomInt>();
                foreach (Furniture meal in _r.roomFurniture)
                {
                    if (meal.CompareTag("GamblingTable"))
                    {
                        availableTables.Add(meal.GetComponent<RoomIntMulti>().roomInts[3]);
                    }
                }

                // Start value for the nearest-distance search. Any table closer than 99999 units
                // replaces it.
                float aSmallestDistance = 99999;
                foreach (RoomInt dtInt in availableTables)
                {
                    float aDistance = Vector3.Distance(this.transform.position, dtInt.furniture.transform.position);
                    if (aDistance < aSmallestDistance)
                    {
                        aSmallestDistance = aDistance;
                        currentTable = dtInt;
                    }
                }
            }
        }

        GamblingTable gt = null;

        if (currentTable != null)
        {
            gt = currentTable.GetComponent<GamblingTable>();
            ai.aState = "Moving to gambling table.";
            // Taking a spot held by another AI resets that AI, so one dealer stays per table.
            if (currentTable.posted != null && currentTable.posted != ai)
            {
                Global.aiReset.Reset(currentTable.posted);
            }
			currentTable.posted = ai;

            yield return StartCoroutine(nav.MoveToFixedDestination(currentTable.entryPoint));
            ai.aState = "Stationed at gambling table.";

            // Each pass is one tick of dealing. It stops when Evaluate fails because of tiredness,
            // another AI taking the spot, or firing.
            while (Evaluate())
            {
                gt.ClearCards();

                yield return new WaitForSeconds(1);
                // Every tick costs 0.02 happiness, adds 0.15 tiredness and 0.1 experience. Extra
                // happiness penalties of 0.05 apply above 50 tiredness and 0.07 above 70.
                ai.happiness -= 0.02f;
                if (ai.tiredness > 50)
                {
                    ai.happiness -= 0.05f;
                }
                if(ai.tiredness > 70)
                {
                    ai.happiness -= 0.07f;
                }
                ai.tiredness += 0.15f;
                staff.AddExp(0.1f);

                bool haveGuest = false;
                // Seats 0 to 2 of the table's RoomIntMulti are checked for a current guest. One
                // occupied seat is enough to deal.
                for(int i = 0; i < 3; i++)
                {
                    if (gt.rim.roomInts[i].current != null)
                    {
                        haveGuest = true;
                    }
                }

                yield return null;
                // A dealt round places cards 0, 1, 2, then 3, then 4, each after a Door animation
                // trigger, and clears them after about 11.5 seconds. With the tick it totals 1.0
                // tiredness and 0.4 experience, and costs at least 1.25 happiness.
                if(haveGuest) {
                    ai.anim.SetTrigger("Door");
                    yield return new WaitForSeconds(0.8f);
                    gt.PlaceCard(0);
                    yield return new WaitForSeconds(0.1f);
                    gt.PlaceCard(1);
                    yield return new WaitForSeconds(0.1f);
                    gt.PlaceCard(2);
                    yield return new WaitForSeconds(3);


                    if (haveGuest)
                    {
                        ai.anim.SetTrigger("Door");
                        yield return new WaitForSeconds(0.8f);
                        gt.PlaceCard(3);
                        yield return new WaitForSeconds(1);

                        ai.anim.SetTrigger("Door");
                        yield return new WaitForSeconds(0.8f);
                        gt.PlaceCard(4);
                        yield return new WaitForSeconds(4);


                        ai.anim.SetTrigger("Door");
                        yield return new WaitForSeconds(1);
                        gt.ClearCards();
                        ai.happiness -= 1.23f;
                        ai.tiredness += 0.85f;
                        staff.AddExp(0.3f);
                    }
                    else if (!haveGuest)
                    {
                        gt.ClearCards();
                        yield return new WaitForSeconds(1);
                        ai.tiredness += 0.35f;
                    }
                }
            }
			// The spot is released only if this AI still holds it. If another dealer displaced it,
			// that dealer keeps the spot.
			if (currentTable.posted == ai) {
				currentTable.posted = null;
				Global.deskDirector.AddFurnitureRoomInt (currentTable);
			}
        }
            
        yield return null;
        // Starts the navigator's ExitRoom by name with argument false, on the navigator's own
        // coroutine host.
        nav.StartCoroutine("ExitRoom", false);
    }

    /// <summary>
    /// The tiredness test is strict. With a tolerance of 80, a dealer at exactly 80 keeps dealing,
    /// while JobBar stops at 80.
    /// </summary>
    bool Evaluate()
    {
        bool continueEval = true;

        if(ai.tiredness > Global.policy.bartenderTolerance)
        {
            continueEval = false;
        }

        if (currentTable != null && currentTable.posted != null && currentTable.posted != ai)
        {
            continueEval = false;
        }

        if (ai.fired)
        {
            continueEval = false;
        }

        return continueEval;
    }

    /// <summary>
    /// Holds the nearest free bar until tiredness reaches the tolerance or the character is fired.
    /// Drink orders are served first-in, first-out, then the bar is released and Decide runs again.
    /// </summary>
    public IEnumerator JobBar()
    {
        currentItemBar = null;
        currentItemBar = Global.deskDirector.FindNearestAvailableItem(Global.deskDirector.io_bar);

        yield return null;
        if (currentItemBar != null)
        {
            ai.aState = "Moving to bar";
            currentItemBar.Add(ai);
            // The bar moves into the multi-user set while this AI works it. OnPickedUp and the end
            // of the loop reverse this.
            Global.deskDirector.AddItemMulti(currentItemBar);
            Bar bar = currentItemBar.GetComponent<Bar>();
            bar.posted = ai;

            yield return StartCoroutine(nav.MoveToFixedDestination(bar.standPoint));
            while (ai.tiredness < Global.policy.bartenderTolerance && !ai.fired)
            {
                ai.aState = "Bartending...";

                if (bar.drinkOrderQueue.Count > 0)
                {
                    bool atBarAnimState = ai.anim.GetBool("AtBar");
                    if (atBarAnimState)
                    {
                        ai.anim.SetBool("AtBar", false);
                        yield return new WaitForSeconds(1);
                    }

                    // The queue is checked again because the one-second wait above can pass while
                    // orders change.
                    if (bar.drinkOrderQueue.Count > 0)
                    {
                        ItemProxy order = bar.drinkOrderQueue[0];
                        currentOrder = order;
                        bar.drinkOrderQueue.RemoveAt(0);
                        // The bartender looks at the ordering guest's head while walking to the
                        // order's secondary point, and stops looking on arrival.
                        StartCoroutine(look.LookAtTarget(order.relatedAI.headRef));

                        ai.anim.SetBool("AtBar", false);
                        yield return new WaitForSeconds(1);
                        yield return StartCoroutine(nav.MoveToFixedDestination(order.secondaryPoint));

                        StartCoroutine(look.StopLookAtTarget());

                        ai.anim.SetBool("AtBar", true);
                        yield return new WaitForSeconds(1);
                        ai.anim.SetTrigger("Serve");
                        ai.aState = "Serving drinks";

                        yield return new WaitForSeconds(0.5f);
                        speaker.PlayOneShot(pourSound);
                        yield return new WaitForSeconds(1);
                        // Order matters here: the mug is spawned in hand during the serve
                        // animation, released, then lowered to the guest.
                        SpawnMug(bar);
                        
                        yield return new WaitForSeconds(0.961f);
                        ServeMug();
                        yield return StartCoroutine(MoveMugDown(0.95f, m, order.relatedAI.GetComponent<AI_guest>()));

                        // Each drink adds 6 tiredness and 2 experience. For example, at 68
                        // tiredness the next drink brings it to 74 and costs an extra 1 happiness,
                        // and above 90 it costs one more.
                        ai.tiredness += 6;
                        ai.happiness -= 0.036f;
                        staff.AddExp(2);
                        if(ai.tiredness > 70)
                        {
                            ai.happiness -= 1;
                        }
                        if(ai.tiredness > 90)
                        {
                            ai.happiness -= 1;
                        }
                    }

                    // The curve's delay plus one fixed second separate consecutive orders, and
                    // idle polling waits one second.
                    yield return new WaitForSeconds(abilitySpeed.Evaluate(ai.aAbility / 100f));
                    yield return new WaitForSeconds(1);
                }

                yield return new WaitForSeconds(1);
            }

            // Releases the bar to the pool and ends the bar pose before returning to Decide.
            currentItemBar.Remove(ai);
            Global.deskDirector.RemoveItemMulti(currentItemBar);
            Global.deskDirector.AddItem(currentItemBar);
            currentItemBar = null;
            ai.anim.SetBool("AtBar", false);
            yield return new WaitForSeconds(2);
        }

        Decide();
    }

    /// <summary>
    /// Takes the first free mug from the bar's pool, or instantiates one in the hand and registers
    /// it with the bar when the pool is empty. Both are then set to the hand offset and switched to
    /// their carried state.
    /// </summary>
    public void SpawnMug(Bar currentBar)
    {
        spawnedMug = true;
        if(currentBar.mugsAvail.Count == 0)
        {
            m = Instantiate(mugObj, rightHandRef.position, rightHandRef.rotation, rightHandRef);
            Mug mg = m.GetComponent<Mug>();
            mg.root = currentBar;
            currentBar.mugs.Add(mg);

        }
        else if(currentBar.mugsAvail.Count != 0)
        {
            m = currentBar.mugsAvail[0].gameObject;
            currentBar.mugsAvail.Remove(m.GetComponent<Mug>());
            m.transform.SetParent(rightHandRef);
            m.transform.localPosition = Vector3.zero;
            m.transform.localRotation = Quaternion.identity;
            // A pooled mug has its renderer enabled again when it is reused.
            m.GetComponent<Mug>().r.enabled = true;
        }

        m.transform.localPosition = mugPosOffset;
        m.transform.localEulerAngles = mugRotOffset;
        m.GetComponent<Mug>().CarryMug();

    }

    /// <summary>
    /// Lowers the mug straight down to world height _height at about 5 units per second, then gives
    /// it to the guest's AI_Bar. Afterwards it clears the order and mug state.
    /// </summary>
    public IEnumerator MoveMugDown(float _height, GameObject _m, AI_guest _currentGuest)
    {
        Vector3 initPos = _m.transform.position;
        Vector3 finPos = initPos;
        finPos.y = _height;
		float height = Mathf.Abs (initPos.y - _height);

		// The step is scaled by the drop height. A drop of 1 unit takes about 0.2 seconds, and a
		// mug already at _height gives an infinite step, so the loop ends after one frame.
		for (float i = 0; i < 1f; i += Time.deltaTime * 5 / height) {
			_m.transform.position = Vector3.Lerp (initPos, finPos, i);
			yield return null;
		}
            

        // Snaps to the exact end point, because the loop stops before i reaches 1.
        _m.transform.position = finPos;
        yield return null;
        // The guest's AI_Bar component takes over the mug. After that, m is cleared so the next
        // SpawnMug starts fresh.
        _currentGuest.GetComponent<AI_Bar>().PickUpMugBar(_m.GetComponent<Mug>());
        currentOrder = null;
        _currentGuest = null;
        m = null;
        spawnedMug = false;
        yield return null;
    }

    /// <summary>
    /// Detaches the mug from the hand and drops it, so MoveMugDown moves it in world space.
    /// </summary>
    public void ServeMug()
    {
        m.transform.SetParent(null);
        m.GetComponent<Mug>().DropMug();
    }
}
