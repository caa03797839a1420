/*
 * Runs one floating popup that appears over a clicked item, room or furniture piece and offers
 * actions on it. Show fades out whatever is still visible and picks the sub-panel by type index (0
 * item, 1 room, 2 furniture). It then starts Track to keep the popup on the object's screen
 * position, fills in its text, and waits for a right click or for closeRequestFromOther before
 * fading out. Action methods such as MoveItem, DemolishItem, DemolishRoom and RelocateRoom set
 * closeRequestFromOther to close the popup, then run their own coroutines against the shared
 * Global services for grid, money, policy and UI. Room fee boxes are filled from Global.policy by
 * UpdateRoomPanelToFitFee and written back by ClickBoxChanged, and both go by currentRoomType.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuickPanelController : MonoBehaviour
{
    /// <summary>
    /// Canvas group of the whole popup; its alpha also serves as the open flag read by
    /// SomeQuickPanelIsOn and RequestPanelCloseExternal.
    /// </summary>
    public CanvasGroup itemCG;
    /// <summary>
    /// Sub-panels indexed by the Show type (0 item, 1 room, 2 furniture) and switched by
    /// SelectPanel; UpdateRoomPanelToFitFee resizes panels[1].
    /// </summary>
    public GameObject[] panels;
    [Header(
        "ItemPanel =======================================================================")]
    public bool miditemMove;
    /// <summary>
    /// Item the item panel was last opened for; ItemMoveCo sets it to null once placement succeeds.
    /// </summary>
    public Item currentItem;
    public Text tName;
    public Text sellPrice;
    public Text useCount;
    public Text repairCount;
    public Text conditionText;
    public Image conditionFill;
    public GameObject replaceNewBtn;
    public GameObject repairBtn;
    /// <summary>
    /// Handle to the current snapping coroutine, so ItemMoveCo can stop the previous snap before
    /// starting a new one or before placing.
    /// </summary>
    IEnumerator MoveItemToGridCo;

    [Header(
        "RoomPanel =======================================================================")]
    public Roombox currentRoombox;
    public Text rName;
    public Text rSellPrice;
    /// <summary>
    /// Inner room views switched by ShowRoomIntPanel: UpdateInfo shows index 0, and WaitForVacancy
    /// shows index 1 with the spinning circleRotate.
    /// </summary>
    public GameObject[] roomPanels;
    public Transform circleRotate;

    public GameObject clickBoxRoot;
    /// <summary>
    /// Fee boxes filled in a fixed slot order for each room type; UpdateRoomPanelToFitFee shows
    /// slots 0 through typeIndex, and ClickBoxChanged reads the same slots back.
    /// </summary>
    public ClickBox[] clickBoxController;
    /// <summary>
    /// Room panel heights indexed by typeIndex, so the five-box room types need an entry at index
    /// 4.
    /// </summary>
    public float[] rtSize;

    public Room currentRelocatingRoom;
    /// <summary>
    /// Set while a room demolish or relocate waits for the room to empty; it blocks ShowRoomPanel
    /// and the right-click close in Show.
    /// </summary>
    public bool waitingForV;

    public AnimationCurve showCurve;
    public AnimationCurve killCurve;
    public AnimationCurve alphaCurve;

    [Header("Animation =======================================================================")]
    public float showSpeed = 2f;
    public float killSpeed = 3f;

    /// <summary>
    /// Handles to the running Show and Track coroutines, kept so a new request or ForceClose can
    /// stop them.
    /// </summary>
    IEnumerator ShowCo;
    IEnumerator TrackCo;

    /// <summary>
    /// Read and cleared every frame by the wait loop in Show; setting it makes an open panel start
    /// fading out on the next frame.
    /// </summary>
    bool closeRequestFromOther;
    /// <summary>
    /// Room type last set up by UpdateRoomPanelToFitFee, which tells ClickBoxChanged which policy
    /// fields the boxes map to.
    /// </summary>
    Room.RoomType currentRoomType;

    //------------------------------------------------------------------------------
    public bool SomeQuickPanelIsOn()
    {
        // Any nonzero alpha counts, so a panel that is still fading in or out also reports as on.
        bool result = false;

        if (itemCG.alpha != 0)
        {
            result = true;
        }

        return result;
    }

    private void SelectPanel(int _type)
    {
        // Turns on only the panel whose index equals _type and turns off the rest, calling
        // SetActive only when the state actually changes; a _type outside the array leaves every
        // panel off.
        for (int i = 0; i < panels.Length; i++)
        {
            if (i == _type)
            {
                if (!panels[i].activeSelf)
                {
                    panels[i].SetActive(true);
                }
            }
            else if (i != _type)
            {
                if (panels[i].activeSelf)
                {
                    panels[i].SetActive(false);
                }
            }
        }
    }

    public void ForceClose()
    {
        // Stops tracking and any show or fade at once, then hides the panel instantly with no
        // fade-out animation.
        if (TrackCo != null)
        {
            StopCoroutine(TrackCo);
        }

        if (ShowCo != null)
        {
            StopCoroutine(ShowCo);
        }

        itemCG.interactable = false;
        itemCG.blocksRaycasts = false;
        itemCG.alpha = 0f;
    }

    //============================================================================== 
    private void Awake()
    {
        // Registers this instance as the global quick panel, which is how the other systems reach
        // these methods.
        Global.quickPanelController = this;
    }

    // ==================================================================================   ITEM
    public void ShowItemPanel(Item _item)
    {
        Transform _ref = _item.transform;

        // currentItem is set before Show starts, because the action buttons read it while the
        // panel is open.
        currentItem = _item;

        // Stopping the previous Show keeps a single coroutine driving itemCG; the new Show fades
        // out anything that is still visible.
        if (ShowCo != null)
        {
            StopCoroutine(ShowCo);
        }

        ShowCo = Show(_ref, 0, _item, null, null);
        StartCoroutine(ShowCo);
    }

    //===========================================================  MOVE ITEM
    public IEnumerator ItemMoveCo()
    {
        // Set first and cleared only at the end, after the loop has exited through a successful
        // placement.
        miditemMove = true;

        Global.panel.DeactivateFourBar();

        Item itemPlaced = null;

        // The item placer colliders are switched off and the grid is enabled while the item moves;
        // the colliders are switched back on after placement.
        Global.itemPlacer.SetBoxCollider(false);
        Global.grid.EnableCurrentGrid();
        // The spacer's children mark the cells the item covers; CanBuild and the placement effects
        // iterate over them.
        currentItem.itemSpacer.SetActive(true);

        bool scriptEnded = false;

        // Each frame runs an optional rotation, a snap toward the current grid cell, the build
        // check, and placement on left click.
        while (!scriptEnded)
        {
            // Right click turns the item 90 degrees about Y. It rotates once to read the target,
            // rotates back to read the start, then interpolates along the shared curve. At 8.2 per
            // unscaled second the turn lasts about 1/8.2 ≈ 0.12 s, and it also runs while the game
            // is paused.
            if (Input.GetButtonDown("Fire2"))
            {
                currentItem.transform.Rotate(new Vector3(0, 90, 0));
                Quaternion targetRot = currentItem.transform.rotation;
                currentItem.transform.Rotate(new Vector3(0, -90, 0));
                Quaternion startRot = currentItem.transform.rotation;
                Global.uiSound.PlayFurnitureRotateSound();

                for (float i = 0; i < 1; i += Time.unscaledDeltaTime * 8.2f)
                {
                    currentItem.transform.rotation = Quaternion.LerpUnclamped(startRot, targetRot, Global.curve.rotationLerpCurve.Evaluate(i));
                    yield return null;
                }

                // Snaps to the exact target, because the loop exits before the curve is evaluated
                // at 1.
                currentItem.transform.rotation = targetRot;
            }

            // The snap coroutine is restarted every frame, so the item glides toward whichever
            // cell is current.
            if (Global.grid.currentGrid != null)
            {
                if (MoveItemToGridCo != null)
                {
                    StopCoroutine(MoveItemToGridCo);
                }

                MoveItemToGridCo = MoveItemToGrid(currentItem.transform);
                StartCoroutine(MoveItemToGridCo);
            }

            Vector3 canBuildPos = Vector3.zero;
            // canBuildPos is only filled when the check passes; it is the cell position lowered by
            // 0.1.
            bool canBuild = CanBuild(currentItem, currentItem.itemSpacer.transform, out canBuildPos);

            // Switches the item's disabled and enabled state to show whether the current cell
            // accepts it.
            if (!canBuild)
            {
                currentItem.ItemDisabled();
            }
            else if (canBuild)
            {
                currentItem.ItemEnabled();

                // Placing needs both a passing build check and the grid's own canSetGrid flag.
                if (Input.GetButtonDown("Fire1") && Global.grid.canSetGrid)
                {
                    // The snap is stopped before waiting for the end of the frame, so it cannot
                    // move the item after it has been set to canBuildPos.
                    if (MoveItemToGridCo != null)
                    {
                        StopCoroutine(MoveItemToGridCo);
                    }

                    yield return new WaitForEndOfFrame();

                    currentItem.transform.position = canBuildPos;

                    Item temp = currentItem.GetComponent<Item>();

                    Global.uiSound.PlayFurniturePlacementSound();

                    foreach (Transform t in temp.itemSpacer.transform)
                    {
                        Global.pFX.ItemPlace(t.position);
                    }

                    // Sets the radius Fade to 0 on the Piano component (itemRef 8) or the
                    // PerformStage component (itemRef 9) once placed; MoveItem raises it to 0.3
                    // for the move.
                    if (temp.itemRef == 8 || temp.itemRef == 9)
                    {
                        if (temp.itemRef == 8)
                        {
                            temp.GetComponent<Piano>().radius.Fade = 0f;
                        }
                        else if (temp.itemRef == 9)
                        {
                            temp.GetComponent<PerformStage>().radius.Fade = 0f;
                        }
                    }

                    temp.SetItemLayer();
                    temp.itemSpacer.SetActive(false);
                    temp.SetItemed();

                    // The price is charged only on the first placement and added to this month's
                    // furniture construction total. paid then stays true, so later moves of the
                    // same item cost nothing.
                    if (!temp.paid)
                    {
                        Global.money.AddGold(-temp.price, temp.transform.position);
                        Global.policy.thisMonth.furnitureConstruction += temp.price;
                        temp.paid = true;
                    }
                    // An item with hp left plays the placement animation and the loop waits for it
                    // to finish; an item at zero hp asks for repairs instead.
                    if (temp.hp > 0f)
                    {
                        yield return StartCoroutine(Global.itemPlacer.PlayPlacementAnimation(temp.mainMesh.transform));
                    }
                    else if (temp.hp <= 0f)
                    {
                        temp.CallForRepairs();
                    }

                    // Ends the loop and clears currentItem, so the panel no longer points at the
                    // item that was just placed.
                    itemPlaced = currentItem;
                    currentItem = null;
                    scriptEnded = true;
                }
            }
            yield return null;
        }

        // After placement: colliders are restored, the item is told it was placed, tavern value is
        // recomputed, the bar comes back and obstacles are checked again.
        Global.itemPlacer.SetBoxCollider(true);
        itemPlaced.ItemPlaced();
        Global.tavern.CalculateTavernValue();
        Global.panel.ActivateFourBar();
        Global.itemPlacer.CheckItemObsExt();
        miditemMove = false;
    }

    private bool CanBuild(Item _ci, Transform _itemSpacer, out Vector3 _gpPos)
    {
        // The result starts true and any failing cell sets it to false. Checks keep running after
        // a failure, so the result is the AND over all spacer children.
        _gpPos = Vector3.zero;
        bool result = true;

        if (Global.grid.currentGrid != null)
        {
            // Each child's local offset is rotated by the item's current rotation and added to the
            // current cell position. The ray starts two units above that point and reaches four
            // units down. For example, a child at local (1,0,0) on an item turned 90 degrees about
            // Y maps to (0,0,-1), so its ray starts at cell + (0,2,-1).
            foreach (Transform t in _itemSpacer)
            {
                RaycastHit hit;
                if (Physics.Raycast(Global.grid.currentGrid.transform.position + currentItem.transform.TransformDirection(t.localPosition) + Vector3.up + Vector3.up, Vector3.down, out hit, 4f, (int)Global.deskDirector.gridMask))
                {
                    GridPanel g = hit.transform.gameObject.GetComponent<GridPanel>();
                    if (g != null)
                    {
                        // Cells that belong to a room reject items unless canBeBuiltInRooms is
                        // set.
                        if (!_ci.canBeBuiltInRooms && g.roomed)
                        {
                            result = false;
                        }

                        // A cell that already holds an item rejects this child unless the child is
                        // tagged ItemSpacer.
                        if (!t.CompareTag("ItemSpacer") && g.itemed)
                        {
                            result = false;
                        }

                        // Cells with furniture or a door reject every item.
                        if (g.furnitured)
                        {
                            result = false;
                        }

                        if (g.doored)
                        {
                            result = false;
                        }
                    }
                    else if (g == null)
                    {
                        // A hit on an object without a GridPanel, or no hit at all, fails the
                        // check.
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
                // Items that must go on walls and have passed so far also cast down from two units
                // behind the child (against its forward) and one unit up; any GridPanel found
                // there fails the check.
                if (result && _ci.mustBeBuiltOnWalls)
                {
                    foreach (Transform _is in _ci.itemSpacer.transform)
                    {
                        RaycastHit wallHit;
                        if (Physics.Raycast(t.position - t.forward * 2 + t.up, Vector3.down, out wallHit, 4f, (int)Global.deskDirector.gridMask))
                        {
                            GridPanel wallGrid = wallHit.transform.gameObject.GetComponent<GridPanel>();
                            if (wallGrid != null)
                            {
                                result = false;
                            }
                        }
                    }
                }
            }
        }
        else if (Global.grid.currentGrid == null)
        {
            result = false;
        }

        if (result)
        {
            // Same lowered cell position that MoveItemToGrid snaps to, so the placed item sits
            // where the slide ends.
            _gpPos = Global.grid.currentGrid.transform.position + new Vector3(0f, -0.1f, 0f);
        }

        return result;
    }

    public void MoveItem()
    {
        // Only an item in the Active state can be moved; in any other state the panel stays open.
        if (currentItem != null && currentItem.itemState == Item.State.Active)
        {
            closeRequestFromOther = true;
            currentItem.Relocating();

            Item temp = currentItem.GetComponent<Item>();

            // Removes the item from every grid panel under its spacer children. A panel's itemed
            // flag is cleared only when no other item remains on it, so the old cells read as free
            // during the move.
            foreach (Transform t in temp.itemSpacer.transform)
            {
                RaycastHit hit;
                // The ray starts two units above the child and reaches four units, so it only
                // finds panels within two units below the child.
                if (Physics.Raycast(t.position + Vector3.up + Vector3.up, Vector3.down, out hit, 4f, (int)Global.deskDirector.gridMask))
                {
                    GridPanel g = hit.transform.gameObject.GetComponent<GridPanel>();
                    if (g != null && g.itemsRelated.Contains(temp))
                    {
                        g.itemsRelated.Remove(temp);
                        if (g.itemsRelated.Count == 0)
                        {
                            g.itemed = false;
                        }
                    }
                }
            }

            currentItem.GetComponent<Item>().UpdateObstacles(false);

            currentItem.Relocating(); // turn off everything then turn on just indicators

            // Shows the Piano or PerformStage radius at 0.3 Fade during the move; ItemMoveCo sets
            // it back to 0 on placement.
            if (temp.itemRef == 8 || temp.itemRef == 9)
            {
                if (temp.itemRef == 8)
                {
                    currentItem.GetComponent<Piano>().radius.Fade = 0.3f;
                }
                else if (temp.itemRef == 9)
                {
                    currentItem.GetComponent<PerformStage>().radius.Fade = 0.3f;
                }
            }

            // Started by its string name, so renaming ItemMoveCo would break this call without a
            // compile error.
            StartCoroutine("ItemMoveCo");
        }
    }

    public IEnumerator ItemReplaceWithNewCo()
    {
        // The mesh is hidden under demolition smoke, shown again after a short real-time wait, and
        // then the placement animation plays.
        Global.panel.DeactivateFourBar();

        currentItem.ReplaceWithNew();
        currentItem.SetItemLayer();

        currentItem.mainMesh.enabled = false;

        foreach (Transform t in currentItem.itemSpacer.transform)
        {
            Global.pFX.DemoSmoke(t.transform.position);
        }

        // Real-time wait of 0.1 s plus one frame, which also elapses while the game is paused.
        yield return new WaitForSecondsRealtime(0.1f);

        yield return null;

        currentItem.mainMesh.enabled = true;

        yield return StartCoroutine(Global.itemPlacer.PlayPlacementAnimation(currentItem.mainMesh.transform));

        // ItemPlaced runs only after the placement animation has finished.
        currentItem.ItemPlaced();

        Global.panel.ActivateFourBar();
        Global.itemPlacer.CheckItemObsExt();
    }

    public void ReplaceWithNewItem()
    {
        // Unlike MoveItem, this does not check itemState; only a null item is skipped.
        if (currentItem != null)
        {
            closeRequestFromOther = true;
            currentItem.Relocating();

            // Also started by string name, so it is tied to the exact method name.
            StartCoroutine("ItemReplaceWithNewCo");
        }
    }

    public void CallForRepairsItem()
    {
        if (currentItem != null)
        {
            // Repairs are requested only for an active item; the panel closes in the same step.
            if (currentItem.itemState == Item.State.Active)
            {
                closeRequestFromOther = true;
                currentItem.Relocating();
                currentItem.CallForRepairs();
            }
        }
    }

    public void RequestPanelCloseExternal()
    {
        // Only sets the flag while the panel is visible, so a request made while it is hidden does
        // not carry over to the next Show.
        if (itemCG.alpha > 0f)
        {
            closeRequestFromOther = true;
        }
    }

    public void DemolishItem()
    {
        // The bar toggle, grid block, tavern value update and obstacle check at the end also run
        // when currentItem is null.
        Global.panel.DeactivateFourBar();

        if (currentItem != null)
        {
            closeRequestFromOther = true;
            currentItem.Relocating();
            Item temp = currentItem.GetComponent<Item>();
            

            // Ends the item's isb box first, when one is attached.
            if (temp.isb != null)
            {
                temp.isb.EndBox();
            }

            // Unregisters the item from its grid panels as MoveItem does, and adds demolition
            // smoke at each spacer child.
            foreach (Transform t in temp.itemSpacer.transform)
            {
                RaycastHit hit;
                if (Physics.Raycast(t.position + Vector3.up + Vector3.up, Vector3.down, out hit, 4f, (int)Global.deskDirector.gridMask))
                {
                    GridPanel g = hit.transform.gameObject.GetComponent<GridPanel>();
                    if (g != null && g.itemsRelated.Contains(temp))
                    {
                        g.itemsRelated.Remove(temp);
                        if (g.itemsRelated.Count == 0)
                        {
                            g.itemed = false;
                        }
                    }
                }

                Global.pFX.DemoSmoke(t.transform.position);
            }

            Global.pFX.Coin(currentItem.transform.position, currentItem.price);

            // Trash runs before the refund, and the refund reads currentItem's parent and position
            // afterwards.
            temp.Trash();

            // An item with no parent refunds its full price only if it was paid, and that price is
            // taken back out of this month's construction total. An item with a parent refunds
            // price × itemRefundAmount × hpMax/originalMaxHP, booked as a refund; for example 100
            // × 0.5 × (80/100) = 40 gold.
            if (currentItem.transform.parent == null)
            {
                if (temp.paid)
                {
                    Global.money.AddRefundGold(temp.price, currentItem.transform.position);
                    Global.policy.thisMonth.furnitureConstruction -= temp.price;
                }
            }
            else if (currentItem.transform.parent != null)
            {
                Global.money.AddRefundGold(temp.price * Global.itemRefundAmount * (temp.hpMax/temp.originalMaxHP), currentItem.transform.position);
                Global.policy.thisMonth.refund += temp.price * Global.itemRefundAmount * (temp.hpMax / temp.originalMaxHP);
            }

           
        }

        // The current cell is blocked, and the tavern value, bar and obstacles are updated once
        // demolition is finished.
        Global.grid.BlockCurrentGrid();
        Global.tavern.CalculateTavernValue();
        Global.panel.ActivateFourBar();
        Global.itemPlacer.CheckItemObsExt();
    }

    public IEnumerator MoveItemToGrid(Transform _target)
    {
        // The slide starts from the target flattened to y = 0 and lerps toward the cell lowered by
        // 0.1; at speed 16 it lasts about 1/16 s of unscaled time.
        Vector3 startingPos = _target.position;
        startingPos.y = 0f;

        for (float i = 0; i < 1; i += Time.unscaledDeltaTime * 16f)
        {
            // With no current cell nothing yields, so i keeps rising within the same frame and the
            // loop ends at once without moving the item.
            if (Global.grid.currentGrid != null)
            {
                _target.position = Vector3.Lerp(startingPos, Global.grid.currentGrid.transform.position + new Vector3(0f, -0.1f, 0f), i);

                yield return null;
            }
        }

        // Final exact snap, because the lerp stops just short of 1.
        if (Global.grid.currentGrid != null)
        {
            _target.position = Global.grid.currentGrid.transform.position + new Vector3(0f, -0.1f, 0f);
        }
    }

    //==================================================================================   ROOM

    public void ShowRoomPanel(Roombox _roombox)
    {
        // Ignored while a room is waiting to empty, so the panel stays on that room.
        if (!waitingForV)
        {
            Transform _ref = _roombox.transform;

            currentRoombox = _roombox;

            if (ShowCo != null)
            {
                StopCoroutine(ShowCo);
            }

            ShowCo = Show(_ref, 1, null, _roombox, null);
            StartCoroutine(ShowCo);
        }
    }

    public IEnumerator WaitForVacancy(Room _incoming)
    {
        // Remembers which room is being emptied, hides the bar, interrupts the room, runs its task
        // script and switches to the waiting view.
        currentRelocatingRoom = _incoming;

        Global.panel.DeactivateFourBar();

        _incoming.NotifyInteruption();
        _incoming.RunTaskScript();

        ShowRoomIntPanel(1);

        // Starts at 1000 only so the loop is entered. Each pass recounts the non-null entries of
        // relatedAIC after the frame ends, and the loop stops once none are left.
        int remaining = 1000;

        float startTime = Time.timeSinceLevelLoad;

        while (remaining > 0)
        {
            // Spins the circle at -120 degrees per unscaled second, so it keeps turning while the
            // game is paused.
            circleRotate.Rotate(new Vector3(0, 0, -120) * Time.unscaledDeltaTime);

            yield return new WaitForEndOfFrame();

            remaining = 0;

            for (int i = 0; i < _incoming.relatedAIC.Count; i++)
            {
                if (_incoming.relatedAIC[i] != null)
                {
                    remaining += 1;
                }
            }
        }

        // If the room emptied in under one second of level time, the circle keeps spinning for
        // about one more unscaled second so the waiting view stays on screen.
        if ((Time.timeSinceLevelLoad - startTime) < 1f)
        {
            for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime)
            {
                circleRotate.Rotate(new Vector3(0, 0, -120) * Time.unscaledDeltaTime);

                yield return null;
            }
        }

        // Hides the waiting view; the info view is not turned back on here.
        roomPanels[1].SetActive(false);
    }

    public void ShowRoomIntPanel(int _num)
    {
        // Resets the circle so every wait starts from the same angle; only the view at index _num
        // stays active.
        circleRotate.localRotation = Quaternion.identity;

        for (int i = 0; i < roomPanels.Length; i++)
        {
            if (i == _num)
            {
                roomPanels[i].SetActive(true);
            }
            else if (i != _num)
            {
                roomPanels[i].SetActive(false);
            }
        }
    }

    public void DemolishRoom()
    {
        if (currentRoombox != null)
        {
            // Started by string name, so it depends on the exact name DemolishRoomCo.
            StartCoroutine("DemolishRoomCo");
        }
    }

    public IEnumerator DemolishRoomCo()
    {
        // Blocks new room panels and the right-click close for the whole demolition.
        waitingForV = true;

        // Saves the time mode and forces normal speed for the wait; at the end only Paused and
        // Fast are restored, since normal speed is already set.
        Controller.TimeScaleMode previousTime = Global.controller.t;
        Global.controller.SetNormalSpeed();

        Global.panel.DeactivateFourBar();

        if (currentRoombox != null)
        {
            Global.tooltip.HideTooltip();

            // Demolition waits until every related entry of the room has gone, then closes the
            // panel.
            yield return StartCoroutine(WaitForVacancy(currentRoombox.rootRoom));

            closeRequestFromOther = true;

            Room temp = currentRoombox.rootRoom;

            if (temp != null)
            {
                // Each furniture piece refunds price × roomFurnitureRefundAmount and is destroyed;
                // for example 50 × 0.5 = 25 gold.
                for (int i = 0; i < temp.roomFurniture.Count; i++)
                {
                    float refundValue = temp.roomFurniture[i].price * Global.roomFurnitureRefundAmount;
                    Global.money.AddRefundGold(refundValue, temp.roomFurniture[i].transform.position);
                    Global.policy.thisMonth.refund += refundValue;
                    Destroy(temp.roomFurniture[i].gameObject);
                }
            }

            // A room with children refunds its block area × perBlockPrice, at roomWallRefundAmount
            // when it sits under roomRoot and at the full rate otherwise. For example a 3 by 4
            // room at 10 per block and rate 0.5 refunds 12 × 10 × 0.5 = 60.
            if (temp.transform.childCount > 0)
            {
                float refundPer = 1f;

                if (temp.transform.parent == Global.zone.roomRoot)
                {
                    refundPer = Global.roomWallRefundAmount;
                }

                float bS = temp.roomVert * temp.roomHori;

                float _refundValue = bS * temp.rootConfig.perBlockPrice * refundPer;
                Global.money.AddRefundGold(_refundValue, temp.centralPos);
                Global.policy.thisMonth.refund += _refundValue;
            }

            temp.SetGridUnoccupied();

            if (temp != null)
            {
                // Switch roomgrid component prams

                Room _currentRoom = temp;
                int count = _currentRoom.roomGrid.Count;

                // Clears the door flags on the room's outer and inner door cells, then resets
                // every room cell and adds smoke at each.
                if (_currentRoom.roomDoorGrid != null)
                {
                    _currentRoom.roomDoorGrid.doored = false;
                }
                if (_currentRoom.innerRoomDoorGrid != null)
                {
                    _currentRoom.innerRoomDoorGrid.doored = false;
                }

                for (int i = 0; i < count; i++)
                {
                    _currentRoom.roomGrid[i].ClearRoomRoomParameters();
                    Global.pFX.DemoSmoke(_currentRoom.roomGrid[i].transform.position);
                }

                // Destroy only takes effect at the end of the frame, so the room is detached right
                // away to drop it from roomRoot's children for the rest of this frame.
                if (_currentRoom.transform.parent == Global.zone.roomRoot)
                {
                    _currentRoom.transform.parent = null;
                }
                if (_currentRoom.zoneFloorCombined != null)
                {
                    Destroy(_currentRoom.zoneFloorCombined.gameObject);
                }
                if (temp.floorDecal != null)
                {
                    Destroy(temp.floorDecal);
                }

                Destroy(temp.gameObject);
            }

            // The roombox is removed from the desk director before its object is destroyed.
            Global.deskDirector.RemoveRoomBox(currentRoombox);
            Destroy(currentRoombox.gameObject);

            // Wall ownership is checked again only when shared walls exist.
            if (Global.zone.sharedWallRoot.childCount > 0)
            {
                StartCoroutine(Global.blueprint.CheckWallOwner());
            }

            Global.tavern.CalculateTavernValue();

            Global.controller.RequestPsuedoPauseEnd();

            // temp's type can still be read here because the destroy is deferred to the end of the
            // frame.
            if (temp.type == Room.RoomType.Storage)
            {
                Global.baggageController.UpdateBaggageUI();
            }
        }

        Global.panel.ActivateFourBar();

        // The flag is cleared before the saved speed is restored.
        waitingForV = false;

        
        if (previousTime == Controller.TimeScaleMode.Paused)
        {
            Global.controller.SetPauseSpeed();
        }
        else if (previousTime == Controller.TimeScaleMode.Fast)
        {
            Global.controller.SetFastSpeed();
        }
    }

    public void RelocateRoom()
    {
        if (currentRoombox != null)
        {
            StartCoroutine("RelocateRoomCo");
        }
    }

    public IEnumerator RelocateRoomCo()
    {
        if (currentRoombox != null)
        {
            // Same vacancy wait and speed handling as DemolishRoomCo.
            waitingForV = true;

            Controller.TimeScaleMode previousTime = Global.controller.t;
            Global.controller.SetNormalSpeed();

            yield return StartCoroutine(WaitForVacancy(currentRoombox.rootRoom));

            closeRequestFromOther = true;

            // The roombox collider is turned off before the room is handed to the blueprint
            // relocation.
            currentRoombox.EnableCollider(false);
            Global.blueprint.RelocateRoomFromQuickPanel(currentRoombox.rootRoom);

            // Keeps waitingForV set for another 0.5 s of real time after the relocation has been
            // started.
            yield return new WaitForSecondsRealtime(0.5f);

            waitingForV = false;

            if (previousTime == Controller.TimeScaleMode.Paused)
            {
                Global.controller.SetPauseSpeed();
            }
            else if (previousTime == Controller.TimeScaleMode.Fast)
            {
                Global.controller.SetFastSpeed();
            }
        }
    }


    //==================================================================================   FURNITURE
    public void ShowFurniturePanel(Furniture _furniture)
    {
        // Furniture uses type 2, which gets a zero offset and no text updates in UpdateInfo.
        Transform _ref = _furniture.transform;

        if (ShowCo != null)
        {
            StopCoroutine(ShowCo);
        }

        ShowCo = Show(_ref, 2, null, null, _furniture);
        StartCoroutine(ShowCo);
    }

    public void ClickUp(int _num)
    {

    }

    public void ClickDown(int _num)
    {

    }

    //======================================================================  SHOW
    public IEnumerator Show(Transform _new, int _type, Item _item, Roombox _roombox, Furniture _furniture)
    {
        // If anything is still visible, it first fades out from its current alpha at killSpeed and
        // stops taking input at once. From alpha 1 at speed 3 this takes about 0.33 s, with scale
        // following killCurve at 1 − alpha.
        if (itemCG.alpha != 0f)
        {
            itemCG.interactable = false;
            itemCG.blocksRaycasts = false;

            float currentAlpha = itemCG.alpha;

            for (float i = currentAlpha; i >= 0; i -= Time.unscaledDeltaTime * killSpeed)
            {
                itemCG.alpha = i;

                itemCG.transform.localScale = Vector3.one * killCurve.Evaluate(1 - i);

                yield return null;
            }

            itemCG.alpha = 0f;
        }

        SelectPanel(_type);

        Vector3 offSet = Vector3.zero;

        // Items and roomboxes give their own panel offset; furniture keeps zero.
        if (_type == 0)
        {
            offSet = _item.panelRefOffSet;
        }
        if (_type == 1)
        {
            offSet = _roombox.panelRefOffSet;
        }

        // Tracking restarts for the new target before the text is filled in, so the panel is
        // positioned while it fades in.
        if (TrackCo != null)
        {
            StopCoroutine(TrackCo);
        }

        TrackCo = Track(_new, offSet);
        StartCoroutine(TrackCo);

        UpdateInfo(_type, _item, _roombox, _furniture);

        // Only room panels resize and fill their fee boxes.
        if (_type == 1)
        {
            UpdateRoomPanelToFitFee(_roombox.rootRoom.type);
        }

        Global.uiSound.PlayItemFurniturePanelPop();

        // Fade-in with alpha and scale taken from their curves; at showSpeed 2 it lasts about 0.5
        // s of unscaled time.
        for (float i = 0; i < 1; i += Time.unscaledDeltaTime * showSpeed)
        {
            itemCG.alpha = alphaCurve.Evaluate(i);

            itemCG.transform.localScale = Vector3.one * showCurve.Evaluate(i);

            yield return null;
        }

        // Final values are forced, because the loop exits before i reaches 1; input is enabled
        // only once fully shown.
        itemCG.alpha = 1f;
        itemCG.interactable = true;
        itemCG.blocksRaycasts = true;
        itemCG.transform.localScale = Vector3.one;

        bool close = false;

        // Waits for a right click (ignored while waitingForV) or an external close request,
        // clearing the request every frame.
        while (!close)
        {
            if (Input.GetButtonDown("Fire2") && !waitingForV)
            {
                close = true;
            }

            if (closeRequestFromOther)
            {
                close = true;
            }

            closeRequestFromOther = false;

            yield return null;
        }

        {
            // Fades out from the current alpha in the same way as the opening fade-out.
            float currentAlpha = itemCG.alpha;

            itemCG.interactable = false;
            itemCG.blocksRaycasts = false;

            for (float i = currentAlpha; i >= 0; i -= Time.unscaledDeltaTime * killSpeed)
            {
                itemCG.alpha = i;

                itemCG.transform.localScale = Vector3.one * killCurve.Evaluate(1 - i);

                yield return null;
            }

            itemCG.alpha = 0f;
        }

        // Tracking stops only after the fade, so the panel follows the object while it disappears.
        if (TrackCo != null)
        {
            StopCoroutine(TrackCo);
        }
    }

    public IEnumerator Track(Transform _target, Vector3 _offSet)
    {
        // The anchor is the target position plus the offset transformed by the target, computed
        // once, so the panel follows camera motion but not later movement of the target. The
        // screen x comes from the anchor dropped to y = 0, and the screen y from the anchor at its
        // real height.
        Vector3 main = _target.transform.position + _target.TransformVector(_offSet);

        Vector3 adj = main;
        main.y = 0f;

        // Never ends by itself; Show and ForceClose stop it through TrackCo.
        while (true)
        {
            Vector3 mainPos = Global.controller.WorldToScreen(main);
            Vector3 adjPos = Global.controller.WorldToScreen(adj);

            mainPos.y = adjPos.y;

            itemCG.transform.position = mainPos;

            yield return null;
        }
    }

    private void UpdateInfo(int _type, Item _item, Roombox _roombox, Furniture _furniture)
    {
        if (_type == 0)
        {
            // Item
            tName.text = _item.iName;
            // The replace and repair buttons appear only for items that can break.
            replaceNewBtn.SetActive(_item.canBreak);
            repairBtn.SetActive(_item.canBreak);
            // The sell text is price × itemRefundAmount with no decimals; for example 120 × 0.5
            // shows 60.
            sellPrice.text = "Sells for " + (_item.price * Global.itemRefundAmount).ToString("F0") + " Gold";
            // The fill is current hp against the original maximum, and the second percentage is
            // the current cap. For example hp 45, hpMax 80 and originalMaxHP 100 give "Condition:
            // 45% / 80%".
            conditionFill.fillAmount = (_item.hp / _item.originalMaxHP);
            conditionText.text = "Condition: " + (conditionFill.fillAmount * 100f).ToString("F0") +
                "% / " + (_item.hpMax / _item.originalMaxHP * 100f).ToString("F0") + "%";
            useCount.text = "Used: " + _item.users.ToString();

            // Items without a RepairController show an empty repair line.
            if (_item.GetComponent<RepairController>() != null)
            {
                repairCount.text = "Repaired " + _item.gameObject.GetComponent<RepairController>().numRepairs.ToString() + " times";
            }
            else if (_item.GetComponent<RepairController>() == null)
            {
                repairCount.text = string.Empty;
            }
        }

        if (_type == 1)
        {
            // Room
            rName.text = _roombox.rootRoom.rootConfig.roomName;


            // The sale estimate is the sum of furniture refunds plus roomSize × perBlockPrice ×
            // roomWallRefundAmount.
            float refundVal = 0;

            for (int i = 0; i < _roombox.rootRoom.roomFurniture.Count; i++)
            {
                refundVal += _roombox.rootRoom.roomFurniture[i].price * Global.roomFurnitureRefundAmount;
            }
            refundVal += _roombox.rootRoom.roomSize * _roombox.rootRoom.rootConfig.perBlockPrice * Global.roomWallRefundAmount;

            rSellPrice.text = "Sells for " + refundVal.ToString("F0") + " Gold";

            ShowRoomIntPanel(0);
        }

        if (_type == 2)
        {
            // Furniture
        }
    }

    private void UpdateRoomPanelToFitFee(Room.RoomType _type)
    {
        // typeIndex is the last fee box to show and also selects the panel height. Room types that
        // are not listed leave hasFee false, which hides the boxes and uses rtSize[0].
        bool hasFee = false;
        int typeIndex = 0;

        currentRoomType = _type;

        switch (_type)
        {
            case Room.RoomType.GuestRoom:
                hasFee = true;
                typeIndex = 0;
                clickBoxController[0].SetValueForQuick(Global.policy.guestRoomFee, Global.policy._guestRoom);
                break;
            case Room.RoomType.SharedGuestRoom:
                hasFee = true;
                typeIndex = 0;
                clickBoxController[0].SetValueForQuick(Global.policy.sharedRoomFee, Global.policy._sharedRoom);
                break;
            case Room.RoomType.RestRoom:
                hasFee = true;
                typeIndex = 0;
                clickBoxController[0].SetValueForQuick(Global.policy.restRoomFee, Global.policy._restRoom);
                break;
            case Room.RoomType.Kitchen:
                hasFee = true;
                typeIndex = 0;
                clickBoxController[0].SetValueForQuick(Global.policy.foodFee, Global.policy._food);
                break;
            case Room.RoomType.Gymnasium:
                hasFee = true;
                typeIndex = 3;
                clickBoxController[0].SetValueForQuick(Global.policy.gymFee, Global.policy._gym);
                clickBoxController[1].SetValueForQuick(Global.policy.gymBenchPress, Global.policy._gymBenchPress);
                clickBoxController[2].SetValueForQuick(Global.policy.gymTrainingDummy, Global.policy._gymTrainingDummy);
                clickBoxController[3].SetValueForQuick(Global.policy.gymExerciseMat, Global.policy._gymExerciseMat);
                break;
            case Room.RoomType.Study:
                hasFee = true;
                typeIndex = 2;
                clickBoxController[0].SetValueForQuick(Global.policy.studyFee, Global.policy._study);
                clickBoxController[1].SetValueForQuick(Global.policy.studyDesk, Global.policy._studyDesk);
                clickBoxController[2].SetValueForQuick(Global.policy.studyStage, Global.policy._studyStage);
                break;
            case Room.RoomType.ArcheryRange:
                hasFee = true;
                typeIndex = 0;
                clickBoxController[0].SetValueForQuick(Global.policy.rangeFee, Global.policy._range);
                break;
            case Room.RoomType.Spa:
                hasFee = true;
                typeIndex = 0;
                clickBoxController[0].SetValueForQuick(Global.policy.spaFee, Global.policy._spa);
                break;
            case Room.RoomType.GamblingDen:
                hasFee = true;
                typeIndex = 4;
                clickBoxController[0].SetValueForQuick(Global.policy.gamblingDenFee, Global.policy._gamblingDen);
                clickBoxController[1].SetValueForQuick(Global.policy.gamblingDenJackPot, Global.policy._gamblingDenJackpot);
                clickBoxController[2].SetValueForQuick(Global.policy.gamblingDenWinProbability, Global.policy._gamblingDenWin);
                clickBoxController[3].SetValueForQuick(Global.policy.gamblingDenSmokingCouch, Global.policy._gamblingDenSmokingCouch);
                clickBoxController[4].SetValueForQuick(Global.policy.gamblingDenDealerShare, Global.policy._gamblingDenDealerShare);
                break;
            case Room.RoomType.ItemShop:
                hasFee = true;
                typeIndex = 4;
                clickBoxController[0].SetValueForQuick(Global.policy.itemShopFee, Global.policy._itemShop);
                clickBoxController[1].SetValueForQuick(Global.policy.itemShopHealthPotion, Global.policy._itemShopHealthPotion);
                clickBoxController[2].SetValueForQuick(Global.policy.itemShopManaPotion, Global.policy._itemShopManaPotion);
                clickBoxController[3].SetValueForQuick(Global.policy.itemShopRuneScrolls, Global.policy._itemShopRuneScrolls);
                clickBoxController[4].SetValueForQuick(Global.policy.itemShopHuntingKit, Global.policy._itemShopHuntingKit);
                break;
            case Room.RoomType.StaffRoom:
                hasFee = true;
                typeIndex = 0;
                clickBoxController[0].SetValueForQuick(Global.policy.staffBonus, Global.policy._staffBonus);
                break;
        }

        if (!hasFee)
        {
            Vector2 temp = panels[1].GetComponent<RectTransform>().sizeDelta;
            temp.y = rtSize[0];
            panels[1].GetComponent<RectTransform>().sizeDelta = temp;

            clickBoxRoot.SetActive(false);
        }
        else if (hasFee)
        {
            Vector2 temp = panels[1].GetComponent<RectTransform>().sizeDelta;
            temp.y = rtSize[typeIndex];
            panels[1].GetComponent<RectTransform>().sizeDelta = temp;

            // Shows boxes 0 through typeIndex and hides the rest; for example typeIndex 2 shows
            // three boxes.
            for (int i = 0; i < clickBoxController.Length; i++)
            {
                if (i <= typeIndex)
                {
                    clickBoxController[i].gameObject.SetActive(true);
                }
                else if (i > typeIndex)
                {
                    clickBoxController[i].gameObject.SetActive(false);
                }
            }

            clickBoxRoot.SetActive(true);
        }
    }

    public void ClickBoxChanged()
    {
        // Writes the boxes back into the policy fields in the same slot order
        // UpdateRoomPanelToFitFee used; room types that are not listed change nothing.
        switch (currentRoomType) 
        {
            case Room.RoomType.GuestRoom:
                Global.policy.guestRoomFee = clickBoxController[0].currentValue;
                break;
            case Room.RoomType.SharedGuestRoom:
                Global.policy.sharedRoomFee = clickBoxController[0].currentValue;
                break;
            case Room.RoomType.RestRoom:
                Global.policy.restRoomFee = clickBoxController[0].currentValue;
                break;
            case Room.RoomType.Kitchen:
                Global.policy.foodFee = clickBoxController[0].currentValue;
                break;
            case Room.RoomType.Gymnasium:
                Global.policy.gymFee = clickBoxController[0].currentValue;
                Global.policy.gymBenchPress = clickBoxController[1].currentValue;
                Global.policy.gymTrainingDummy = clickBoxController[2].currentValue;
                Global.policy.gymExerciseMat = clickBoxController[3].currentValue;
                break;
            case Room.RoomType.Study:
                Global.policy.studyFee = clickBoxController[0].currentValue;
                Global.policy.studyDesk = clickBoxController[1].currentValue;
                Global.policy.studyStage = clickBoxController[2].currentValue;
                break;
            case Room.RoomType.ArcheryRange:
                Global.policy.rangeFee = clickBoxController[0].currentValue;
                break;
            case Room.RoomType.Spa:
                Global.policy.spaFee = clickBoxController[0].currentValue;
                break;
            case Room.RoomType.GamblingDen:
                Global.policy.gamblingDenFee = clickBoxController[0].currentValue;
                Global.policy.gamblingDenJackPot = clickBoxController[1].currentValue;
                Global.policy.gamblingDenWinProbability = clickBoxController[2].currentValue;
                Global.policy.gamblingDenSmokingCouch = clickBoxController[3].currentValue;
                Global.policy.gamblingDenDealerShare = clickBoxController[4].currentValue;
                break;
            case Room.RoomType.ItemShop:
                Global.policy.itemShopFee = clickBoxController[0].currentValue;
                Global.policy.itemShopHealthPotion = clickBoxController[1].currentValue;
                Global.policy.itemShopManaPotion = clickBoxController[2].currentValue;
                Global.policy.itemShopRuneScrolls = clickBoxController[3].currentValue;
                Global.policy.itemShopHuntingKit = clickBoxController[4].currentValue;
                break;
            case Room.RoomType.StaffRoom:
                Global.policy.staffBonus = clickBoxController[0].currentValue;
                break;
        }
    }
}
