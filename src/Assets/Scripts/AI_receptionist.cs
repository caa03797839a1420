/*
 * Drives a receptionist staff member through one job at a time: reception desk, information desk,
 * shop counter, staff-room rest or training. Decide is a priority chain whose first match starts a
 * coroutine. Each job coroutine loops while Evaluate holds, raising tiredness and lowering
 * happiness per tick, then releases its station and calls Decide again. The three job coroutines
 * and OnPickedUp share currentRD, currentID, currentCounter and currentRoom. OnPickedUp releases
 * whatever station or room is held, including those held through AI_StaffRoom, so the staff member
 * can be dropped elsewhere; OnDropped then calls Decide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AI_receptionist : MonoBehaviour
{
    private AIController ai;
    private AI_staff staff;
    private Navigate nav;
    /// <summary>
    /// Only read and cleared in Decide.
    /// </summary>
    private bool justDropped;

    public InfoDesk currentID;
    public ReceptionDesk currentRD;
    /// <summary>
    /// Shop counter claimed by JobShopCounter; Evaluate ends that job when another AI takes its
    /// posted slot.
    /// </summary>
    public RoomInt currentCounter;
    public Room currentRoom;

    void Awake()
    {
        ai = GetComponent<AIController>();
        staff = GetComponent<AI_staff>();
        nav = GetComponent<Navigate>();
    }

    public void AnimateInteraction()
    {
        ai.anim.SetTrigger("ReceivedGuest");
        // Each served guest adds 3 to under 10 tiredness.
        ai.tiredness += 5 + UnityEngine.Random.Range(-2f, 5f);
    }

    public void OnDropped()
    {
        Decide();
    }

    /// <summary>
    /// Releases every station and room this staff member may hold, including those held through
    /// AI_StaffRoom, which must be on the same GameObject.
    /// </summary>
    public void OnPickedUp()
    {
        if (currentRD != null)
        {
            currentRD.GetComponent<Item>().Remove(ai);
            currentRD.LeavePost();
            currentRD = null;
        }

        if (currentID != null)
        {
            currentID.GetComponent<Item>().Remove(ai);
            currentID.LeavePost();
        }

        if (currentCounter != null)
        {
            Global.deskDirector.AddFurnitureRoomInt(currentCounter, false);
            if (currentRoom != null)
            {
                currentRoom.RemoveAI(ai);
            }

            currentCounter = null;
            currentRoom = null;
        }

        AI_StaffRoom srcs = GetComponent<AI_StaffRoom>();
        if (srcs.currentStaffRoom != null)
        {
            srcs.currentStaffRoom.RemoveAI(ai);
        }

        if (srcs.currentInteractable != null)
        {
            Global.deskDirector.AddFurnitureRoomInt(srcs.currentInteractable, false);
        }

        if (srcs.currentTrainingRoom != null)
        {
            srcs.currentTrainingRoom.RemoveAI(ai);
        }
        if (srcs.currentTrainingInteractable != null)
        {

            srcs.currentTrainingInteractable.GetComponent<TrainingCubicle>().HideDecal();
            Global.deskDirector.AddFurnitureRoomInt(srcs.currentTrainingInteractable, false);
        }
    }

    /// <summary>
    /// Checks run in fixed order and eval is cleared by the first branch that starts a coroutine,
    /// so only one activity starts per call. The order is: fired, dropped into a room, still inside
    /// a room, training, tired, the reception desk, the information desk, the shop, then free roam.
    /// </summary>
    public void Decide()
    {
        bool eval = true;

        // Fired
        if (ai.fired)
        {
            StartCoroutine(FiredCoroutine());
            eval = false;
        }

        // If we're inside a room.
        if (eval && ai.CheckIfDroppedInRoom())
        {
            Room r = ai.CheckDroppedRoom();

            // Check if we are inside a staff room.
            if (eval && r != null && r.type == Room.RoomType.StaffRoom)
            {
                // Inside staff room
                StartCoroutine(GetComponent<AI_StaffRoom>().RestAtStaffRoom(r, true));
                eval = false;
            }

            // Check if we are inside a shop.
            if (eval && r != null && r.type == Room.RoomType.ItemShop && ai.tiredness < Global.policy.receptionistTolerance)
            {
                // Inside a shop, and can work.
                StartCoroutine(JobShopCounter(r, true));
                eval = false;
            }

            if (eval && r != null && ai.tiredness < Global.policy.receptionistTolerance)
            {
                if (r.type == Room.RoomType.StaffTrainingRoom && staff.trainForPerk)
                {
                    StartCoroutine(GetComponent<AI_StaffRoom>().TrainAtTrainingRoom(r, true));
                    eval = false;
                }
            }
        }

        // Inside a room that matched nothing above: leave it first and take a new decision later.
        if (eval && ai.CheckIfInsideRoom())
        {
            StartCoroutine(nav.ExitRoom(false));
            eval = false;
        }

        // Check if we can train + training room is available.
        if (eval && staff.trainForPerk && Global.deskDirector.st_Cubicle.Count > 0)
        {
            StartCoroutine(GetComponent<AI_StaffRoom>().TrainAtTrainingRoom(null, false));
            eval = false;
        }

        // Check if tired.
        if (eval && ai.tiredness >= Global.policy.receptionistTolerance)
        {
            Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.StaffRest_need, 3f, 6f);
            // With no couch available the staff member asks for a staff room and roams instead of
            // working.
            if (Global.deskDirector.sr_Couch.Count > 0)
            {
                // Rest at staff room
                StartCoroutine(GetComponent<AI_StaffRoom>().RestAtStaffRoom(null, false));
                eval = false;
            }
            else if (Global.deskDirector.sr_Couch.Count == 0)
            {
                Global.messageCenter.WantStaffRoom();
                ai.aState = "Too tired to work";
                StartCoroutine(nav.FreeRoam(false, true, false));
                eval = false;
            }
        }

        if (eval && justDropped)
        {
            justDropped = false;
            // Check if dropped on item + have enough tiredness.
            Item i = ai.CheckDroppedOnItem();
            if (i != null && ai.tiredness < Global.policy.receptionistTolerance)
            {
                ReceptionDesk rd = i.GetComponent<ReceptionDesk>();
                if (rd != null)
                {
                }
            }
        }

        // Check if we can go to reception desk
        if (eval && staff.p_reception && ai.tiredness < Global.policy.receptionistTolerance && Global.deskDirector.io_receptionDesk.Count > 0)
        {
            // Go to reception desk. && there's an item.
            Item i = Global.deskDirector.FindNearestAvailableItem(Global.deskDirector.io_receptionDesk);

            if (i != null)
            {
                currentRD = i.GetComponent<ReceptionDesk>();
                // The desk is posted before the walk, so guests at the desk see a posted clerk
                // while this one is still on the way.
                currentRD.Post(this);

                StartCoroutine(JobStationRD());

                eval = false;
            }
        }

        // Check if we can go to information desk
        if (eval && staff.p_info && ai.tiredness < Global.policy.receptionistTolerance && Global.deskDirector.io_infoDesk.Count > 0)
        {
            // Go to information desk. && there's an item.
            Item i = Global.deskDirector.FindNearestAvailableItem(Global.deskDirector.io_infoDesk);

            if (i != null)
            {
                currentID = i.GetComponent<InfoDesk>();
                currentID.Post(this);

                StartCoroutine(JobStationID());

                eval = false;
            }
        }

        // Check if we can go to item shop.
        if (eval && staff.p_shop && Global.deskDirector.is_ShopCounter.Count > 0)
        {
            // If tiredness is less than tolerance, work here.
            if (ai.tiredness < Global.policy.receptionistTolerance)
            {
                // Go and sit at the item shop counter.
                StartCoroutine(JobShopCounter(null, false));
                eval = false;
            }
            else if (ai.tiredness >= Global.policy.receptionistTolerance)
            {
                ai.aState = "Too tired to research";
                StartCoroutine(nav.FreeRoam(false, true, false));
                eval = false;
            }
        }

        // Check if we should free roam.
        if (eval)
        {
            // Reached only when no job or rest applies.
            StartCoroutine(nav.FreeRoam(true, true, false));
            eval = false;
        }
    }

    public IEnumerator FiredCoroutine()
    {
        yield return null;
        // A short pause, a head shake and about one second of ramping Emotion from 0 to 1 play
        // before the staff member leaves the tavern at speed 3.2.
        yield return new WaitForSeconds(1.5f);
        ai.anim.SetTrigger("ShakeHead");
        yield return new WaitForSeconds(3f);

        for (float i = 0; i < 1f; i += Time.deltaTime)
        {
            ai.anim.SetFloat("Emotion", i);
            yield return null;
        }

        ai.anim.SetFloat("Emotion", 1f);
        ai.nav.SetUnitSpeed(3.2f);

        yield return null;

        StartCoroutine(nav.LeaveTavern(false));
    }

    public IEnumerator JobStationRD()
    {
        // Adds this staff member to the desk item before walking, so the desk counts as held
        // during the walk.
        currentRD.GetComponent<Item>().Add(ai);
        yield return null;
        ai.aState = "Moving to reception desk";

        yield return StartCoroutine(nav.MoveToFixedDestination(currentRD.standPoint, true, false));

        ai.aState = "Stationed at reception desk";

        // The desk is marked ready only after the clerk stands at its stand point.
        currentRD.SetReady();

        if (currentCounter != null)
        {
            Debug.Log("Issues here", this.gameObject);
        }

        while (Evaluate())
        {
            // Tick length is 2 seconds when tiredness exceeds tolerance by more than 5, otherwise
            // 1 second.
            float diffAmount = ai.tiredness - Global.policy.receptionistTolerance;
            if (diffAmount > 5)
            {
                yield return new WaitForSeconds(2f);
            }
            else if (diffAmount <= 5)
            {
                yield return new WaitForSeconds(1f);
            }

            // Each tick costs 0.08 happiness, plus 0.1 above 50 tiredness and 0.2 more above 70;
            // at 75 tiredness that is 0.38 per tick.
            ai.happiness -= 0.05f;
            if (ai.tiredness > 50)
            {
                ai.happiness -= 0.1f;
            }


            if (ai.tiredness > 70)
            {
                ai.happiness -= 0.2f;
            }

            ai.tiredness += 0.05f;
            ai.happiness -= 0.03f;
            staff.AddExp(0.03f);
        }

        // Releases the desk before Decide so the next decision can pick the same desk again.
        currentRD.GetComponent<Item>().Remove(ai);
        currentRD.LeavePost();
        currentRD = null;
        yield return null;

        Decide();
    }

    public IEnumerator JobStationID()
    {
        currentID.GetComponent<Item>().Add(ai);

        yield return null;
        ai.aState = "Moving to information desk";

        yield return StartCoroutine(nav.MoveToFixedDestination(currentID.standPoint, true, false));

        ai.aState = "Stationed at information desk";

        currentID.SetReady();

        while (Evaluate())
        {
            // Information desk ticks every 3 seconds and tires far faster than the reception desk:
            // with tolerance 80 and starting tiredness 60, 14 ticks of 1.45 take it to 80.3 and
            // the loop ends after about 42 seconds.
            yield return new WaitForSeconds(3f);
            ai.happiness -= 0.05f;
            if (ai.tiredness > 50)
            {
                ai.happiness -= 0.1f;
            }


            if (ai.tiredness > 70)
            {
                ai.happiness -= 0.2f;
            }

            ai.tiredness += 1.45f;
            ai.happiness -= 0.3f;
            staff.AddExp(0.3f);
        }

        currentID.GetComponent<Item>().Remove(ai);
        currentID.LeavePost();
        // Returns the desk item to the desk director's pool, which the reception desk exit does
        // not do.
        Global.deskDirector.AddItem(currentID.GetComponent<Item>());
        currentID = null;
        yield return null;

        Decide();
    }

    /// <summary>
    /// With _inRoom the counter is looked for inside _r; otherwise the nearest available counter
    /// anywhere is taken and its room entered.
    /// </summary>
    public IEnumerator JobShopCounter(Room _r, bool _inRoom)
    {
        if (_r != null)
        {
            _r.AddAI(ai);
            currentRoom = _r;
        }

        yield return null;

        if (!_inRoom)
        {
            // Looking for counter and finding a room -- outside.
            if (Global.deskDirector.is_ShopCounter.Count > 0)
            {
                currentCounter = Global.deskDirector.FindNearestAvailableRoomInt(Global.deskDirector.is_ShopCounter, transform);
                _r = currentCounter.furniture.root;
                currentRoom = _r;
                _r.AddAI(ai);
            }
            else if (Global.deskDirector.is_ShopCounter.Count == 0)
            {
            }
        }

        if (_inRoom)
        {
            // Looking for counter in job room -- inside.
            currentRoom = _r;
            _r.AddAI(ai);
            currentCounter = Global.deskDirector.FindAvailableRoomIntInRoom(_r, Global.deskDirector.is_ShopCounter);

            if (currentCounter != null)
            {
                currentCounter.posted = ai;
            }
            else if (currentCounter == null)
            {
                // No free counter in the room: falls back to any ShopCounter-tagged furniture
                // there, taking the last one found, even if another AI holds it.
                foreach (Furniture f in _r.roomFurniture)
                {
                    if (f.CompareTag("ShopCounter"))
                    {
                        currentCounter = f.GetComponent<RoomInt>();
                    }
                }
            }
        }


        ShopCounter sc = null;

        if (currentCounter != null)
        {
            sc = currentCounter.GetComponent<ShopCounter>();
            ai.aState = "Moving to shop counter.";

            // Another AI that holds the counter but is not inside it is reset before this staff
            // member takes over.
            if (currentCounter.posted != null && currentCounter.posted != ai && !sc.aiInsideCounter.Contains(currentCounter.posted))
            {
                Global.aiReset.Reset(currentCounter.posted);
            }

            currentCounter.posted = ai;

            // Go to the home counter and walk inside the home counter.
            yield return StartCoroutine(nav.MoveToFixedDestination(currentCounter.entryPoint, false, false));

            // Open and close door -- to show the consultant going inside the counter.
            sc.OpenDoor(ai);
            sc.CheckInsideAI();
            sc.aiInsideCounter.Add(ai);
            yield return new WaitForSeconds(1f);

            yield return StartCoroutine(nav.MoveToFixedDestination(currentCounter.exitPoint, false, false));

            sc.CloseDoor(ai);

            // Move to your stand point -- facing the screen. We face-off to the item-shop and serve them/inspect the guests customers.
            yield return StartCoroutine(nav.MoveToFixedDestination(currentCounter.standPoint, true, false));

            ai.aState = "Stationed at counter";

            // Ends when tiredness passes tolerance, the staff member is fired, or another AI takes
            // over the counter.
            while (Evaluate())
            {
                yield return new WaitForSeconds(1f);

                ai.happiness -= 0.02f;
                if (ai.tiredness > 50)
                {
                    ai.happiness -= 0.05f;
                }

                if (ai.tiredness > 70)
                {
                    ai.happiness -= 0.07f;
                }
                ai.tiredness += 0.15f;
                staff.AddExp(0.1f);
            }

            // Remove posted if it has not been interrupted posted
            if (currentCounter.posted == ai)
            {
                Global.deskDirector.AddFurnitureRoomInt(currentCounter, false);
                currentCounter.posted = null;
            }

            // Leave the counter.
            if (sc.aiInsideCounter.Contains(ai))
            {
                sc.aiInsideCounter.Remove(ai);
                ai.aState = "Leaving counter";
                yield return StartCoroutine(nav.MoveToFixedDestination(currentCounter.obj, true, false));
                sc.OpenDoor(ai);
                yield return new WaitForSeconds(1f);
                yield return StartCoroutine(nav.MoveToFixedDestination(currentCounter.entryPoint, false, false));
                sc.CloseDoor(ai);
            }

            ai.aState = "Moving to exit door";
        }

        yield return null;
        // Leaves the room through its door only when a room was set; without a counter the
        // coroutine goes straight to this exit.
        if (_r != null)
        {
            yield return StartCoroutine(nav.MoveToFixedDestination(_r.door.exitPoint, false, false));
            _r.RemoveAI(ai);
        }

        Decide();
    }

    /// <summary>
    /// Shared stop check for all three job loops; a counter held by another AI counts only while
    /// currentCounter is set.
    /// </summary>
    private bool Evaluate()
    {
        bool eval = true;

        if (ai.tiredness > Global.policy.receptionistTolerance)
        {
            eval = false;
        }

        // If currentCounter has a posted and it is not the AI.
        if (currentCounter != null && currentCounter.posted != null && currentCounter.posted != ai)
        {
            eval = false;
        }

        if (ai.fired)
        {
            eval = false;
        }
        return eval;
    }
}
