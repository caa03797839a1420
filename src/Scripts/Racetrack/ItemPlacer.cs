/*
 * Runs furniture placement mode. ItemPlacerCo is a per-frame loop that takes units from
 * itemPanel's stock counts, instantiates them at the hovered grid cell, handles rotation and
 * placement clicks, and charges gold when a unit is placed. Placed units collect in placedItem
 * until ClickNext confirms them or CancelItemPlace refunds and trashes them. Grid occupancy lives
 * in GridPanel.itemsRelated and itemed, which several methods clear by casting a ray down under
 * each spacer child of an item. Box colliders under itemRoot are turned off while placing and back
 * on when a session ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using TMPro;
public class ItemPlacer : MonoBehaviour
{

    /// <summary>
    /// Units placed and paid during the current session, kept so they can be confirmed or refunded
    /// together.
    /// </summary>
    public List<GameObject> placedItem = new List<GameObject>();
    /// <summary>
    /// Handle to the running MoveItemToGrid glide, so a new glide can stop the previous one.
    /// </summary>
    IEnumerator MoveItemToGridCo;
    public ItemPanel itemPanel;
    /// <summary>
    /// itemPanel index of the type last taken. A value of -1 makes ItemPlacerCo search the stock
    /// from the first type.
    /// </summary>
    int lastIntRef = -1;

    public GameObject[] itemBar;
    public Text[] itemText;
    public Text[] itemCount;
    /// <summary>
    /// Maps each visible bar slot to an itemPanel index. RefreshItemPanelFigure fills it and
    /// ClickNext resets it to -1.
    /// </summary>
    public int[] itemRef;

    public GameObject currentItem;
    public Transform itemRoot;
    public GameObject nonRepairPanel;
    public GameObject repairPanel;
    public Text itemName;
    public Text itemHPText;
    public Text itemRepairText;

    public Material arrowGreenMat;
    public Material arrowRedMat;

    /// <summary>
    /// Gives the mesh height over normalized time 0 to 1 in PlayPlacementAnimation.
    /// </summary>
    public AnimationCurve vertDrop;
    [Header("Animation")]
    public float placementSpeed = 2f;
    private void Awake()
    {
        Global.itemPlacer = this;
    }

    /// <summary>
    /// The repair panel appears only when repair options are requested and the current item can
    /// break. When true is passed, currentItem must not be null.
    /// </summary>
    public void SetPanelOptions(bool _showRepairOptions)
    {
        if (_showRepairOptions == false)
        {
            nonRepairPanel.SetActive(true);
            repairPanel.SetActive(false);
        }
        else if (_showRepairOptions == true)
        {
            if (currentItem.GetComponent<Item>().canBreak == true)
            {
                Item i = currentItem.GetComponent<Item>();
                itemName.text = i.iName;
                itemHPText.text = "HP " + i.hp.ToString("F0") + "/" + i.hpMax.ToString("F0") + "\n" + i.price.ToString() +"G to replace";
                // The value is hpMax scaled by the current difficulty's recovery factor. For
                // example, hpMax 100 with a factor of 0.8 shows 80.
                itemRepairText.text = "HP after repairs: " + (i.hpMax * Global.difficulty.repairRecoveryAmount[Global.currentDifficulty]).ToString("F0");

                nonRepairPanel.SetActive(false);
                repairPanel.SetActive(true);
            }
            else if (currentItem.GetComponent<Item>().canBreak == false)
            {
                nonRepairPanel.SetActive(true);
                repairPanel.SetActive(false);
            }
        }
    }
    /// <summary>
    /// This method, ReplaceWithNew and CalledForRepairs all end the same way: they hide the placer
    /// panel, block the current grid and clear the panel's items.
    /// </summary>
    public void CallForRepairs()
    {
        currentItem.GetComponent<Item>().CallForRepairs();
        Global.panel.HideItemPlacerPanel();
        Global.grid.BlockCurrentGrid();
        itemPanel.ClearOutItems();
    }
    public void ReplaceWithNew()
    {
        currentItem.GetComponent<Item>().ReplaceWithNew();
        Global.panel.HideItemPlacerPanel();
        Global.grid.BlockCurrentGrid();
        itemPanel.ClearOutItems();
    }
    public void CalledForRepairs()
    {
        Global.panel.HideItemPlacerPanel();
        Global.grid.BlockCurrentGrid();
        itemPanel.ClearOutItems();
    }
    /// <summary>
    /// For each spacer child, casts a ray straight down from two units above, reaching 4 units on
    /// the grid mask, to find the cell underneath. It unlinks the item from that cell and marks the
    /// cell free once nothing else references it.
    /// </summary>
    public void DestroyItem(Item _item)
    {
        if (_item != null)
        {
            if (_item.isb != null)
            {
                _item.isb.EndBox();
            }
            foreach (Transform its in _item.itemSpacer.transform)
            {
                RaycastHit hit;
                if (Physics.Raycast(its.position + Vector3.up + Vector3.up, -Vector3.up, out hit, 4, Global.deskDirector.gridMask))
                {
                    GridPanel g = hit.transform.gameObject.GetComponent<GridPanel>();
                    if (g != null && g.itemsRelated.Contains(_item))
                    {
                        g.itemsRelated.Remove(_item);
                        if (g.itemsRelated.Count == 0)
                        {
                            g.itemed = false;
                        }
                    }
                }
                Global.pFX.GridSmoke(its.position,false);
                Global.pFX.DemoSmoke(its.position);
            }
            _item.Trash();
        }
        // The tavern value is recalculated even when _item is null.
        Global.tavern.CalculateTavernValue();
    }
    public void CancelItemPlace()
    {
        // Stops the placement loop before the held unit and the session's units are torn down.
        StopCoroutine("ItemPlacerCo");
        if (currentItem != null)
        {
            Item i = currentItem.GetComponent<Item>();
            if (i.isb != null)
            {
                i.isb.EndBox();
            }
            foreach (Transform its in i.itemSpacer.transform)
            {
                RaycastHit hit;
                if (Physics.Raycast(its.position + Vector3.up + Vector3.up, -Vector3.up, out hit, 4, Global.deskDirector.gridMask))
                {
                    GridPanel g = hit.transform.gameObject.GetComponent<GridPanel>();
                    if (g != null && g.itemsRelated.Contains(i))
                    {
                        g.itemsRelated.Remove(i);
                        if (g.itemsRelated.Count == 0)
                        {
                            g.itemed = false;
                        }
                    }
                }
            }

            i.Trash();
            // A unit with no parent is refunded at full price if it was paid, and its construction
            // spending is taken back out. A parented unit refunds price times itemRefundAmount
            // times hpMax/originalMaxHP, booked as a refund.
            if (currentItem.transform.parent == null)
            {
                if (i.paid == true)
                {
                    Global.money.AddRefundGold(i.price, currentItem.transform.position);
                    Global.policy.thisMonth.furnitureConstruction -= i.price;
                }
            }
            else if (currentItem.transform.parent != null)
            {
                Global.money.AddRefundGold(i.price * Global.itemRefundAmount * (i.hpMax / i.originalMaxHP), currentItem.transform.position);
                Global.policy.thisMonth.refund += i.price * Global.itemRefundAmount * (i.hpMax / i.originalMaxHP);
            }
        }
        Global.panel.HideItemPlacerPanel();
        Global.grid.BlockCurrentGrid();
        itemPanel.ClearOutItems();
        // Every unit placed this session is refunded by the same parent rule, except that parented
        // ones skip the HP ratio. Each unit is then trashed and unlinked from its grid cells.
        foreach(GameObject g in placedItem)
        {
            Item i = g.GetComponent<Item>();
            if (g.transform.parent == null)
            {
                if (i.paid == true)
                {
                    Global.money.AddRefundGold(i.price, g.transform.position);
                    Global.policy.thisMonth.furnitureConstruction -= i.price;
                }
            }
            else if (g.transform.parent != null)
            {
                Global.money.AddRefundGold(i.price * Global.itemRefundAmount, g.transform.position);
                Global.policy.thisMonth.refund += i.price * Global.itemRefundAmount;
            }
            g.GetComponent<Item>().Trash();
            foreach(Transform its in g.GetComponent<Item>().itemSpacer.transform)
            {
                RaycastHit hit;
                if (Physics.Raycast(its.position + Vector3.up + Vector3.up, -Vector3.up, out hit, 4, Global.deskDirector.gridMask))
                {
                    GridPanel gp = hit.transform.gameObject.GetComponent<GridPanel>();
                    if (gp != null && gp.itemsRelated.Contains(g.GetComponent<Item>()))
                    {
                        gp.itemsRelated.Remove(g.GetComponent<Item>());
                        if (gp.itemsRelated.Count == 0)
                        {
                            gp.itemed = false;
                        }
                    }
                }
            }
        }
        placedItem.Clear();
        Global.tavern.CalculateTavernValue();
        // Restores the furniture colliders that placement turned off.
        SetBoxCollider(true);
    }
    public void SetBoxCollider(bool _state)
    {
        // Every child of itemRoot must carry a BoxCollider.
        foreach(Transform t in itemRoot)
        {
            t.GetComponent<BoxCollider>().enabled = _state;
        }
    }
    /// <summary>
    /// Frees the cells under the current item, drops it as an obstacle, sends it the Relocating
    /// message, and restarts the placement loop with it held.
    /// </summary>
    public void RelocateCurrentItem()
    {
        SetBoxCollider(false);
        if (currentItem != null)
        {
            Item i = currentItem.GetComponent<Item>();
            foreach (Transform its in i.itemSpacer.transform)
            {
                RaycastHit hit;
                if (Physics.Raycast(its.position + Vector3.up + Vector3.up, -Vector3.up, out hit, 4, Global.deskDirector.gridMask))
                {
                    GridPanel g = hit.transform.gameObject.GetComponent<GridPanel>();
                    if (g != null && g.itemsRelated.Contains(i))
                    {
                        g.itemsRelated.Remove(i);
                        if (g.itemsRelated.Count == 0)
                        {
                            g.itemed = false;
                        }
                    }
                }
            }
            currentItem.GetComponent<Item>().UpdateObstacles(false);
            currentItem.SendMessage("Relocating");

            StartCoroutine("ItemPlacerCo");
        }
    }
    /// <summary>
    /// Confirms the session. It stops the loop, fixes the held unit in place, sends ItemPlaced to
    /// every unit, and resets the per-session state.
    /// </summary>
    public void ClickNext()
    {
        StopCoroutine("ItemPlacerCo");
        Global.grid.BlockCurrentGrid();
        if (currentItem != null)
        {
            // An unpaid held unit was never placed, so it is discarded. A paid one is finalized
            // the same way a placement click does it.
            if (currentItem.GetComponent<Item>().paid == false)
            {
                currentItem.GetComponent<Item>().Trash();
            }
            else if (currentItem.GetComponent<Item>().paid == true)
            {
                Item i = currentItem.GetComponent<Item>();
                i.SetItemLayer();
                i.itemSpacer.SetActive(false);
                i.SetItemed();
                i.SendMessage("ItemPlaced");
            }
        }
        Global.panel.HideItemPlacerPanel();
        itemPanel.ClearOutItems();
        foreach(GameObject g in placedItem)
        {
            g.SendMessage("ItemPlaced");
        }
        placedItem.Clear();
        // These resets make the next session start from the first type in stock, with empty bar
        // slots.
        lastIntRef = -1;
        Global.tavern.CalculateTavernValue();
        currentItem = null;
        for (int i = 0; i < itemRef.Length; i++)
        {
            itemRef[i] = -1;
        }
        SetBoxCollider(true);
        // Lets every existing item re-run its external obstacle check after the layout change.
        CheckItemObsExt();
    }
    public void StartPlacement()
    {
        StartCoroutine("ItemPlacerCo");
    }
    /// <summary>
    /// Packs the types that have stock into the first bars. For example, counts {0,3,0,1} show type
    /// 1 with 3 in bar 0 and type 3 with 1 in bar 1, with itemRef starting {1,3}. The remaining
    /// bars are hidden, so itemBar needs one entry per stocked type.
    /// </summary>
    private void RefreshItemPanelFigure()
    {
        int counter = 0;
        for(int i = 0; i < itemPanel.items.Length;i++)
        {
            if (itemPanel.numOfItems[i] > 0)
            {
                itemBar[counter].SetActive(true);
                itemText[counter].text = itemPanel.items[i].itemName;
                itemCount[counter].text = itemPanel.numOfItems[i].ToString();
                itemRef[counter] = i;
                counter++;
            }
        }
        for(int i = counter; i < itemBar.Length; i++)
        {
            itemBar[i].SetActive(false);
        }
    }
    /// <summary>
    /// _ref is a bar slot, translated through itemRef. The method swaps the held unit for a new
    /// instance of the chosen type at the same pose, returns one unit to the previous type's stock
    /// and takes one from the new type. It does nothing when no unit is held.
    /// </summary>
    public void ChangeCurrentItem(int _ref)
    {
        if (currentItem != null)
        {
            GameObject toRemove = currentItem;
            currentItem = Instantiate(itemPanel.items[itemRef[_ref]].itemObj, toRemove.transform.position, toRemove.transform.rotation);
            itemPanel.numOfItems[lastIntRef]++;
            itemPanel.numOfItems[itemRef[_ref]]--;
            lastIntRef = itemRef[_ref];
            toRemove.GetComponent<Item>().Trash();
        }
    }
    /// <summary>
    /// Glides _target toward a point 0.1 below the current cell over about 1/16 second of unscaled
    /// time, starting from its position flattened to y = 0.
    /// </summary>
    public IEnumerator MoveItemToGrid(Transform _target)
    {
        var startingPos = _target.position;
        startingPos.y = 0;
        for (float i = 0; i < 1; i += Time.unscaledDeltaTime * 16f)
        {
            if (Global.grid.currentGrid != null)
            {
                _target.position = Vector3.Lerp(startingPos, Global.grid.currentGrid.transform.position + new Vector3(0, -0.1f, 0), i);
                yield return null;
            }
        }

        // Snaps to the exact target, because the lerp stops before reaching 1.
        if (Global.grid.currentGrid != null)
        {
            _target.position = Global.grid.currentGrid.transform.position + new Vector3(0, -0.1f, 0);
        }
    }
    public IEnumerator ItemPlacerCo()
    {
        SetBoxCollider(false);
        Global.grid.EnableCurrentGrid();
        // Each new unit spawns with this rotation, so consecutive units keep the player's last
        // orientation.
        Quaternion lastRot = Quaternion.identity;
        RefreshItemPanelFigure();
        bool scriptEnded = false;

        while (!scriptEnded)
        {
            // Spawns the next unit, preferring the last type and otherwise the first type with
            // stock. It appears at the hovered cell, or at the grid point nearest the mouse when
            // no cell is hovered.
            if (currentItem == null)
            {
                if (lastIntRef != -1)
                {
                    if (itemPanel.numOfItems[lastIntRef] > 0)
                    {
                        itemPanel.numOfItems[lastIntRef]--;
                        Vector3 targetGrid = Vector3.zero;
                        if (Global.grid.currentGrid != null)
                        { targetGrid = Global.grid.currentGrid.transform.position; }
                        else if(Global.grid.currentGrid == null)
                        {targetGrid = Global.grid.GetGridVectorClosestToMouse(); }

                        currentItem = Instantiate(itemPanel.items[lastIntRef].itemObj, targetGrid, lastRot);
                    }
                }
                if (currentItem == null)
                {
                    for (int i = 0; i < itemPanel.numOfItems.Length; i++)
                    {

                        if (itemPanel.numOfItems[i] > 0)
                        {
                            itemPanel.numOfItems[i]--;
                            lastIntRef = i;
                            Vector3 targetGrid = Vector3.zero;
                            if (Global.grid.currentGrid != null)
                            { targetGrid = Global.grid.currentGrid.transform.position; }
                            else if (Global.grid.currentGrid == null)
                            { targetGrid = Global.grid.GetGridVectorClosestToMouse(); }
                            currentItem = Instantiate(itemPanel.items[i].itemObj, targetGrid, lastRot);
                            break;
                        }
                    }
                }
                // When the stock is exhausted, the session ends and is confirmed through
                // ClickNext, which stops this coroutine by name and re-enables the colliders.
                if (currentItem == null && !scriptEnded)
                {
                    scriptEnded = true;
                    ClickNext();
                }

            }
            if (currentItem != null)
            {
                //All controls be here
                if (Input.GetButtonDown("Fire2"))
                {
                    // Finds the target by rotating 90 degrees and undoing it, then eases between
                    // the two over about 1/8.2 second using the rotation curve. The rest of the
                    // loop waits until the turn finishes.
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
                   
                    currentItem.transform.rotation = targetRot;
                    lastRot = currentItem.transform.rotation;
                }
                // The glide restarts every frame a cell is hovered, and the previous glide is
                // stopped first so only one moves the unit.
                if(Global.grid.currentGrid != null)
                {
                    if(MoveItemToGridCo != null) { StopCoroutine(MoveItemToGridCo); }
                    MoveItemToGridCo = MoveItemToGrid(currentItem.transform);
                    StartCoroutine(MoveItemToGridCo);
                }

                Item ci = currentItem.GetComponent<Item>();
                Vector3 canBuildPos = Vector3.zero;
                // The unit's disabled or enabled look shows whether every spacer cell currently
                // accepts it.
                bool canBuild = CanBuild(ci, ci.itemSpacer.transform, out canBuildPos);
                if (canBuild == false)
                {
                    ci.ItemDisabled();
                }
                else if (canBuild == true)
                {
                    ci.ItemEnabled();
                    if (Input.GetButtonDown("Fire1"))
                    {
                        // On a left click, the loop waits for the end of the frame, snaps the unit
                        // to the position CanBuild returned, and proceeds only if the grid allows
                        // setting.
                        if (Global.grid.currentGrid != null)
                        {
                            if (MoveItemToGridCo != null) { StopCoroutine(MoveItemToGridCo); }
                            yield return new WaitForEndOfFrame();
                            currentItem.transform.position = canBuildPos;
                            if (Global.grid.canSetGrid == true)
                            {
                                Item newItem = currentItem.GetComponent<Item>();

                                Global.uiSound.PlayFurniturePlacementSound();
                                foreach (Transform t in newItem.itemSpacer.transform)
                                {
                                    Global.pFX.ItemPlace(t.position);
                                }

                                newItem.SetItemLayer();
                                newItem.itemSpacer.SetActive(false);
                                newItem.SetItemed();

                                // The paid flag makes sure each unit is charged only once.
                                if (newItem.paid == false)
                                {
                                    Global.money.AddGold(-newItem.price, newItem.transform.position);
                                    Global.policy.thisMonth.furnitureConstruction += newItem.price;
                                    newItem.paid = true;
                                }
                                // A unit with HP joins placedItem and plays its drop animation
                                // before the loop continues. A unit at 0 HP or below goes straight
                                // to repairs and is not added to placedItem.
                                if (newItem.hp > 0)
                                {
                                    placedItem.Add(newItem.gameObject);
                                    yield return StartCoroutine(PlayPlacementAnimation(newItem.mainMesh.transform));

                                }
                                else if(newItem.hp <= 0)
                                {
                                    newItem.CallForRepairs();
                                }

                                // Clearing the held unit makes the next frame spawn another one,
                                // and the refresh shows the reduced stock.
                                currentItem = null;
                                RefreshItemPanelFigure();
                            }
                        }
                    }
                }




             
            }

            yield return null;
        }
        SetBoxCollider(true);
    }
    /// <summary>
    /// Tests every spacer child at the hovered cell, using currentItem's rotation so the test
    /// matches the rotated footprint. Each projected point must hit a GridPanel that is not
    /// furnitured or doored, and not roomed when the item can't go in rooms. It must also not be
    /// itemed, unless that child is tagged ItemSpacer. Once build turns false it never turns true
    /// again.
    /// </summary>
    private bool CanBuild(Item _ci, Transform _itemSpacer, out Vector3 _gpPos)
    {
        _gpPos = Vector3.zero;
        bool build = true;
        if (Global.grid.currentGrid != null)
        {
            foreach (Transform its in _itemSpacer)
            {
                RaycastHit hit;
                if (Physics.Raycast(Global.grid.currentGrid.transform.position + currentItem.transform.TransformDirection(its.localPosition) + Vector3.up + Vector3.up, -Vector3.up, out hit, 4, Global.deskDirector.gridMask))
                {
                    GridPanel gp = hit.transform.gameObject.GetComponent<GridPanel>();
                    if (gp != null)
                    {
                        if (_ci.canBeBuiltInRooms == false)
                        {
                            if (gp.roomed == true)
                            {
                                build = false;
                            }
                        }
                        if (its.CompareTag("ItemSpacer") == false && gp.itemed == true)
                        {
                            build = false;
                        }
                        if (gp.furnitured == true)
                        {
                            build = false;
                        }
                        if (gp.doored == true)
                        {
                            build = false;
                        }
                    }
                    else if (gp == null)
                    {
                        build = false;
                    }
                }
                else
                {
                    // A spacer with no grid under it blocks the build.
                    build = false;
                }
                // For wall-only items, hitting any GridPanel two units behind the spacer, against
                // its forward direction, blocks the build.
                if (build == true && _ci.mustBeBuiltOnWalls == true)
                {
                    foreach (Transform t in _ci.itemSpacer.transform)
                    {
                        RaycastHit wallHit;
                        if (Physics.Raycast(its.position - (its.forward * 2) + its.up, -Vector3.up, out wallHit, 4, Global.deskDirector.gridMask))
                        {
                            GridPanel gp = wallHit.transform.gameObject.GetComponent<GridPanel>();
                            if (gp != null)
                            {
                                build = false;
                            }
                        }
                    }
                }
            }
        }
        else if (Global.grid.currentGrid == null)
        {
            build = false;
        }
        
        // _gpPos is set only on success, 0.1 below the cell, which is the same target
        // MoveItemToGrid uses.
        if (build == true)
        {
            _gpPos = Global.grid.currentGrid.transform.position + new Vector3(0, -0.1f, 0);
        }
        

        return build;
    }
    /// <summary>
    /// Holds an existing item and opens the relocate panel. The placement loop is started
    /// separately.
    /// </summary>
    public void RelocateItem(Item _incoming)
    {



        currentItem = _incoming.gameObject;
        currentItem.SendMessage("Relocating");


        Global.panel.ShowItemPlacerPanelRelocate();
    }
    /// <summary>
    /// Same hand-over as RelocateItem, but with no panel shown.
    /// </summary>
    public void RelocateItemForEnemy(Item _incoming)
    {
        currentItem = _incoming.gameObject;
        currentItem.SendMessage("Relocating");
    }
    public void CheckItemObsExt()
    {
        // Every child of itemRoot must have an Item component.
        foreach(Transform child in itemRoot)
        {
            child.GetComponent<Item>().CheckIfExtObs();
        }
    }
    public IEnumerator PlayPlacementAnimation(Transform _transform)
    {
        if (_transform != null)
        { 
            // Drives only the mesh's y from vertDrop over 1/placementSpeed seconds of unscaled
            // time, which is 0.5 seconds at the default of 2. It then sets y to exactly 0.
            for(float i = 0; i < 1; i+= Time.unscaledDeltaTime * placementSpeed)
            {
                Vector3 pos = _transform.position;
                pos.y = vertDrop.Evaluate(i);
                _transform.position = pos;
                yield return null;
            }
            Vector3 posFinal = _transform.position;
            posFinal.y = 0;
            _transform.position = posFinal;
        }
    }

}
