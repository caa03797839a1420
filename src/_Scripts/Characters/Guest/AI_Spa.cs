/*
 * Runs a guest's spa visit as a coroutine: it claims the nearest free bath, walks to its room's
 * door, and polls that room every 2.5 s until a changing booth is free. A guest who stays, or who
 * holds a freeSpa coupon, changes in the booth by swapping rootBody for spaBody. The guest then
 * wanders slowly in the bath, changes back in a booth found by a second poll, is charged unless on
 * a coupon, and leaves the room. Each booth and the bath are handed back through
 * AddFurnitureRoomInt as soon as they are no longer needed. A guest who refuses releases both and
 * roams, and every path ends with a "Decide" message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AI_Spa : MonoBehaviour
{

    private AIController ai;
    private Navigate nav;
    /// <summary>
    /// Neither currentInteractable nor currentBooth is read or written in this class; VisitSpa
    /// keeps its own locals.
    /// </summary>
    private RoomInt currentInteractable;
    private RoomInt currentBooth;

    /// <summary>
    /// rootBody and spaBody are toggled as a pair, with a frame between them, when the guest
    /// changes clothes in a booth.
    /// </summary>
    public GameObject rootBody;
    public GameObject spaBody;

    private void Awake()
    {
        ai = GetComponent<AIController>();
        nav = GetComponent<Navigate>();
    }

    public IEnumerator VisitSpa()
    {

        yield return null;

        // Picks the bath nearest this guest from hs_Bath; if none is free, the visit is skipped
        // and only Decide is sent.
        RoomInt bath = Global.deskDirector.FindNearestAvailableRoomInt(Global.deskDirector.hs_Bath, transform);

        if (bath != null)
        {
            bath.furniture.root.AddAI(ai);
            Global.aiQueue.HaveSpa(ai);
            ai.aState = "Moving to spa.";
            Room cRoom = bath.furniture.root;

            // The guest walks to the room's door exit point and waits there for a booth.
            yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint));

            // waitTime counts failed booth polls, not seconds, across both booth waits; each poll
            // adds 1 after a 2.5 s wait.
            float waitTime = 0;

            RoomInt booth = Global.deskDirector.FindAvailableRoomIntInRoom(cRoom, Global.deskDirector.hs_Booth);

            // A booth is searched only in the bath's own room; the loop has no limit and keeps
            // polling until one frees up.
            while (booth == null)
            {
                yield return new WaitForSeconds(2.5f);

                waitTime += 1;

                booth = Global.deskDirector.FindAvailableRoomIntInRoom(cRoom, Global.deskDirector.hs_Booth);
                yield return null;
            }

            yield return null;

            // The price is judged after a booth has been found, and a freeSpa coupon overrides a
            // refusal.
            bool stay = ai.EvaluatePrice(WaitLeaveController.WaitType.spa, Global.policy.spaFee);

            if (ai.cad.freeSpa) stay = true;

            if (stay)
            {
                ai.aState = "Moving to spa booth to change.";

                yield return StartCoroutine(nav.MoveToFixedDestination(booth.entryPoint, true, false));

                ai.anim.SetTrigger("Door");
                // The door trigger gets 0.7 s, then the curtain opens, the guest steps in, and the
                // curtain closes behind them before the body swap.
                yield return new WaitForSeconds(0.7f);

                booth.PlaySound(0);
                yield return StartCoroutine(OpenCurtain(booth.obj));

                yield return StartCoroutine(nav.MoveToFixedDestination(booth.standPoint, true, false));

                booth.PlaySound(1);
                yield return StartCoroutine(CloseCurtain(booth.obj));

                // The normal body is hidden one frame before the spa body appears.
                rootBody.SetActive(false);
                yield return null;

                spaBody.SetActive(true);

                yield return new WaitForSeconds(1f);

                booth.PlaySound(2);

                ai.CheckShowCoupon(false);

                yield return new WaitForSeconds(2f);

                booth.PlaySound(0);
                yield return StartCoroutine(OpenCurtain(booth.obj));

                yield return StartCoroutine(nav.MoveToFixedDestination(booth.entryPoint, false, false));

                booth.PlaySound(1);
                yield return StartCoroutine(CloseCurtain(booth.obj));

                // The booth is returned as soon as the first change is done, so it can be used by
                // others during the bath.
                Global.deskDirector.AddFurnitureRoomInt(booth, false);
                booth = null;

                ai.aState = "Moving to spa bath.";

                yield return StartCoroutine(nav.MoveToFixedDestination(bath.entryPoint, true, false));

                // The guest enters and leaves the bath through MoveHeightAware rather than the
                // fixed-destination move.
                yield return StartCoroutine(nav.MoveHeightAware(bath.standPoint));

                ai.anim.SetBool("Bath", true);

                // The capsule collider is off for the whole bath and back on once the guest has
                // left it.
                GetComponent<CapsuleCollider>().enabled = false;

                // The walk speed is saved so the 0.3 speed used for wading can be undone after the
                // eight moves.
                float defSpeed = ai.nav.hsc.walkSpeed;
                ai.nav.SetUnitSpeed(0.3f);

                // Eight moves to points up to 1 unit off standPoint on x and z, each followed by a
                // 1 to 3 s pause.
                for (int i = 0; i < 8; i++)
                {
                    Vector3 rand = Vector3.zero;
                    rand.x = Random.Range(-1f, 1f);
                    rand.z = Random.Range(-1f, 1f);

                    Vector3 randPos = bath.standPoint.position + rand;

                    yield return StartCoroutine(nav.MoveSimple(randPos));

                    yield return new WaitForSeconds(Random.Range(1f, 3f));

                    yield return null;
                }

                // Happiness is applied here, before the second change, and always uses
                // spaHappiness even when the history shows the waited value.
                ai.AddHappiness(Global.levelHappiness.data.spaHappiness);

                ai.nav.SetUnitSpeed(defSpeed);

                ai.anim.SetBool("Bath", false);

                yield return StartCoroutine(nav.MoveHeightAware(bath.exitPoint, true));

                GetComponent<CapsuleCollider>().enabled = true;

                Global.deskDirector.AddFurnitureRoomInt(bath, false);
                bath = null;

                ai.aState = "Waiting for a booth.";

                // Same polling as before, but without the extra frame in each pass, and still
                // adding to waitTime.
                booth = Global.deskDirector.FindAvailableRoomIntInRoom(cRoom, Global.deskDirector.hs_Booth);

                while (booth == null)
                {
                    yield return new WaitForSeconds(2.5f);

                    waitTime += 1;

                    booth = Global.deskDirector.FindAvailableRoomIntInRoom(cRoom, Global.deskDirector.hs_Booth);
                }

                ai.aState = "Moving to booth to change back.";

                yield return StartCoroutine(nav.MoveToFixedDestination(booth.entryPoint, true, false));

                ai.anim.SetTrigger("Door");
                yield return new WaitForSeconds(0.7f);

                booth.PlaySound(0);
                yield return StartCoroutine(OpenCurtain(booth.obj));

                yield return StartCoroutine(nav.MoveToFixedDestination(booth.standPoint, true, false));
                yield return StartCoroutine(CloseCurtain(booth.obj));

                booth.PlaySound(1);

                spaBody.SetActive(false);
                yield return null;

                rootBody.SetActive(true);

                yield return new WaitForSeconds(1f);

                booth.PlaySound(2);

                yield return new WaitForSeconds(1f);

                booth.PlaySound(0);
                yield return StartCoroutine(OpenCurtain(booth.obj));

                yield return StartCoroutine(nav.MoveToFixedDestination(booth.entryPoint, false, false));

                booth.PlaySound(1);
                yield return StartCoroutine(CloseCurtain(booth.obj));

                Global.deskDirector.AddFurnitureRoomInt(booth, false);
                booth = null;

                History h = new History();
                // Fewer than two failed polls in total gives refNum 1 with the spaHappiness text;
                // two or more, for example one failed poll before each change, gives refNum 0 with
                // spaWaitedHappiness.
                if (waitTime < 2) { h.refNum = 1; h.info = new string[1]; h.info[0] = "+" + Global.levelHappiness.data.spaHappiness.ToString("F0"); }
                else if (waitTime >= 2) { h.refNum = 0; h.info = new string[1]; h.info[0] = "+" + Global.levelHappiness.data.spaWaitedHappiness.ToString("F0"); }
                h.type = History.Type.SpaResponse;
                ai.AddHistory(h);

                // A coupon guest pays nothing; otherwise the full fee goes to gold, the guest
                // total, and the monthly spa income.
                if (!ai.cad.freeSpa)
                {
                    Global.money.AddGold(Global.policy.spaFee, transform.position);
                    ai.totalGoldSpent += Global.policy.spaFee;
                    Global.policy.thisMonth.spa += Global.policy.spaFee;
                }

                // The coupon flag is passed by reference so DeleteCouponObj can change it
                // directly.
                ai.DeleteCouponObj(ref ai.cad.freeSpa);

                // The exit target and radius flag follow the global exit method; any other value
                // skips the walk before RemoveAI.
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
                // In this branch the guest is still at the door and has not used either item.
                ai.aState = "Spa is too expensive.";

                ai.AddTooExpensiveHistory("spa", Global.policy.spaFee);

                if (GetComponent<AI_guest>().CheckLastBubble()) Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Angry, 1f, 3f);

                //proceed to leave
                ai.wantsSpa = false;

                // Releases whatever is still held; each is nulled after being returned.
                if (booth != null)
                {
                    Global.deskDirector.AddFurnitureRoomInt(booth, false);
                }

                booth = null;

                if (bath != null)
                {
                    Global.deskDirector.AddFurnitureRoomInt(bath, false);
                }

                bath = null;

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

                // The guest does two free roams in a row before Decide, with no mess or pause
                // between them.
                yield return StartCoroutine(nav.FreeRoam(false, false));

                yield return StartCoroutine(nav.FreeRoam(false, false));


            }

            // Cleared for both outcomes once a bath was found.
            ai.wantsSpa = false;
        }

        //decide what to do after visit
        SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Shrinks x scale from 1 toward 0.2 at 2 units per second (about 0.4 s) and then snaps it to
    /// exactly 0.2, since the last frame may stop above it.
    /// </summary>
    public IEnumerator OpenCurtain(Transform _curtain)
    {
        for (float i = 1f; i > 0.2f; i -= Time.deltaTime * 2f)
        {
            _curtain.localScale = new Vector3(i, 1f, 1f);

            yield return null;
        }

        _curtain.localScale = new Vector3(0.2f, 1f, 1f);
    }

    /// <summary>
    /// The reverse of OpenCurtain: it grows x scale from 0.2 to 1 in about 0.4 s and snaps to 1 at
    /// the end.
    /// </summary>
    public IEnumerator CloseCurtain(Transform _curtain)
    {
        for (float i = 0.2f; i < 1f; i += Time.deltaTime * 2f)
        {
            _curtain.localScale = new Vector3(i, 1f, 1f);

            yield return null;
        }

        _curtain.localScale = new Vector3(1f, 1f, 1f);
    }
}
