/*
 * Runs one guest's visit to the archery range as a single coroutine. It reserves the nearest free
 * shooting pad and walks to that range room's door. It then decides whether to pay the fee, and
 * either shoots six arrows at a target found for the pad and rates the visit by shooting distance,
 * or leaves unhappy. The desk director hands out and takes back pads and targets, Global.policy
 * holds the fee and monthly takings, and Global.levelHappiness maps distance to happiness and
 * history text. Each path releases the pad, walks out by the method in Global.pathChecker.rem and
 * leaves the room before sending Decide for the next activity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Needs an AIController and a Navigate on the same GameObject; Awake fetches both and VisitRange
/// uses them throughout.
/// </summary>
public class AI_Range : MonoBehaviour
{
    [HideInInspector] public AIController ai;
    [HideInInspector] public Navigate nav;
    /// <summary>
    /// Shooting pad reserved for the current visit; set to null again on every path that reserved
    /// it.
    /// </summary>
    [HideInInspector] public RoomInt currentInteractable;
    /// <summary>
    /// Target assigned to the pad once the guest reaches the pad's entry point; null if the desk
    /// director finds none.
    /// </summary>
    [HideInInspector] public RoomInt currentIntTarget;
    public GameObject floatFXObj;
    [HideInInspector] public FXInterface FXI;
    /// <summary>
    /// Mesh put on the guest's SkinnedMeshRenderer after shooting, once the pad has put the bow
    /// back.
    /// </summary>
    public Mesh bowBackMesh;
    public Mesh bowInHandMesh;

    /// <summary>
    /// Each arrow is teleported here right before it is aimed and fired.
    /// </summary>
    public Transform leftHand;

    private void Awake()
    {
        ai = GetComponent<AIController>();
        nav = GetComponent<Navigate>();
    }

    /// <summary>
    /// Coroutine the guest's decision logic starts; it yields through nested Navigate coroutines,
    /// so the guest does nothing else until it finishes.
    /// </summary>
    public IEnumerator VisitRange()
    {
        yield return null;
        // Returns null when no pad in ar_Pad is free, in which case the whole visit is skipped and
        // only Decide is sent.
        currentInteractable = Global.deskDirector.FindNearestAvailableRoomInt(Global.deskDirector.ar_Pad, transform);

        if (currentInteractable != null)
        {
            Room cRoom = currentInteractable.furniture.root;
            cRoom.AddAI(ai);

            // Marks the pad as taken by this guest before walking there, so the reservation holds
            // during the walk; each branch below clears it again.
            currentInteractable.posted = ai;
            Global.aiQueue.HaveRange(ai);

            ai.aState = "Moving to archery range";
            yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, false));

            // The price check runs even with a coupon; a coupon only overrides its answer, so with
            // freeRange the guest always stays.
            bool stay = ai.EvaluatePrice(WaitLeaveController.WaitType.range, Global.policy.rangeFee);
            if (ai.cad.freeRange)
            {
                stay = true;
            }

            if (stay)
            {
                // A coupon visit adds no gold, no spending on the guest and nothing to this
                // month's range takings.
                if (!ai.cad.freeRange)
                {
                    Global.money.AddGold(Global.policy.rangeFee, transform.position);
                    ai.totalGoldSpent += Global.policy.rangeFee;
                    Global.policy.thisMonth.range += Global.policy.rangeFee;
                }

                yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.entryPoint, true, false));
                // The target is chosen only after arriving at the pad's entry point, so a target
                // can be missing even though the pad was reserved.
                currentIntTarget = Global.deskDirector.FindRangeTarget(currentInteractable, cRoom);

                bool stayAtInt = true;
                if (currentIntTarget == null)
                {
                    stayAtInt = false;
                }

                if (stayAtInt)
                {
                    RangeTarget rt = currentIntTarget.GetComponent<RangeTarget>();

                    ai.aState = "Moving into shooting pad";
                    yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.sitPoint, true, false));
                    RangePad rp = currentInteractable.GetComponent<RangePad>();

                    Vector3 lookVector = (currentIntTarget.transform.position);
                    // The target point is set to height 0 before the pad's turn transform looks at
                    // it.
                    lookVector.y = 0;
                    rp.turnTransform.LookAt(lookVector);

                    // Turns at up to 20 degrees per second for about one second, so a turn of 90
                    // degrees covers only about 20; the assignment after the loop snaps the rest.
                    for (float i = 0; i < 1; i += Time.deltaTime)
                    {
                        transform.rotation = Quaternion.RotateTowards(transform.rotation, rp.turnTransform.rotation, Time.deltaTime * 20);
                        yield return null;
                    }

                    transform.rotation = rp.turnTransform.rotation;
                    ai.CheckShowCoupon(false);
                    ai.anim.SetBool("Archery", true);
                    yield return new WaitForSeconds(0.15f);
                    // Shooting distance is the guest-to-target distance minus 1.15, clamped to
                    // 0.1–500; for example 11.15 metres gives 10.
                    float dist = Vector3.Distance(transform.position, rt.targetPos.position) - 1.15f;
                    dist = Mathf.Clamp(dist, 0.1f, 500f);

                    // The pad plays the draw using this component (for leftHand and the meshes);
                    // the 3-second wait that follows lets it run before the first arrow.
                    rp.StartDraw(this);
                    ai.aState = "Shooting bows at target";
                    yield return new WaitForSeconds(3f);
                    
                    // Assumes rp.arrows and rp.trails each hold at least six entries.
                    for (int i = 0; i < 6; i++)
                    {
                        rp.arrows[i].position = leftHand.position;
                        // Random miss offset: vertical -0.7 to 0.8, plus a sideways part chosen by
                        // the target's facing below.
                        Vector3 aimRand = new Vector3(0, UnityEngine.Random.Range(-0.7f, 0.8f), 0);

                        // The sideways spread uses exact vector equality, so it applies only when
                        // the target faces exactly along a world axis; a target at any other angle
                        // gets vertical spread only.
                        if (rt.transform.forward == Vector3.forward || rt.transform.forward == Vector3.back)
                        {
                            aimRand.x = UnityEngine.Random.Range(-0.9f, 0.9f);
                        }

                        if (rt.transform.forward == Vector3.right || rt.transform.forward == Vector3.left)
                        {
                            aimRand.z = UnityEngine.Random.Range(-0.9f, 0.9f);
                        }

                        Vector3 aimTarget = rt.targetPos.position + aimRand;

                        // The arrow points at the offset point, not the target centre, so the
                        // flight below ends where the miss offset put it.
                        rp.arrows[i].LookAt(aimTarget);
                        ai.anim.SetTrigger("ShootBow");
                        yield return new WaitForEndOfFrame();
                        yield return new WaitForSeconds(0.2f);
                        currentInteractable.speaker.PlayOneShot(currentInteractable.sounds[UnityEngine.Random.Range(0, currentInteractable.sounds.Length)]);

                        rp.trails[i].enabled = true;
                        // The counter s advances by exactly the distance the arrow moves each
                        // frame, so the arrow travels about dist; for dist 10 and arrowSpeed 20
                        // the flight takes about half a second.
                        for (float s = 0; s < dist; s += Time.deltaTime * rp.arrowSpeed)
                        {
                            rp.arrows[i].position += rp.arrows[i].forward * Time.deltaTime * rp.arrowSpeed;
                            yield return null;
                        }

                        // Hit sound plays from the target once the flight ends, whatever the miss
                        // offset.
                        currentIntTarget.speaker.PlayOneShot(currentIntTarget.sounds[UnityEngine.Random.Range(0, currentIntTarget.sounds.Length)]);
                        yield return new WaitForSeconds(1f);
                        rp.trails[i].enabled = false;

                        // Offset size picks the reaction: above 0.8 an embarrassed animation, 0.15
                        // to under 0.5 a random celebration, under 0.15 the long celebration, and
                        // 0.5–0.8 none. For example (0.3, 0.2, 0) has size about 0.36 and
                        // celebrates.
                        if (aimRand.magnitude > 0.8f)
                        {
                            // Random.Range with int bounds excludes the maximum, so this is 0 or 1
                            // with equal chance.
                            int embarrassed = UnityEngine.Random.Range(0, 2);
                            if (embarrassed == 0)
                            {
                                ai.anim.SetTrigger("bowEm_0");
                                yield return new WaitForSeconds(6f);
                            }

                            if (embarrassed == 1)
                            {
                                ai.anim.SetTrigger("bowEm_1");
                                yield return new WaitForSeconds(2f);
                            }
                        }

                        if (aimRand.magnitude < 0.5f && aimRand.magnitude >= 0.15f)
                        {
                            int cel = UnityEngine.Random.Range(0, 2);
                            if (cel == 0)
                            {
                                ai.anim.SetTrigger("bowCel_0");
                                yield return new WaitForSeconds(4f);
                            }

                            if (cel == 1)
                            {
                                ai.anim.SetTrigger("bowCel_1");
                                yield return new WaitForSeconds(3f);
                            }
                        }

                        if (aimRand.magnitude < 0.15f)
                        {
                            ai.anim.SetTrigger("bowCel_2");
                            yield return new WaitForSeconds(8f);
                        }

                        // Fixed pause between arrows on top of any reaction wait.
                        yield return new WaitForSeconds(5f);
                    }

                    ai.anim.SetBool("Archery", false);
                    yield return new WaitForSeconds(1f);
                    rp.PutBowBack();
                    ai.mesh.GetComponent<SkinnedMeshRenderer>().sharedMesh = bowBackMesh;
                    // Happiness is read before and after AddHappiness so the history shows the
                    // change actually applied, which can differ from the curve value.
                    float beforeHappiness = ai.happiness;
                    // Only the shooting distance of this visit decides the happiness gain, via a
                    // curve from the level data.
                    ai.AddHappiness(Global.levelHappiness.data.rangeDistanceHappinessCurve.Evaluate(dist));


                    yield return new WaitForSeconds(1f);
                    History h = new History();
                    h.refNum = Global.levelHappiness.GetRangeResponseForHistory(dist);
                    h.type = History.Type.RangeResponse;
                    h.info = new string[1];
                    float diff = ai.happiness - beforeHappiness;
                    // Only positive changes get a plus sign; negatives carry their own minus from
                    // ToString. A change of 4.6 shows "+5" and -3.2 shows "-3".
                    string sign = string.Empty;
                    if (diff > 0)
                    {
                        sign = "+";
                    }
                    h.info[0] = sign + diff.ToString("F0");
                    ai.AddHistory(h);

                    // Passes the coupon flag by reference so it can be cleared along with the
                    // coupon object.
                    ai.DeleteCouponObj(ref ai.cad.freeRange);
                    yield return new WaitForSeconds(1f);
                    ai.wantsRange = false;
                    // Both pad and target go back to the desk director's available pools before
                    // the guest leaves, so another guest can take them while this one walks out.
                    Global.deskDirector.AddFurnitureRoomInt(currentInteractable, false);
                    Global.deskDirector.AddFurnitureRoomInt(currentIntTarget, false);
                    currentInteractable.posted = null;
                    currentInteractable = null;
                    yield return null;

                    // Exit target depends on the global exit method; for the default case the
                    // guest does not move before being removed from the room.
                    switch (Global.pathChecker.rem)
                    {
                        case PathChecker.RoomExitMethod.ExitPoint:
                            {
                                yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, false));
                            }
                            break;
                        case PathChecker.RoomExitMethod.ExitPointLargeRadius:
                            {
                                yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true));
                            }
                            break;
                        case PathChecker.RoomExitMethod.ExitExitPoint:
                            {
                                yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint, false, false));
                            }
                            break;
                        default:
                            break;
                    }
                    cRoom.RemoveAI(ai);
                }
                else if (!stayAtInt)
                {
                    // No target: the guest gives up the range without being refunded the fee paid
                    // above.
                    ai.wantsRange = false;
                    ai.aState = "Could not find a target to shoot at.";

                    float beforeHappiness = ai.happiness;
                    // The history entry below records this first loss with refNum -1, which marks
                    // the no-target case.
                    ai.AddHappiness(-Global.levelHappiness.data.tooExpensiveLoss);

                    History h = new History();
                    h.refNum = -1;
                    h.type = History.Type.RangeResponse;
                    h.info = new string[1];
                    float diff = ai.happiness - beforeHappiness;
                    string sign = string.Empty;
                    if (diff > 0)
                    {
                        sign = "+";
                    }
                    h.info[0] = sign + diff.ToString("F0");
                    ai.AddHistory(h);

                    // The angry bubble is shown only when AI_guest allows it; this assumes
                    // AI_guest is on the same GameObject.
                    if (GetComponent<AI_guest>().CheckLastBubble())
                    {
                        Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Angry, 1, 3);
                    }

                    Global.deskDirector.AddFurnitureRoomInt(currentInteractable, false);
                    currentInteractable.posted = null;
                    currentInteractable = null;
                    switch (Global.pathChecker.rem)
                    {
                        case PathChecker.RoomExitMethod.ExitPoint:
                            {
                                yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, false));
                            }
                            break;
                        case PathChecker.RoomExitMethod.ExitPointLargeRadius:
                            {
                                yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true));
                            }
                            break;
                        case PathChecker.RoomExitMethod.ExitExitPoint:
                            {
                                yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint, false, false));
                            }
                            break;
                        default:
                            break;
                    }
                    cRoom.RemoveAI(ai);
                    yield return StartCoroutine(nav.FreeRoam(false, false));

                    // The same loss is applied a second time between the two free-roam runs.
                    ai.AddHappiness(-Global.levelHappiness.data.tooExpensiveLoss);
                    yield return StartCoroutine(nav.FreeRoam(false, false));
                }
            }
            else if (!stay)
            {
                // Refused fee: no gold is taken; the pad is released and the guest leaves and
                // roams twice.
                ai.aState = "Archery range is too expensive.";
                ai.AddTooExpensiveHistory("archery range", Global.policy.rangeFee);
                if (GetComponent<AI_guest>().CheckLastBubble())
                {
                    Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Angry, 1, 3);
                }

                ai.wantsRange = false;
                Global.deskDirector.AddFurnitureRoomInt(currentInteractable, false);
                currentInteractable.posted = null;
                currentInteractable = null;
                switch (Global.pathChecker.rem)
                {
                    case PathChecker.RoomExitMethod.ExitPoint:
                        {
                            yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, false));
                        }
                        break;
                    case PathChecker.RoomExitMethod.ExitPointLargeRadius:
                        {
                            yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true));
                        }
                        break;
                    case PathChecker.RoomExitMethod.ExitExitPoint:
                        {
                            yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint, false, false));
                        }
                        break;
                    default:
                        break;
                }
                cRoom.RemoveAI(ai);
                yield return StartCoroutine(nav.FreeRoam(false, false));
                yield return StartCoroutine(nav.FreeRoam(false, false));
            }
        }
        // DontRequireReceiver means no error if nothing on this GameObject has a Decide method.
        SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
    }
}
