/*
 * Moves one unit through an Apex steering unit and chooses where it goes: a nearby service point,
 * a free grid tile, a bench or the nearest exit gate. MoveToFixedDestination calls CalculateQueue
 * to build a list of steps (stand up, leave the current room by its door, enter the target room,
 * walk). It then runs each step through Move, which issues unit.MoveTo and polls
 * lastNavigationEvent every frame. The public callbacks StoppedNoRouteExists and
 * DestinationBlocked set flags that Move reads to teleport the unit or end the move early. The
 * shared arrived flag is reset at the start of each movement. Many routines end by sending a
 * "Decide" message so another component can pick the next activity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Apex;
using Apex.Messages;
using Apex.PathFinding;
using Apex.Services;
using Apex.Steering;
using Apex.Steering.Components;
using Apex.Units;
using UnityEngine;
using UnityEngine.AI;

public class Navigate : MonoBehaviour
{
    /// <summary>
    /// Movement interface resolved in Awake; Move and the arrival check read its
    /// lastNavigationEvent.
    /// </summary>
    [HideInInspector]
    public IMovable unit;
    [HideInInspector]
    public SteerableUnitComponent suc;
    [HideInInspector]
    public HumanoidSpeedComponent hsc;
    [HideInInspector]
    public UnitComponent unitComponent;
    [HideInInspector]
    public PathOptionsComponent poc;
    [HideInInspector]
    public SteerForPathComponent spc;
    private AIController ai;
    private AI_guest aig;
    private NavMeshPath path;
    private Animator anim;
    /// <summary>
    /// Steps for the current movement. CalculateQueue clears and rebuilds it on every pass of
    /// MoveToFixedDestination's outer loop.
    /// </summary>
    public List<NavQueue> queue = new List<NavQueue>();
    /// <summary>
    /// Reset to false when a movement starts. Set by DestinationReached, or when the last queue
    /// step ends with a DestinationReached navigation event. Steps check it after each Move to
    /// decide whether to continue.
    /// </summary>
    private bool arrived = false;
    [HideInInspector]
    public bool sampleError;
    /// <summary>
    /// True while the unit sits on currentBench. CalculateQueue then adds a get-up step first, and
    /// the wait routines skip searching for a new spot.
    /// </summary>
    [HideInInspector]
    public bool isSeated;
    [HideInInspector]
    public Item currentBench;
    /// <summary>
    /// Lets WaitFor and FreeRoam look for a bench before falling back to walking around.
    /// </summary>
    public bool canSitAtBench;
    [HideInInspector]
    public Transform vectorTarget;
    /// <summary>
    /// Checked each frame inside Move: after a 2 s wait the current Move ends and the flag is
    /// cleared.
    /// </summary>
    private bool forceRepath = false;
    /// <summary>
    /// Set by StoppedNoRouteExists; Move consumes it by running the paid teleport sequence.
    /// </summary>
    private bool forceTeleport = false;
    /// <summary>
    /// Set by DestinationBlocked; Move consumes it by snapping to the target or reporting arrival,
    /// depending on _mustArrive.
    /// </summary>
    private bool forceEndForDestinationBlocked = false;
    [HideInInspector]
    public bool drunkCo;
    /// <summary>
    /// Written asynchronously by the CheckPath callback, so it holds the status of the most recent
    /// finished request.
    /// </summary>
    public Apex.PathFinding.PathingStatus currentPathStatus;

    /// <summary>
    /// Kind of place a unit waits for. GetNearestTarget has branches only for Bar, Food, Guestroom,
    /// RestRoom, Gym, Study, Shop, GamblingDen, Spa and Range; None and StaffRoom always report no
    /// target.
    /// </summary>
    public enum WaitType
    {
        None,
        Guestroom,
        RestRoom,
        StaffRoom,
        Gym,
        Study,
        Shop,
        GamblingDen,
        Bar,
        Food,
        Spa,
        Range,
    }

    /// <summary>
    /// Caches sibling components once; the other methods assume these are present on the same
    /// GameObject.
    /// </summary>
    private void Awake()
    {
        aig = GetComponent<AI_guest>();
        unit = this.As<IMovable>(false, false);
        ai = GetComponent<AIController>();
        anim = GetComponent<Animator>();
        suc = GetComponent<SteerableUnitComponent>();
        hsc = GetComponent<HumanoidSpeedComponent>();
        unitComponent = GetComponent<UnitComponent>();
        spc = GetComponent<SteerForPathComponent>();
    }

    /// <summary>
    /// Speed changes go through the humanoid speed component's preferred speed rather than the
    /// steering component directly.
    /// </summary>
    public void SetUnitSpeed(float _speed)
    {
        hsc.SetPreferredSpeed(_speed);
    }

    /// <summary>
    /// Reports a position to gather near for the given wait type. Bar, Food and Guestroom use the
    /// position of the nearest matching item. The other types use the door position of the matching
    /// room type. Whether a target exists depends only on whether the matching deskDirector list is
    /// non-empty. When nothing matches, _target stays Vector3.zero and _targetExists stays false.
    /// </summary>
    void GetNearestTarget(WaitType _type, out Vector3 _target, out bool _targetExists)
    {
        _targetExists = false;
        _target = Vector3.zero;

        if (_type == WaitType.Bar)
        {
            if (Global.deskDirector.io_barObj.Count > 0)
            {
                _targetExists = true;
                GameObject nearestItem = Global.deskDirector.JustFindNearestItem(Global.deskDirector.io_barObj, transform.position).gameObject;
                _target = nearestItem.transform.position;          
            }
        }

        if (_type == WaitType.Food)
        {
            if (Global.deskDirector.io_tableObj.Count > 0)
            {
                _targetExists = true;
                GameObject nearestItem = Global.deskDirector.JustFindNearestItem(Global.deskDirector.io_tableObj, transform.position).gameObject;
                _target = nearestItem.transform.position;          
            }
        }

        if (_type == WaitType.Guestroom)
        {
            if (Global.deskDirector.io_receptionDeskObj.Count > 0)
            {
                _targetExists = true;
                GameObject nearestItem = Global.deskDirector.JustFindNearestItem(Global.deskDirector.io_receptionDeskObj, transform.position).gameObject;
                _target = nearestItem.transform.position;          
            }
        }

        if (_type == WaitType.RestRoom)
        {
            if (Global.deskDirector.rr_ToiletObj.Count > 0)
            {
                _targetExists = true;
                _target = Global.zone.FindRoomDoorVector(Room.RoomType.RestRoom);
            }
        }

        if (_type == WaitType.Gym)
        {
            if (Global.deskDirector.wg_GearObj.Count > 0)
            {
                _targetExists = true;
                _target = Global.zone.FindRoomDoorVector(Room.RoomType.Gymnasium);
            }
        }

        if (_type == WaitType.Study)
        {
            if (Global.deskDirector.as_DeskObj.Count > 0)
            {
                _targetExists = true;
                _target = Global.zone.FindRoomDoorVector(Room.RoomType.Study);
            }
        }

        if (_type == WaitType.Shop)
        {
            if (Global.deskDirector.is_ShopCounterObj.Count > 0)
            {
                _targetExists = true;
                _target = Global.zone.FindRoomDoorVector(Room.RoomType.ItemShop);
            }
        }

        if (_type == WaitType.GamblingDen)
        {
            if (Global.deskDirector.gd_GamblingBoxObj.Count > 0)
            {
                _targetExists = true;
                _target = Global.zone.FindRoomDoorVector(Room.RoomType.GamblingDen);
            }
        }

        if (_type == WaitType.Spa)
        {
            if (Global.deskDirector.hs_BathObj.Count > 0)
            {
                _targetExists = true;
                _target = Global.zone.FindRoomDoorVector(Room.RoomType.Spa);
            }
        }

        if (_type == WaitType.Range)
        {
            if (Global.deskDirector.ar_PadObj.Count > 0)
            {
                _targetExists = true;
                _target = Global.zone.FindRoomDoorVector(Room.RoomType.ArcheryRange);
            }
        }
    }

    /// <summary>
    /// Keeps a unit busy near the service it wants. If the unit is already seated, it waits 2 s.
    /// Otherwise it tries a free bench within 20 units of the target, then a random free tile
    /// within 10 units of the target, then falls back to FreeRoam. "Decide" is sent only when
    /// _returnToThread is false, so callers that yield on this coroutine can carry on themselves.
    /// </summary>
    public IEnumerator WaitFor(WaitType _type, bool _updateThought, bool _staffRoam, bool _returnToThread)
    {
        bool waitTargetExists = false;
        Vector3 nearestTarget = Vector3.zero;
        GetNearestTarget(_type, out nearestTarget, out waitTargetExists);      
        bool ended = false;
        if (waitTargetExists)
        {
            // A seated unit stays put. With _returnToThread true, ended stays false, but the
            // !isSeated checks below then skip the remaining work.
            if (isSeated)
            {
                yield return new WaitForSeconds(2.0f);
                if (!_returnToThread)
                {
                    SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
                    ended = true;
                }
            }

            if (!ended)
            {
                if (!isSeated)
                {
                    Item benchItem = null;
                    if (canSitAtBench)
                    {
                        if (!ai.isDrunk)
                        {
                            // Drunk units never take a bench; benchItem stays null and they walk
                            // instead.
                            benchItem = Global.deskDirector.FindNearestAvailBench(nearestTarget, 20f);
                        }
                    }

                    if (benchItem != null)
                    {
                        currentBench = benchItem;
                        // The AI is added to the bench before walking to it, and Use() is called
                        // only after the sit animation has had a second to play.
                        currentBench.Add(ai);
                        if (_updateThought)
                        {
                            ai.aState = "Moving to a bench";
                        }

                        yield return StartCoroutine(MoveToFixedDestination(benchItem.GetComponent<Bench>().sittingPoint, true, false, true));
                        ai.anim.SetBool("Sit", true);
                        yield return new WaitForSeconds(1.0f);
                        currentBench.Use();
                        // The int overload of Random.Range excludes the upper bound, so the sit
                        // pose is one of 0 to 5.
                        int rand = UnityEngine.Random.Range(0, 6);
                        // The animator is only touched while the object is active, because the
                        // unit may have been disabled during the waits above.
                        if (gameObject.activeSelf)
                        {
                            ai.anim.SetInteger("SitPose", rand);
                        }

                        isSeated = true;
                        if (_updateThought)
                        {
                            ai.aState = "Seated at a bench";
                        }

                        yield return new WaitForSeconds(1.0f);
                        if (!_returnToThread)
                        {
                            ended = true;
                            SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }

                if (!ended)
                {
                    if (!isSeated)
                    {
                        bool found;
                        // Searches around the service target, not around the unit, so the unit
                        // loiters close to where it will be served.
                        Vector3 randomDestination = FindRandomDestinationRadius(out found, nearestTarget);
                        if (found)
                        {
                            TransposeVector(randomDestination);
                            yield return StartCoroutine(MoveToFixedDestination(vectorTarget, false, false, false));
                            if (!_returnToThread)
                            {
                                SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
                            }
                        }
                        else if (!found)
                        {
                            yield return StartCoroutine(FreeRoam(_updateThought, _staffRoam, _returnToThread));
                        }

                        // Tiredness loss starts after the unit has finished walking near the
                        // target or roaming.
                        aig.tirednessController.StartTirednessLoss(Global.levelHappiness.data.movementPatienceLoss);
                    }
                }
            }
        }
        else if (!waitTargetExists)
        {
            aig.tirednessController.StartTirednessLoss(Global.levelHappiness.data.movementPatienceLoss);
            // Started without yield, so WaitFor returns at once while FreeRoam runs on its own and
            // sends "Decide" itself when it finishes.
            StartCoroutine(FreeRoam(_updateThought, _staffRoam, _returnToThread));
        }
    }

    /// <summary>
    /// Wanders when nothing specific is wanted. It tries a bench anywhere (unless _bypassChecks or
    /// drunk), then a staff cover area, then a free tile within 10 units, then random grid tiles
    /// with a widening distance limit. It finally walks to the chosen point. A seated unit just
    /// waits 2 s. "Decide" is sent when _returnToThread is false or when either
    /// after-work/after-train flag is set.
    /// </summary>
    public IEnumerator FreeRoam(bool _updateThought = false, bool _staffRoam = false, bool _returnToThread = true, bool _goAfterWork = false, bool _goAfterTrain = false, bool _bypassChecks = false)
    {
        if (!isSeated)
        {
            Item benchItem = null;
            if (canSitAtBench && !_bypassChecks)
            {
                if (!ai.isDrunk)
                {
                    // Unlike WaitFor, this bench search takes the nearest available bench from the
                    // whole list, with no distance limit.
                    benchItem = Global.deskDirector.FindNearestAvailableItem(Global.deskDirector.io_bench);
                }
            }

            if (benchItem != null)
            {
                currentBench = benchItem;
                currentBench.Add(ai);
                if (_updateThought)
                {
                    ai.aState = "Moving to a bench";
                }

                yield return StartCoroutine(MoveToFixedDestination(benchItem.GetComponent<Bench>().sittingPoint, true, false, true));
                ai.anim.SetBool("Sit", true);
                yield return new WaitForSeconds(1.0f);
                currentBench.Use();
                int rand = UnityEngine.Random.Range(0, 6);
                if (gameObject.activeSelf)
                {
                    ai.anim.SetInteger("SitPose", rand);
                }

                isSeated = true;
                if (_updateThought)
                {
                    ai.aState = "Seated at a bench";
                }

                yield return new WaitForSeconds(1.0f);
            }

            if (!isSeated)
            {
                if (_updateThought)
                {
                    ai.aState = "Just walking around";
                }

                // get random destination on the map
                bool found = false;
                Vector3 randomDestination = new Vector3();
                float dist = 5.0f;

                if (_staffRoam)
                {
                    // Staff with an assigned area pick one random cover-area object and walk to it
                    // before any random tile is tried.
                    AI_staff aiS = GetComponent<AI_staff>();
                    if (aiS.haveAreaToCover)
                    {
                        if (aiS.coverArea.Count > 0)
                        {
                            int rand = UnityEngine.Random.Range(0, aiS.coverArea.Count);
                            if (HavePath(aiS.coverArea[rand].transform.position))
                            {
                                found = true;
                                randomDestination = aiS.coverArea[rand].transform.position;
                            }
                        }
                    }
                }

                if (!found)
                {
                    randomDestination = FindRandomDestinationRadius(out found, transform.position);
                }

                int count = 0;
                // Picks random grid tiles until one is active, not inside a room, free of items
                // and within dist. Each valid tile that is too far raises the limit by 3. Example:
                // the nearest free tile is 9.5 away; one far pick raises dist from 5 to 8, a
                // second raises it to 11, and the next 9.5 pick is accepted.
                while (!found)
                {
                    int rand = UnityEngine.Random.Range(0, Global.currentLevel.gridCount);
                    if (Global.grid.gridRoot.GetChild(rand).gameObject.activeSelf)
                    {
                        if (!Global.grid.gridRoot.GetChild(rand).GetComponent<GridPanel>().roomed && !Global.grid.gridRoot.GetChild(rand).GetComponent<GridPanel>().itemed && HavePath(Global.grid.gridRoot.GetChild(rand).position))
                        {
                            float dist2 = Vector3.Distance(Global.grid.gridRoot.GetChild(rand).position, transform.position);
                            if (dist2 <= dist)
                            {
                                found = true;
                                randomDestination = Global.grid.gridRoot.GetChild(rand).position;
                            }
                            else if (dist2 > dist)
                            {
                                dist += 3.0f;
                            }
                        }

                        count++;
                        // Yields a frame only after an active tile was tested, so at most one such
                        // tile is examined per frame.
                        yield return null;
                    }
                }

                // The chosen point is copied into vectorTarget because MoveToFixedDestination
                // needs a Transform.
                TransposeVector(randomDestination);
                yield return StartCoroutine(MoveToFixedDestination(vectorTarget, false, false, false));
            }
        }
        else if (isSeated)
        {
            yield return new WaitForSeconds(2.0f);
        }

        if (!_returnToThread || _goAfterWork || _goAfterTrain)
        {
            SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Gathers grid panels within 10 units of _pos and keeps those that are active and neither
    /// roomed, itemed nor doored. It then tests them in order from a random start index, wrapping
    /// around. Example: 5 valid panels and rand = 3 give the order 3, 4, 0, 1, 2. With no valid
    /// panels, Random.Range(0, 0) returns 0, the loop never runs and the result is Vector3.zero
    /// with found false.
    /// </summary>
    Vector3 FindRandomDestinationRadius(out bool found, Vector3 _pos)
    {
        float radius = 10f;
        found = false;
        var surroundingColliders = FindGridsInRadius(radius, _pos);
        List<GridPanel> valid = new List<GridPanel>();
        foreach (var item in surroundingColliders)
        {
            GridPanel gp = item.GetComponent<GridPanel>();
            bool canAdd = true;
            if (gp.roomed)
            {
                canAdd = false;
            }

            if (gp.itemed)
            {
                canAdd = false;
            }

            if (gp.doored)
            {
                canAdd = false;
            }

            if (!gp.gameObject.activeSelf)
            {
                canAdd = false;
            }

            if (canAdd)
            {
                valid.Add(gp);
            }
        }

        int rand = UnityEngine.Random.Range(0, valid.Count);
        for (int i = 0; i < valid.Count; i++)
        {
            int limit = i + rand;
            if (limit >= valid.Count)
            {
                limit -= valid.Count;
            }

            if (HavePath(valid[limit].transform.position))
            {
                found = true;
                return valid[limit].transform.position;
            }
       }

        return Vector3.zero;
    }    

    /// <summary>
    /// Walks the unit out of the room it is standing in. The downward ray starts 1 unit above the
    /// unit and is 2 long, so the unit's own tile is found. Through a door, the unit walks to the
    /// exit point, faces the door and opens it if closed. It then walks to the outer point, closes
    /// the door and leaves the room's AI list. A unit not in a room only waits a frame before the
    /// optional "Decide".
    /// </summary>
    public IEnumerator ExitRoom(bool _returnToThread = false)
    {
        bool openedHimSelf = false;
        RaycastHit targetHit;
        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out targetHit, 2.0f, Global.deskDirector.gridMask))
        {
            GridPanel gpNow = targetHit.transform.GetComponent<GridPanel>();
            if (gpNow.roomed)
            {
                gpNow.room.AddAI(ai);
                if (gpNow.room.door.hasDoor)
                {
                    yield return StartCoroutine(Move(gpNow.room.door.exitPoint.position, true));
                    yield return new WaitForEndOfFrame();
                    if (!gpNow.room.door.isOpen)
                    {
                        yield return StartCoroutine("Turn", gpNow.room.door.exitPoint.rotation);
                        // Checked again after turning, because the door may have been opened by
                        // someone else meanwhile; only a unit that opens the door itself plays the
                        // animation and waits the extra second.
                        if (!gpNow.room.door.isOpen)
                        {
                            anim.SetTrigger("Door");
                            openedHimSelf = true;
                            yield return new WaitForSeconds(0.3f);
                        }
                    }

                    gpNow.room.door.OpenDoor(ai);
                    if (openedHimSelf)
                    {
                        yield return new WaitForSeconds(1.0f);
                    }
                }

                yield return StartCoroutine(Move(gpNow.room.door.exitExitPoint.position, true));
                gpNow.room.door.CloseDoor(ai);
                gpNow.room.RemoveAI(ai);
            }
        }

        yield return new WaitForEndOfFrame();

        yield return null;
        if (!_returnToThread)
        {
            SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Walks to _target, going through room doors as needed. Each outer pass rebuilds the queue
    /// from the unit's current tile and runs its steps in order. A step whose Move ends without
    /// arrived set breaks out of the step list. The next pass then replans from wherever the unit
    /// stopped, so steps already completed, such as leaving a room, are not repeated.
    /// </summary>
    public IEnumerator MoveToFixedDestination(Transform _target, bool _turn = false, bool _highRadius = false, bool _mustArrive = true, bool _findAdjustedPoint = false, bool _waitCompletion = false, bool _faceInteract = false)
    {
        arrived = false;
        Vector3 targetPos = _target.position;
        if (_findAdjustedPoint)
        {
            // With _findAdjustedPoint the unit walks to the nearest walkable point instead, but
            // turning still uses _target's rotation.
            targetPos = Global.pathChecker.FindNearestWalkable(_target.position);
        }

        if (_waitCompletion)
        {
            _mustArrive = true;
        }

        while (!arrived)
        {
            CalculateQueue(_target);
            for (int i = 0; i < queue.Count; i++)
            {
                // Standing up frees the bench. After a 1 s delay for the stand animation, the
                // bench is handed back to deskDirector as available.
                if (queue[i].type == NavQueue.Type.Seated)
                {
                    currentBench.Remove(ai);
                    isSeated = false;
                    ai.anim.SetBool("Sit", false);
                    yield return new WaitForSeconds(1.0f);
                    Global.deskDirector.AddItem(currentBench);
                }

                if (queue[i].type == NavQueue.Type.EnterRoom)
                {
                    bool openedHimSelf = false;
                    queue[i].room.AddAI(ai);
                    if (queue[i].room.door.hasDoor)
                    {
                        yield return StartCoroutine(Move(queue[i].room.door.entryPoint.position, _mustArrive));
                        // arrived is true here only if DestinationReached was called during this
                        // Move. Otherwise the step list is abandoned and the route is replanned.
                        if (!arrived)
                        {
                            break;
                        }

                        yield return new WaitForEndOfFrame();
                        if (!queue[i].room.door.isOpen)
                        { 
                            yield return StartCoroutine("Turn", queue[i].room.door.entryPoint.rotation);
                            if (!queue[i].room.door.isOpen)
                            {
                                anim.SetTrigger("Door");
                                openedHimSelf = true;
                                yield return new WaitForSeconds(0.3f);
                            }
                        }

                        queue[i].room.door.OpenDoor(ai);
                        if (openedHimSelf)
                        {
                            yield return new WaitForSeconds(1.0f);
                        }
                    }

                    yield return StartCoroutine(Move(queue[i].room.door.entryExitPoint.position, _mustArrive));
                    if (!arrived)
                    {
                        break;
                    }

                    // An entered room's door is closed behind the unit. The AI stays in the room's
                    // list, which ExitRoom or a later exit step removes it from.
                    queue[i].room.door.CloseDoor(ai);
                }

                if (queue[i].type == NavQueue.Type.ExitRoom)
                {
                    bool openedHimSelf = false;
                    queue[i].room.AddAI(ai);
                    if (queue[i].room.door.hasDoor)
                    {
                        yield return StartCoroutine(Move(queue[i].room.door.exitPoint.position, _mustArrive));
                        yield return new WaitForEndOfFrame();
                        if (!arrived)
                        {
                            break;
                        }

                        if (!queue[i].room.door.isOpen)
                        {
                            yield return StartCoroutine("Turn", queue[i].room.door.exitPoint.rotation);
                            if (!queue[i].room.door.isOpen)
                            {
                                anim.SetTrigger("Door");
                                openedHimSelf = true;
                                yield return new WaitForSeconds(0.3f);
                            }
                        }

                        queue[i].room.door.OpenDoor(ai);
                        if (openedHimSelf)
                        {
                            yield return new WaitForSeconds(1.0f);
                        }
                    }

                    yield return StartCoroutine(Move(queue[i].room.door.exitExitPoint.position, _mustArrive));
                    if (!arrived)
                    {
                        break;
                    }

                    queue[i].room.door.CloseDoor(ai);
                    queue[i].room.RemoveAI(ai);
                }

                if (queue[i].type == NavQueue.Type.SameRoom)
                {
                    queue[i].room.AddAI(ai);
                    yield return StartCoroutine(Move(targetPos, _mustArrive));
                    if (!arrived)
                    {
                        break;
                    }

                    if (_turn || _faceInteract)
                    {
                        yield return StartCoroutine("Turn", _target.rotation);
                    }
                }

                if (queue[i].type == NavQueue.Type.Simple)
                {
                    yield return StartCoroutine(Move(targetPos, _mustArrive));
                    if (!arrived)
                    {
                        break;
                    }

                    if (_turn || _faceInteract)
                    {
                        yield return StartCoroutine("Turn", _target.rotation);
                    }
                }

                yield return null;
                // Arrival is confirmed only after the final step, and only if the steering unit's
                // last event was DestinationReached. Otherwise the outer loop plans and walks
                // again.
                if (i == queue.Count - 1)
                {
                    if (unit.lastNavigationEvent == UnitNavigationEventMessage.Event.DestinationReached)
                    {
                        arrived = true;
                    }
                }
            }
        } 
    }

    /// <summary>
    /// Builds the step list from where the unit stands and where the target is. Example: a seated
    /// unit in room A walking to room B gets Seated, ExitRoom(A), EnterRoom(B), Simple. A unit
    /// already in the target's room gets only SameRoom, after any Seated step. From outside to
    /// outside, only Simple is added. If the ray under the target hits no grid, no room steps are
    /// added.
    /// </summary>
    private void CalculateQueue(Transform _target)
    {
        queue.Clear();
        bool complete = false;
        if (isSeated)
        {
            AddGetUpQueue();
        }

        RaycastHit targetHit;
        GridPanel gpTarget = null;
        if (Physics.Raycast(_target.position + Vector3.up, Vector3.down, out targetHit, 2.0f, Global.deskDirector.gridMask))
        {
            gpTarget = targetHit.transform.GetComponent<GridPanel>();
        }

        RaycastHit hit;
        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 2.0f, Global.deskDirector.gridMask))
        {
            GridPanel gp = hit.transform.GetComponent<GridPanel>();
            if (gp != null)
            {
                if (gp.roomed)
                {
                    if (gpTarget != null)
                    {
                        if (gpTarget.roomed)
                        {
                            if (gpTarget.room == gp.room)
                            {
                                AddSameRoomQueue(gp);
                                complete = true;
                            }
                            else if (gpTarget.room != gp.room)
                            {
                                AddExitRoomQueue(gp);
                            }
                        }
                        else if (!gpTarget.roomed)
                        {
                            AddExitRoomQueue(gp);
                        }
                    }
                }
            }
        }

        if (!complete)
        {
            if (gpTarget != null)
            {
                if (gpTarget.roomed)
                {
                    AddEnterRoomQueue(gpTarget);
                }
            }

            AddSimpleQueue(gpTarget);
        }
    }

    /// <summary>
    /// Rotates toward _rot, with the lerp parameter growing by 1.5 per second, so a turn takes
    /// about two thirds of a second.
    /// </summary>
    private IEnumerator Turn(Quaternion _rot)
    {
        Quaternion startingRot = transform.rotation;
        for (float i = 0; i < 1.0f; i += Time.deltaTime * 1.5f)
        {
            transform.rotation = Quaternion.Lerp(startingRot, _rot, i);
            yield return null;
        }
    }

    private void SetDestination(Vector3 _pos)
    {
        unit.MoveTo(_pos, false);
    }

    /// <summary>
    /// Issues one MoveTo after a one-frame wait, then polls each frame until the steering unit
    /// reports DestinationReached or a force flag ends the wait. Move never sets arrived itself
    /// except through DestinationReached in the blocked case. Callers therefore treat a teleport or
    /// repath break as not arrived and replan.
    /// </summary>
    private IEnumerator Move(Vector3 _pos, bool _mustArrive)
    {
        yield return null;
        unit.MoveTo(_pos, false);
        while (unit.lastNavigationEvent != UnitNavigationEventMessage.Event.DestinationReached)
        {
            yield return null;
            if (forceRepath)
            {
                yield return new WaitForSeconds(2.0f);
                forceRepath = false;
                break;
            }

            if (forceTeleport)
            {
                Debug.Log("Unit teleporting to destination as there is no route available", gameObject);
                anim.SetBool("Teleport", true);
                yield return new WaitForSeconds(1.0f);
                UnitTeleportFX fx = null;

                // A teleport costs 180 gold and the same amount is booked under this month's misc
                // spending.
                Global.money.AddGold(-180, transform.position);
                Global.policy.thisMonth.misc += 180f;
                Global.fxPivotController.RequestTeleportFX(transform.position, out fx);
                yield return new WaitForSeconds(8.0f);
                // fx is only assigned by RequestTeleportFX through its out parameter; the
                // departure effect is started at the destination after the 8 s wind-up.
                fx.AIDepartured(_pos);
                if (ai.type == AIController.Type.Staff)
                {
                    ai.AddTiredness(30f);
                }

                if (ai.type == AIController.Type.Guest)
                {
                    ai.LoseGuestPatience(30f);
                }

                // The mesh is hidden, the unit is moved, and it reappears only once the effect
                // reports arrival, so the jump is not visible.
                ai.ToggleVisibleMesh(false);
                transform.position = _pos;
                while (!fx.arrived)
                {
                    yield return null;
                }

                ai.ToggleVisibleMesh(true);

                yield return new WaitForSeconds(0.3f);
                anim.SetBool("Teleport", false);

                yield return new WaitForSeconds(2.0f);
                forceTeleport = false;
                break;
            }

            if (forceEndForDestinationBlocked)
            {
                yield return new WaitForSeconds(1.0f);
                forceEndForDestinationBlocked = false;

                // A move that must arrive is completed by snapping the unit onto the target.
                // Otherwise the move is reported as reached, so the caller continues to the next
                // step.
                if (_mustArrive)
                {
                    transform.position = _pos;
                }
                else if (!_mustArrive)
                {
                    DestinationReached();
                }

                break;
            }
        }
    }

    /// <summary>
    /// Walks to the first transform in the property's Move array; a property with an empty array
    /// produces no movement.
    /// </summary>
    public IEnumerator MoveToProperty(Property _p)
    {
        if (_p.Move.Length > 0)
        {
            Transform target = _p.Move[0].transform;
            yield return StartCoroutine(MoveToFixedDestination(target, false, true, true));
        }
    }

    public IEnumerator MoveToNearestGate(Transform _target)
    {
        yield return null;
        // A random 0.4 to 1.5 s delay staggers departures before walking to the given gate.
        float rand = UnityEngine.Random.Range(0.4f, 1.5f);
        yield return new WaitForSeconds(rand);
        ai.aState = "Going to the tavern";
        yield return StartCoroutine(MoveToFixedDestination(_target, false, true, true));
        SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Sends the unit out of the level. A guest first has its reputation settled and history
    /// entries recorded. The unit then walks to the nearest gate point and on to the exit point
    /// with the same index, so gatePoints and exitPoints are paired by index. Finally vectorTarget
    /// and the unit itself are destroyed.
    /// </summary>
    public IEnumerator LeaveTavern(bool _run = false)
    {
        yield return null;

        int length = Global.currentLevel.gatePoints.Count;
        int resultant = 0;
        float shortestDist = 10000.0f;
        float negAmount = 0f;
        // negAmount sums the level penalty for each want that is still set when the guest leaves.
        if (ai.type == AIController.Type.Guest)
        {
            if (ai.wantsRoom)
            {
                negAmount += Global.currentLevel.roomPenalty;
            }

            if (ai.wantsDrink)
            {
                negAmount += Global.currentLevel.drinkPenalty;
            }

            if (ai.wantsFood)
            {
                negAmount += Global.currentLevel.foodPenalty;
            }

            if (ai.wantsStudy)
            {
                negAmount += Global.currentLevel.studyPenalty;
            }

            if (ai.wantsSpa)
            {
                negAmount += Global.currentLevel.spaPenalty;
            }

            if (ai.wantsWorkout)
            {
                negAmount += Global.currentLevel.workoutPenalty;
            }

            // The curve result is truncated to a whole number before being added to the tavern
            // reputation.
            float rep = (int)Global.levelHappiness.data.finalReputationCurve.Evaluate(ai.happiness);

            History h = new History();
            h.refNum = 1;
            h.type = History.Type.GeneralGuestResponse;
            h.info = new string[] { ai.happiness.ToString("F0") };
            ai.AddHistory(h);

            float newRep = Global.tavern.AddRepAndReturn(rep);
            if (!string.IsNullOrEmpty(Global.tavern.tavernName))
            {
                History h2 = new History();
                h2.refNum = 2;
                h2.type = History.Type.GeneralGuestResponse;
                string sign = string.Empty;
                // Only positive values get a "+"; negative values already carry "-" from ToString,
                // and zero gets no sign.
                if (newRep > 0f)
                {
                    sign = "+";
                }

                h2.info = new string[] { sign + newRep.ToString("F0") };
                ai.AddHistory(h2);
            }

            // Without a tavern name, a third entry is added whose refNum is 4 for a positive
            // reputation change and 3 otherwise.
            if (string.IsNullOrEmpty(Global.tavern.tavernName))
            {
                History h3 = new History();
                h3.refNum = 2;
                h3.type = History.Type.GeneralGuestResponse;
                string sign2 = string.Empty;
                if (newRep > 0f)
                {
                    sign2 = "+";
                }

                h3.info = new string[] { sign2 + newRep.ToString("F0") };
                ai.AddHistory(h3);
                History h4 = new History();
                h4.refNum = 3;
                if (newRep > 0f)
                {
                    h4.refNum = 4;
                }

                h4.info = new string[1];
                h4.type = History.Type.GeneralGuestResponse;
                h4.info = new string[] { string.Empty };
                ai.AddHistory(h4);
            }

            // Feedback score example: happiness 60, room and drink penalties 2 and 1.5, addRep 0
            // gives -3.5 + 2 + 3 + 0 = 1.5.
            Global.feedback.LeaveGuest(-negAmount + ai.happiness / 30f + 3f + ai.addRep);
            Global.bubble.AddQuitBox(transform, 30f, newRep);
        }
        else if (ai.type != AIController.Type.Guest)
        {
            ai.aState = "Leaving the tavern";
            Global.bubble.AddQuitBoxForNonGuest(transform, 30f);
        }

        // Linear scan for the nearest gate. Distances of 10000 or more never replace the default,
        // so index 0 is used if every gate is that far.
        for (int i = 0; i < length; i++)
        {
            float dist = Vector3.Distance(transform.position, Global.currentLevel.gatePoints[i].position);
            if (dist < shortestDist)
            {
                resultant = i;
                shortestDist = dist;
            }
        }

        ai.aState = "Leaving Tavern.";
        yield return StartCoroutine(MoveToFixedDestination(Global.currentLevel.gatePoints[resultant], false, true, true));
        if (ai.type == AIController.Type.Guest)
        {
            // Guests leave the guest list on reaching the gate, before walking the last stretch to
            // the exit point.
            Global.guest.guestList.Remove(ai);
        }

        yield return StartCoroutine(MoveToFixedDestination(Global.currentLevel.exitPoints[resultant], false, false, true));

        if (vectorTarget != null)
        {
            Destroy(vectorTarget.gameObject);
        }

        // Two frames pass before destruction, so coroutines started this frame can finish their
        // current step.
        yield return null;
        yield return null;

        Destroy(gameObject);
    }

    /// <summary>
    /// Same exit route as LeaveTavern with no reputation, feedback or history. The AI is removed
    /// from the guest list whatever its type.
    /// </summary>
    public IEnumerator FleeTavern()
    {
        yield return null;
 

        int length = Global.currentLevel.gatePoints.Count;
        int resultant = 0;
        float shortestDist = 10000.0f;
    
        for (int i = 0; i < length; i++)
        {
            float dist = Vector3.Distance(transform.position, Global.currentLevel.gatePoints[i].position);
            if (dist < shortestDist)
            {
                resultant = i;
                shortestDist = dist;
            }
        }

        yield return StartCoroutine(MoveToFixedDestination(Global.currentLevel.gatePoints[resultant], false, true, true));
        Global.guest.guestList.Remove(ai);

        yield return StartCoroutine(MoveToFixedDestination(Global.currentLevel.exitPoints[resultant], false, false, true));

        if (vectorTarget != null)
        {
            Destroy(vectorTarget.gameObject);
        }

        yield return null;
        yield return null;

        Destroy(gameObject);
    }

    /// <summary>
    /// Marks the current movement finished; the step checks in MoveToFixedDestination and the loop
    /// in MoveHeightAware read this flag.
    /// </summary>
    public void DestinationReached()
    {
        arrived = true;
    }

    /// <summary>
    /// Only raises the flag; the teleport itself happens on the next frame of a running Move.
    /// </summary>
    public void StoppedNoRouteExists()
    {
        Debug.Log(gameObject.name + " No Route Exists, teleporting", gameObject);
        forceTeleport = true;
    }

    /// <summary>
    /// The ray starts 3 units above _pos and runs 4 units down, so any dynamic obstacle from 3
    /// above to 1 below blocks it. A position outside every Apex grid is also unavailable.
    /// </summary>
    public bool CheckGridAvail(Vector3 _pos)
    {
        RaycastHit gridHit;
        if (Physics.Raycast(_pos + (Vector3.up * 3f), Vector3.down, out gridHit, 4f, Global.deskDirector.dynamicObstacleMask))
        {
            return false;
        }

        if (Apex.WorldGeometry.GridManager.instance.GetGrid(_pos) == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only raises the flag; a running Move reacts on its next frame after a 1 s wait.
    /// </summary>
    public void DestinationBlocked()
    {
        Debug.Log(gameObject.name + " Destination Blocked: forcing end", gameObject);
        forceEndForDestinationBlocked = true;
    }

    /// <summary>
    /// The Add*Queue helpers each append one step. Room steps carry the room of the grid panel
    /// passed in, while the simple step ignores its panel.
    /// </summary>
    void AddGetUpQueue()
    {
        NavQueue newQueue = new NavQueue();
        newQueue.type = NavQueue.Type.Seated;
        queue.Add(newQueue);
    }

    void AddExitRoomQueue(GridPanel _incoming)
    {
        NavQueue newQueue = new NavQueue();
        newQueue.type = NavQueue.Type.ExitRoom;
        newQueue.room = _incoming.room;
        queue.Add(newQueue);
    }

    void AddEnterRoomQueue(GridPanel _incoming)
    {
        NavQueue newQueue = new NavQueue();
        newQueue.type = NavQueue.Type.EnterRoom;
        newQueue.room = _incoming.room;
        queue.Add(newQueue);
    }

    void AddSameRoomQueue(GridPanel _incoming)
    {
        NavQueue newQueue = new NavQueue();
        newQueue.type = NavQueue.Type.SameRoom;
        newQueue.room = _incoming.room;
        queue.Add(newQueue);
    }

    void AddSimpleQueue(GridPanel _incoming)
    {
        NavQueue newQueue = new NavQueue();
        newQueue.type = NavQueue.Type.Simple;
        queue.Add(newQueue);
    }

    Collider[] FindGridsInRadius(float _radius, Vector3 _position)
    {
        Collider[] hitColliders = Physics.OverlapSphere(_position, _radius, Global.grid.gridMask);
        return hitColliders;
    }

    public bool HavePath(Vector3 _pos)
    {
        bool ret = true;
        return ret;
    }

    /// <summary>
    /// Creates the helper GameObject the first time and reuses it, so repeated vector targets do
    /// not create new objects. It is hidden from the hierarchy.
    /// </summary>
    public void TransposeVector(Vector3 _pos)
    {
        if (vectorTarget == null)
        {
            GameObject vector = new GameObject();
            vectorTarget = vector.transform;
            vector.hideFlags = HideFlags.HideInHierarchy;
        }

        vectorTarget.position = _pos;
    }

    /// <summary>
    /// Slides the unit directly to a pose without pathfinding. The lerp step is _speed divided by
    /// the distance per second, giving roughly _speed units per second. Example: distance 2, speed
    /// 1 gives 0.5 per second, about 2 s. A zero distance becomes 0.001 to avoid dividing by zero.
    /// Over 4 units the slide is skipped with a log. In every case the final lines set the exact
    /// pose.
    /// </summary>
    public IEnumerator LerpTo(Vector3 _pos, Quaternion _rot, float _speed)
    {
        float dist = Vector3.Distance(transform.position, _pos);
        if (dist > 4.0f)
        {
            Debug.Log("AI is trying to lerp over a long distance, which should not be happening.", gameObject);
        }
        else if (dist <= 4.0f)
        {
            if (dist == 0)
            {
                dist = 0.001f;
            }

            float adj = _speed / dist;
            Vector3 startP = transform.position;
            Quaternion startR = transform.rotation;
            for (float i = 0f; i < 1f; i += Time.deltaTime * adj)
            {
                transform.position = Vector3.Lerp(startP, _pos, i);
                transform.rotation = Quaternion.Lerp(startR, _rot, i);
                yield return null;
            }
        }
        
        transform.position = _pos;
        transform.rotation = _rot;
    }

    /// <summary>
    /// Resets arrived and makes one must-arrive Move to a plain point, with no room or door
    /// handling.
    /// </summary>
    public IEnumerator MoveSimple(Vector3 _target)
    {
        arrived = false;
        yield return StartCoroutine(Move(_target, true));
        yield return null;
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Starts the move without waiting on it, then adjusts the unit's ground offset to the height
    /// found under it each frame until arrived is set. Setting _returnToDefaultHeightAtEnd restores
    /// an offset of 0.1 at the end.
    /// </summary>
    public IEnumerator MoveHeightAware(Transform _target, bool _returnToDefaultHeightAtEnd = false)
    {
        arrived = false;
        StartCoroutine(Move(_target.position, true));

        while (!arrived)
        {
            Vector3 origin = transform.position + Vector3.up;
            RaycastHit hit;
            if (Physics.Raycast(origin, Vector3.down, out hit, 2.0f, Global.ai.heightLayerMask))
            {
                yield return new WaitForEndOfFrame();
                unitComponent.groundOffset = hit.point.y;
            }

            yield return null;
        }

        if (_returnToDefaultHeightAtEnd)
        {
            unitComponent.groundOffset = 0.1f;
        }

        yield return null;
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Runs the drunk state. Over about 5 s (0.2 per second) the blend rises to 1 and speed falls
    /// from 1.8 to 0.7. After a 16 s hold, each cycle waits 12 s, stops steering, vomits for 3 s
    /// and lowers drunk by 12 + meadQuality / 5. Example: meadQuality 20 removes 16 per cycle, so
    /// drunk 50 takes four cycles (34, 18, 2, then clamped to 0). The ramp then reverses and the
    /// unit's normal speed is restored.
    /// </summary>
    public IEnumerator Drunk()
    {
        drunkCo = true;
        float aiSpeed = 1.8f;
        if (ai.type == AIController.Type.Guest)
        {
            // A guest carrying a bag gets a normal speed of 1.0 after sobering instead of 1.8.
            if (GetComponent<AI_guest>().bagObj != null)
            {
                aiSpeed = 1.0f;
            }
        }

        for (float i = 0; i < 1.0f; i += Time.deltaTime * 0.2f)
        {
            anim.SetFloat("Drunk", i);
            SetUnitSpeed(1.8f - (i * 1.1f));
            yield return null;
        }

        anim.SetFloat("Drunk", 1.0f);
        SetUnitSpeed(0.7f);

        yield return new WaitForSeconds(16.0f);

        while (ai.drunk > 0f)
        {
            yield return new WaitForSeconds(12.0f);
            suc.Wait();
            anim.SetTrigger("Vomit");
            yield return new WaitForSeconds(0.3f);
            ai.StartVomit();
            yield return new WaitForSeconds(3.0f);
            ai.EndVomit();
            ai.drunk -= (12f + (Global.research.meadQuality / 5f));
            ai.drunk = Mathf.Clamp(ai.drunk, 0f, 100f);
            yield return new WaitForSeconds(6.0f);
            suc.Resume();
        }

        ai.StopExpression(FXPivot.Particle.drunk);

        for (float i = 1f; i > 0f; i -= Time.deltaTime * 0.2f)
        {
            ai.anim.SetFloat("Drunk", i);
            SetUnitSpeed(1.8f - (i * 1.1f));
            yield return null;
        }

        ai.anim.SetFloat("Drunk", 0f);
        SetUnitSpeed(aiSpeed);
        drunkCo = false;
        ai.isDrunk = false;
        yield break;
    }

    /// <summary>
    /// Picks the grid whose bounds centre is closest to _position by squared distance; returns null
    /// when the grid manager holds no grids.
    /// </summary>
    public Apex.WorldGeometry.IGrid SampleNearestGrid(Vector3 _position)
    {
        IEnumerable<Apex.WorldGeometry.IGrid> grids = Apex.WorldGeometry.GridManager.instance.grids;
        Apex.WorldGeometry.IGrid targetGrid = null;
        float num = float.MaxValue;
        foreach (Apex.WorldGeometry.IGrid grid in grids)
        {
            float sqrMagnitude = (grid.bounds.center - _position).sqrMagnitude;
            if (sqrMagnitude < num)
            {
                num = sqrMagnitude;
                targetGrid = grid;
            }
        }

        return targetGrid;
    }

    /// <summary>
    /// Asks the path service asynchronously for a route from the unit to _pos. The call returns
    /// before any result exists; the callback later stores the status in currentPathStatus, so
    /// callers must read that field after the request completes.
    /// </summary>
    public void CheckPath(Vector3 _pos)
    {
        IUnitFacade unitFacade = this.GetUnitFacade(true);
        Action<PathResult> action = new Action<PathResult>(delegate (PathResult result)
        {
            currentPathStatus = result.status;
            return;
        });

        CallbackPathRequest pathRequest = new CallbackPathRequest(action)
        {
            from = unitFacade.position,
            to = _pos,
            requesterProperties = unitFacade,
            pathFinderOptions = unitFacade.pathFinderOptions
        };

        GameServices.pathService.QueueRequest(pathRequest);
    }
}
