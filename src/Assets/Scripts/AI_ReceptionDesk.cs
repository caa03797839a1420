/*
 * Runs one guest's visit to a reception desk as a coroutine. The guest claims the nearest
 * available desk, walks to its guest stand point and randomly weighs a private against a shared
 * room, with the odds set by the two fees. If the guest accepts the price and a clerk is posted,
 * it waits a time set by the clerk's ability and leaves with bookedRoom or wantsSharedRoom set.
 * Otherwise it releases the desk and goes off. It ends by sending Decide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AI_ReceptionDesk : MonoBehaviour
{
    private AIController ai;
    private Navigate nav;

    void Awake()
    {
        ai = GetComponent<AIController>();
        nav = GetComponent<Navigate>();
    }

    public IEnumerator VisitReceptionDesk()
    {
        yield return null;

        Item item = Global.deskDirector.FindNearestAvailableItem(Global.deskDirector.io_receptionDeskAvail);

        if (item != null)
        {
            // Adds the guest to the desk item; every branch that reaches the desk removes it
            // again.
            item.Add(ai);
            Global.aiQueue.HaveReceptionDesk(ai);

            ai.aState = "Moving to reception desk";
            ReceptionDesk rd = item.GetComponent<ReceptionDesk>();
            rd.HaveClient();
            yield return StartCoroutine(nav.MoveToFixedDestination(rd.guestStandPoint, true, false));
            // Counted on arrival, not when the desk is claimed.
            rd.GetComponent<Item>().users++;

            bool stay = true;
            // Chance of a private room: with shared 10 and guest 30, pro = 10.001 / 40.01 ≈ 0.25,
            // so about 75% of guests consider the shared room; with both fees 0, pro = 0.1. The
            // small constants keep the divisor above zero.
            float pro = (Global.policy.sharedRoomFee + 0.001f) / (Global.policy.guestRoomFee + Global.policy.sharedRoomFee + 0.01f);
            float choose = UnityEngine.Random.Range(0f, 1f);

            bool wantsShared = true;

            // If shared rooms have not been unlocked yet, always choose a private room.
            if (!Global.currentLevel.availableZones[(int)GridGraphWalls.zone.SharedRooms])
            {
                // With non-negative fees pro is positive, so a choose of 0 always takes the
                // private-room branch.
                choose = 0f;
            }

            if (choose >= pro)
            {
                stay = ai.EvaluatePrice(WaitLeaveController.WaitType.sharedRoom, Global.policy.sharedRoomFee);
            }
            else if (choose < pro)
            {
                stay = ai.EvaluatePrice(WaitLeaveController.WaitType.room, Global.policy.guestRoomFee);
                wantsShared = false;
            }


            if (stay)
            {
                ai.aState = "Enquiring a room at the reception desk.";
                ai.anim.SetTrigger("EnquireRoom");
                yield return new WaitForSeconds(2f);

                if (rd.posted != null)
                {
                    // Clerk wait time comes from a staff curve evaluated at the posted clerk's
                    // aAbility.
                    float timeNeeded = Global.staff.clerkWaitTime.Evaluate(rd.posted.GetComponent<AIController>().aAbility);
                    yield return new WaitForSeconds(timeNeeded);

                    yield return null;
                    // Frees the desk for the next guest before the guest's flags change.
                    rd.DoneWithCurrentClient();

                    // Desk clerk has given the info about the room to the guest/visitor.
                    ai.wantsRoom = false;
                    if (!wantsShared)
                    {
                        ai.bookedRoom = true;
                    }

                    if (wantsShared)
                    {
                        ai.wantsSharedRoom = true;
                    }

                    item.Remove(ai);
                }
                else if (rd.posted == null)
                {
                    Debug.Log("Reception Desk is not posted, rd.posted == null", this.gameObject);
                    rd.DoneWithCurrentClient();
                    item.Remove(ai);
                }
                // Runs whether or not a clerk was there, as long as the guest accepted the price.
                item.Use();
            }
            else if (!stay)
            {
                if (ai.GetComponent<AI_guest>().CheckLastBubble())
                {
                    Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Angry, 1, 3);
                }

                ai.wantsRoom = false;
                rd.DoneWithCurrentClient();
                item.Remove(ai);

                if (!wantsShared)
                {
                    ai.aState = "Guest room is too expensive.";
                    ai.AddTooExpensiveHistory("guest room", Global.policy.guestRoomFee);
                }

                if (wantsShared)
                {
                    ai.aState = "Shared guest room is too expensive.";
                    ai.AddTooExpensiveHistory("shared guest room", Global.policy.sharedRoomFee);
                }

                // Roams twice before handing control back.
                yield return StartCoroutine(nav.FreeRoam(false, false));
                yield return StartCoroutine(nav.FreeRoam(false, false));
            }
        }

        SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
    }
}
