/*
 * Runs an AI guest's overnight stay as two coroutines: one for a bed in a private guest room and
 * one for a bunk in a shared room. Each asks the global desk director for the nearest free bed,
 * registers the AI with that bed's room and the AI queue, then walks there. It plays timed sleep
 * animations, grants happiness, hands the bed back, walks out by the global path checker's exit
 * method, and charges a fee. The two coroutines share currentInteractable, and each sets it to
 * null after the AI leaves the room. Both finish by sending "Decide" to this GameObject, whether
 * or not a bed was found.
 */
using UnityEngine;
using System.Collections;

public class AI_GuestRoom : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake from this GameObject; both visit coroutines use these components without
    /// checking them for null.
    /// </summary>
    private AIController ai;
    private Navigate nav;
    private Room currentRoom;
    /// <summary>
    /// The bed being used by whichever visit coroutine is running; it is set when the search starts
    /// and reset to null after the exit walk.
    /// </summary>
    private RoomInt currentInteractable;

    void Awake()
    {
        ai = GetComponent<AIController>();
        nav = GetComponent<Navigate>();
    }

    /// <summary>
    /// Writes the pose straight onto the transform so the AI ends exactly on the sit point after
    /// the lerps.
    /// </summary>
    void SetTransform(Vector3 _pos, Quaternion _rot)
    {
        this.transform.position = _pos;
        this.transform.rotation = _rot;
    }

    public IEnumerator VisitGuestRoom()
    {
        // Searches only the gr_Bed list; a null result skips the whole stay and goes straight to
        // Decide.
        currentInteractable = Global.deskDirector.FindNearestAvailableRoomInt(Global.deskDirector.gr_Bed, transform);

        if(currentInteractable != null)
        {
            // Keeps the room in a local so the exit walk, RemoveAI and the fee can still use it
            // after currentInteractable is cleared.
            Room cRoom = currentInteractable.furniture.root;

            cRoom.AddAI(ai);
            Global.aiQueue.HaveGuestRoom(ai);
            ai.aState = "Moving to guest room";

            yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.entryPoint, true, false, true));

            ai.anim.SetTrigger("Yawn");
            yield return new WaitForSeconds(4f);
            GetComponent<AI_Sound>().PlayYawn();
            yield return new WaitForSeconds(5f);

            // nav.suc stays off while root motion moves the body, and is turned back on only one
            // frame after root motion is switched off.
            ai.nav.suc.enabled = false;
            ai.aState = "Sleeping";
            ai.anim.applyRootMotion = true;

            //////  Does a bit of a walk toward the bed first. 
            ai.anim.SetBool("Sleeping", true);
            yield return new WaitForSeconds(2.2f);
            yield return StartCoroutine(nav.LerpTo(currentInteractable.sitPoint.position, currentInteractable.sitPoint.rotation, 1f));

            ///// Moves into bed to avoid collision.
            yield return new WaitForEndOfFrame();
            // Runs after the end-of-frame wait, so this frame's lerp and animation have already
            // moved the body before the final pose is written.
            SetTransform(currentInteractable.sitPoint.position, currentInteractable.sitPoint.rotation);

            yield return new WaitForSeconds(2f);
            ai.ShowExpression(FXPivot.Particle.sleep);
            // WaitForSeconds counts scaled game time, so the 86-second sleep grows shorter or
            // longer with Time.timeScale.
            yield return new WaitForSeconds(86);

            // Happiness is granted only after the full sleep has run.
            ai.AddHappiness(Global.levelHappiness.data.guestRoomHappiness);
            ai.StopExpression(FXPivot.Particle.sleep);
            yield return new WaitForSeconds(2f);

            ai.anim.SetBool("Sleeping", false);
            ai.aState = "Done Sleeping";
            yield return new WaitForSeconds(4f);

            ai.enabled = true;
            ai.anim.applyRootMotion = false;
            yield return null;
            ai.nav.suc.enabled = true;

            ai.bookedRoom = false;

                ai.aState = "Leaving guest room.";
                // Returns the bed to the desk director and clears its posted reference before the
                // AI walks away.
                Global.deskDirector.AddFurnitureRoomInt(currentInteractable, false);
                currentInteractable.posted = null;

                // The exit target depends on the global path checker's setting; any value not
                // listed skips the walk, and the AI is removed from the room where it stands.
                switch (Global.pathChecker.rem)
                {
                    case PathChecker.RoomExitMethod.ExitPoint:
                        yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, false, true));
                        break;
                    case PathChecker.RoomExitMethod.ExitPointLargeRadius:
                        yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true, true));
                        break;
                    case PathChecker.RoomExitMethod.ExitExitPoint:
                        yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint, false, false, true));
                        break;
                }

                cRoom.RemoveAI(ai);

                currentInteractable = null;

            // Charged only after the AI has left. Example: roomSize 12 gives guestRoomFee + (12 -
            // 9) * 20 = guestRoomFee + 60; a size of 9 or less adds nothing.
            int totalGuestRoomFee = Global.policy.guestRoomFee;
            
            //Account for the unit being bigger than 9. If so, we how many levels it is greater than 9 and times it by the added cost.
            if(cRoom.roomSize > 9)
            {
                totalGuestRoomFee += (cRoom.roomSize - 9) * 20;
            }
            
            // The same total is added to gold, to this AI's spending and to the month's
            // accommodation figure.
            Global.money.AddGold(totalGuestRoomFee, transform.position);
            ai.totalGoldSpent += totalGuestRoomFee;
            Global.policy.thisMonth.accomodation += totalGuestRoomFee;

            yield return null;
        }

        // Reached both after a stay and when no bed was free.
        SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
    }

    public IEnumerator VisitSharedRoom()
    {
        // Waits one frame before searching for a bunk.
        yield return null;
        
        // Searches only the sg_BunkBed list; null skips the stay.
        currentInteractable = Global.deskDirector.FindNearestAvailableRoomInt(Global.deskDirector.sg_BunkBed, transform);

        if(currentInteractable != null)
        {
            Room cRoom = currentInteractable.furniture.root;

            cRoom.AddAI(ai);
            Global.aiQueue.HaveSharedRoom(ai);
            ai.aState = "Moving to shared guest room";

            // If several pieces of furniture carry the KeyHolder tag, the last one in
            // roomFurniture is used.
            KeyHolder keyHolder = null;
            foreach(Furniture f in cRoom.roomFurniture)
            {
                if(f.CompareTag("KeyHolder"))
                {
                    keyHolder = f.GetComponent<KeyHolder>();
                }
            }

            // The integer overload of Random.Range excludes its upper bound, so randPos is always
            // a valid index.
            int randPos = Random.Range(0, keyHolder.keyHolderStandPosition.Length);

            yield return StartCoroutine(nav.MoveToFixedDestination(keyHolder.keyHolderStandPosition[randPos], true, false, true));
            ai.anim.SetTrigger("Door");
            yield return new WaitForSeconds(1f);

            // A key is hung here on arrival and removed at checkout, after the sleep.
            keyHolder.AddKey();
            keyHolder.speaker.PlayOneShot(keyHolder.hangKeySound);
            yield return new WaitForSeconds(1f);

            
            yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.entryPoint, true, true, true));


            //############################### BEDTIME ###############################
            if (currentInteractable.gameObject.name == "bed_0")
            {
                ai.nav.suc.enabled = false;
                ai.aState = "Sleeping";
                ai.anim.applyRootMotion = true;

                //////  Does a bit of a walk toward the bed first. 
                ai.anim.SetBool("Sleeping", true);
                yield return new WaitForSeconds(2.2f);
                yield return StartCoroutine(nav.LerpTo(currentInteractable.sitPoint.position, currentInteractable.sitPoint.rotation, 1f));
                yield return StartCoroutine(nav.LerpTo(currentInteractable.sitPoint.position, currentInteractable.sitPoint.rotation, .3f));

                ///// Moves into bed to avoid collision.
                yield return new WaitForEndOfFrame();
                SetTransform(currentInteractable.sitPoint.position, currentInteractable.sitPoint.rotation);

                yield return new WaitForSeconds(2f);
            }

            if (currentInteractable.gameObject.name == "bed_1")
            {
                ai.nav.suc.enabled = false;
                ai.aState = "Sleeping";

                //////  Does a bit of a walk toward the bed first. 
                ai.anim.SetBool("Ladder", true);
                yield return StartCoroutine(nav.LerpTo(currentInteractable.standPoint.position, currentInteractable.standPoint.rotation, 1.3f));

                // Root motion starts only after the lerp to the ladder's stand point.
                ai.anim.applyRootMotion = true;
                ai.anim.SetBool("LadderToBed", true);
                yield return new WaitForSeconds(.4f);
                yield return StartCoroutine(nav.LerpTo(currentInteractable.obj.position, currentInteractable.obj.rotation, 0.8f));


                yield return new WaitForSeconds(1f);
                yield return StartCoroutine(nav.LerpTo(currentInteractable.sitPoint.position, currentInteractable.sitPoint.rotation, .7f));
                yield return StartCoroutine(nav.LerpTo(currentInteractable.sitPoint.position, currentInteractable.sitPoint.rotation, .3f));


                ///// Moves into bed to avoid collision.
                yield return new WaitForEndOfFrame();
                SetTransform(currentInteractable.sitPoint.position, currentInteractable.sitPoint.rotation);

                yield return new WaitForSeconds(2f);
            }

            ////########################## SLEEPING ON THE BED #############################
                ai.ShowExpression(FXPivot.Particle.sleep);
                yield return new WaitForSeconds(86);
                ai.StopExpression(FXPivot.Particle.sleep);
                yield return new WaitForSeconds(2f);


            //########################### WAKING UP ##############################
            if (currentInteractable.gameObject.name == "bed_0")
                {
                    ai.anim.SetBool("Sleeping", false);
                    ai.aState = "Done Sleeping";
                    yield return new WaitForSeconds(3f);

                    ai.nav.suc.enabled = true;
                    ai.anim.applyRootMotion = false;
                    yield return null;
                }

            if (currentInteractable.gameObject.name == "bed_1")
                {

                    ai.anim.SetBool("LadderToBed", false);
                    ai.aState = "Done Sleeping";
                    yield return new WaitForSeconds(1.3f);

                    // bed_1 goes back down through standPoint to entryPoint before the Ladder flag
                    // is cleared.
                    yield return StartCoroutine(nav.LerpTo(currentInteractable.standPoint.position, currentInteractable.standPoint.rotation, 0.8f)); 
                    yield return StartCoroutine(nav.LerpTo(currentInteractable.entryPoint.position, currentInteractable.entryPoint.rotation, 1.3f));

                    ai.anim.SetBool("Ladder", false);
                    yield return new WaitForSeconds(1f);

                    ai.enabled = true;
                    ai.nav.suc.enabled = true;
                    ai.anim.applyRootMotion = false;
                    yield return null;
                }


            // Happiness is granted after waking and before the checkout at the key holder.
            ai.AddHappiness(Global.levelHappiness.data.sharedGuestRoomHappiness);


            yield return new WaitForSeconds(1f);

            // A new stand position is picked, so checkout may use a different spot from check-in.
            randPos = Random.Range(0, keyHolder.keyHolderStandPosition.Length);

            yield return StartCoroutine(nav.MoveToFixedDestination(keyHolder.keyHolderStandPosition[randPos], true, false, true));
            ai.anim.SetTrigger("Door");
            yield return new WaitForSeconds(1f);

            // The shared room charges a flat sharedRoomFee, with no size surcharge as in the guest
            // room.
            Global.money.AddGold(Global.policy.sharedRoomFee, transform.position);
            ai.totalGoldSpent += Global.policy.sharedRoomFee;
            Global.policy.thisMonth.accomodation += Global.policy.sharedRoomFee;

            keyHolder.RemoveKey();
            keyHolder.speaker.PlayOneShot(keyHolder.pickupKeySound);
            yield return new WaitForSeconds(1f);

            // Clears the shared-room wish here, just as VisitGuestRoom clears bookedRoom.
            ai.wantsSharedRoom = false;
            ai.aState = "Leaving shared guest room.";
            // The bunk goes back to the desk director only after the key is collected.
            Global.deskDirector.AddFurnitureRoomInt(currentInteractable, false);
            currentInteractable.posted = null;

            switch (Global.pathChecker.rem)
            {
                case PathChecker.RoomExitMethod.ExitPoint:
                    yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, false, true));
                    break;
                case PathChecker.RoomExitMethod.ExitPointLargeRadius:
                    yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true, true));
                    break;
                case PathChecker.RoomExitMethod.ExitExitPoint:
                    yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint, false, false, true));
                    break;
            }

            // The AI is removed from the room only after the exit walk, so it counts as an
            // occupant until it reaches the door.
            cRoom.RemoveAI(ai);

            currentInteractable = null;

            yield return null;
        }
        
        // Reached whether a bunk was used or none was free.
        SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
    }
}
