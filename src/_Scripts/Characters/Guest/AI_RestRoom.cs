/*
 * Sends a guest to the nearest free toilet booth and runs the visit as one coroutine, ending with
 * a "Decide" message in every case, including when no booth is found. The booth is claimed by
 * setting its posted field and entered into the restroom queue, and then the guest walks to its
 * entry point and checks the fee. A guest who pays goes through the booth, drains bladder over
 * time, is charged, and gains patience and happiness. A guest who refuses records the price,
 * leaves the room, roams, and leaves a mess. Both paths clear posted, hand the booth back through
 * AddFurnitureRoomInt, and exit by the path checker's current exit method.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AI_RestRoom : MonoBehaviour
{
    /// <summary>
    /// Both are fetched in Awake from the same GameObject, and VisitRestroom uses them without null
    /// checks.
    /// </summary>
    private AIController ai;
    private Navigate nav;
    /// <summary>
    /// Set only after the guest agrees to pay, and cleared in both branches once the booth has been
    /// handed back.
    /// </summary>
    public bool inBooth;

    private void Awake()
    {
        ai = GetComponent<AIController>();
        nav = GetComponent<Navigate>();
    }

    public IEnumerator VisitRestroom()
    {
        // The booth search runs one frame after the coroutine starts.
        yield return null;

        // Searches deskDirector's rr_Toilet set for the booth nearest this transform; a null
        // result skips the whole visit and goes to the log branch.
        RoomInt toiletBooth = Global.deskDirector.FindNearestAvailableRoomInt(Global.deskDirector.rr_Toilet, transform);

        if (toiletBooth != null)
        {
            Room cRoom = toiletBooth.furniture.root;
            cRoom.AddAI(ai);
            // Holds the booth for this guest; both branches set posted back to null before walking
            // out.
            toiletBooth.posted = ai;

            yield return null;

            Global.aiQueue.HaveRestroom(ai);
            ai.aState = "Moving to restroom";

            yield return StartCoroutine(nav.MoveToFixedDestination(toiletBooth.entryPoint, true, false));

            // The price is judged only once the guest is standing at the booth entry; false leads
            // to the refusal branch with the booth still held.
            bool stay = ai.EvaluatePrice(WaitLeaveController.WaitType.restroom, Global.policy.restRoomFee);

            if (stay)
            {
                inBooth = true;

                yield return null;

                // The door trigger gets 0.3 s before the door opens, and then 1 s passes before
                // the guest walks through to the exit point inside.
                ai.anim.SetTrigger("Door");
                yield return new WaitForSeconds(0.3f);

                toiletBooth.OpenDoor(ai);

                yield return new WaitForSeconds(1.0f);

                yield return StartCoroutine(nav.MoveToFixedDestination(toiletBooth.exitPoint));

                toiletBooth.CloseDoor(ai);

                yield return null;

                yield return StartCoroutine(nav.MoveToFixedDestination(toiletBooth.standPoint, true, false));

                ai.aState = "Taking either number one or two";

                Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Restroom_start, 1f, 2f);

                // The booth's obj stays visible for the whole use and is hidden again 2 s after
                // the bubble that marks the end.
                toiletBooth.obj.gameObject.SetActive(true);

                yield return new WaitForSeconds(1.0f);
                toiletBooth.PlayParticle();

                // Drains bladder at recoveryAdd per second and writes it back each frame; for
                // example, bladder 60 with recoveryAdd 20 takes about 3 s. The last value written
                // stays positive, which is why bladder is zeroed after the loop.
                float val = ai.bladder;

                while (val > 0)
                {
                    ai.bladder = val;
                    yield return null;
                    val = val - Time.deltaTime * toiletBooth.recoveryAdd;
                }

                Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Restroom_done, 1f, 2f);
                ai.bladder = 0;
                // Drunk is reset together with bladder, whatever its earlier value.
                ai.drunk = 0;

                toiletBooth.PlaySound();
                toiletBooth.StopParticle();

                yield return new WaitForSeconds(2.0f);

                toiletBooth.obj.gameObject.SetActive(false);


                ai.wantsRestroom = false;

                ai.anim.SetTrigger("Door");
                yield return new WaitForSeconds(0.3f);

                toiletBooth.OpenDoor(ai);

                yield return new WaitForSeconds(1.0f);

                yield return StartCoroutine(nav.MoveToFixedDestination(toiletBooth.entryPoint));

                // The fee is charged only after the guest leaves the booth, and in full unless the
                // coupon flag is set. Half price uses integer division, so a fee of 5 yields 2
                // gold, and the same amount goes to the guest total and the monthly restroom
                // income.
                if (!ai.cad.discountHalfPrice)
                {
                    Global.money.AddGold(Global.policy.restRoomFee, transform.position);
                    ai.totalGoldSpent += Global.policy.restRoomFee;
                    Global.policy.thisMonth.restRoom += Global.policy.restRoomFee;
                }
                else if (ai.cad.discountHalfPrice)
                {
                    int amount = Global.policy.restRoomFee / 2;
                    Global.money.AddGold(amount, transform.position);
                    Global.policy.thisMonth.restRoom += amount;
                    ai.totalGoldSpent += amount;
                }

                ai.AddGuestPatience(Global.levelHappiness.data.restroomPatience);
                ai.AddHappiness(Global.levelHappiness.data.restroomHappiness);

                toiletBooth.CloseDoor(ai);

                yield return null;

                ai.aState = "Washing hands";

                // The booth is released before the guest walks out of the room, so another guest
                // may claim it while this one is still leaving.
                toiletBooth.posted = null;
                Global.deskDirector.AddFurnitureRoomInt(toiletBooth, false);

                yield return null;

                inBooth = false;

                // The exit target and radius flag follow the global exit method; a value outside
                // these three cases skips the walk and removes the guest from the room at once.
                switch (Global.pathChecker.rem)
                {
                    case PathChecker.RoomExitMethod.ExitPoint:
                        yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, false));
                        break;
                    case PathChecker.RoomExitMethod.ExitPointLargeRadius:
                        yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true));
                        break;
                    case PathChecker.RoomExitMethod.ExitExitPoint:
                        yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint, false, false));
                        break;
                }


                cRoom.RemoveAI(ai);

            }
            else if (!stay)
            {
                // Refusal keeps the guest in the room until the booth is released and the exit
                // walk is done.
                ai.aState = "Restroom is too expensive.";

                // An angry bubble is shown only when AI_guest's CheckLastBubble returns true.
                if (GetComponent<AI_guest>().CheckLastBubble()) Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Angry, 1f, 3f);

                //proceed to leave
                ai.wantsRestroom = false;

                toiletBooth.posted = null;
                Global.deskDirector.AddFurnitureRoomInt(toiletBooth, false);

                yield return null;

                inBooth = false;

                switch (Global.pathChecker.rem)
                {
                    case PathChecker.RoomExitMethod.ExitPoint:
                        yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, false));
                        break;
                    case PathChecker.RoomExitMethod.ExitPointLargeRadius:
                        yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true));
                        break;
                    case PathChecker.RoomExitMethod.ExitExitPoint:
                        yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint, false, false));
                        break;
                }

                cRoom.RemoveAI(ai);

                ai.AddTooExpensiveHistory("restroom", Global.policy.restRoomFee);

                yield return StartCoroutine(nav.FreeRoam(false, false));

                // The mess is left at wherever the first free roam ends, then the guest waits 2 s
                // and roams again.
                Global.dirt.AddMess(transform.position);

                yield return new WaitForSeconds(2.0f);

                yield return StartCoroutine(nav.FreeRoam(false, false));

            }
        }
        else if (toiletBooth == null)
        {

            // No booth found: only a log entry is written, and control falls through to the Decide
            // message.
            Debug.Log("Restroom Hey", gameObject);
        }

        //decide what to do after visit
        SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
    }
}
