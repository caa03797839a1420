/*
 * Runs the room-building flow on a panel grid. ZoneCo lets the player drag a rectangle of grid
 * panels. Next checks that rectangle and starts ErectWalls, which raises walls, charges gold and
 * waits for DoorSet to report a placed door. After that it builds one combined floor mesh and an
 * optional decal. A later Next call moves on to furniture placement and then to a path check that
 * completes the build. The shared state is currentRoom, currentZone, the doorSet and zoning flags,
 * and cubeGridSelector, whose position and scale hold the dragged rectangle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Awake writes this instance into Global.zone, so whichever instance wakes last becomes the one
/// that other code reaches.
/// </summary>
public class Zone : MonoBehaviour
{
    public GameObject mo;

    [Header("Animation")]
    public AnimationCurve wallCurve;
    public float wallAnimSpeed;

    /// <summary>
    /// Culling masks that are swapped onto uiCam by phase: uiZoneMask while dragging a zone,
    /// uiDoorMask while waiting for a door, and uiMask again once the door loop ends.
    /// </summary>
    public LayerMask uiMask;
    public LayerMask uiZoneMask;
    public LayerMask uiDoorMask;

    public Camera uiCam;
    /// <summary>
    /// Highlight quad that follows the hovered panel while zoning. Showing and hiding it also
    /// enables or blocks Global.grid's current panel.
    /// </summary>
    public Transform zoneQuad;
    /// <summary>
    /// Floor material recolored by SetEnabledColor and SetDisabledColor.
    /// </summary>
    public Material zoneFloorMat;
    public Color enabledZoneColor;
    public Color disabledZoneColor;

    /// <summary>
    /// Panel entries matched by index to Global.currentLevel.availableZones. Start activates them
    /// and stacks them into two columns.
    /// </summary>
    public GameObject[] zoneConfigs;

    /// <summary>
    /// Prefab for the box that spans the finished room. ErectWalls creates one under boxRoot for
    /// each room.
    /// </summary>
    public GameObject roomBoxObj;
    /// <summary>
    /// Parent of accepted rooms. FindRoomDoorVector searches only these rooms.
    /// </summary>
    public Transform roomRoot;
    /// <summary>
    /// Rooms under construction sit here until AcceptInternRooms moves the placed ones to roomRoot.
    /// </summary>
    public Transform internRoomRoot;

    public Transform boxRoot;

    /// <summary>
    /// Set to true once ErectWalls begins raising walls. Nothing in this class sets it back to
    /// false.
    /// </summary>
    public bool protectRoom = false;

    /// <summary>
    /// The room being built. Its children are the wall pieces made by BuildWallModules, and
    /// BuildRoomCo, ReDoorCo and DoorSet all iterate over them.
    /// </summary>
    public Transform currentRoom;
    public Transform roomSuspendRoot;
    public Transform sharedWallRoot;
    public Transform sharedIntWallRoot;

    [HideInInspector]
    public bool doorSet;

    /// <summary>
    /// Config for the room type being built. It supplies the walls, column, floor, decal, minimum
    /// size, price and room name.
    /// </summary>
    public ZoneConfig currentZone;

    /// <summary>
    /// True while ZoneCo's loop runs. BuildRoomCo clears it, which ends that loop at its next
    /// check.
    /// </summary>
    public bool zoning;
    public bool dooring;

    /// <summary>
    /// Panel that was under the cursor when the drag started. It is null when no drag is active,
    /// which stops the drag update branch.
    /// </summary>
    GridPanel dragStartGrid = null;
    /// <summary>
    /// Its position is the centre of the dragged rectangle. Its x and z scale are the distances
    /// between the outermost panel centres, for example 4 for three panels two units apart; (scale
    /// + 2) / 2 turns that back into a panel count.
    /// </summary>
    public Transform cubeGridSelector;

    public Transform canvasTransform;

    /// <summary>
    /// Reset to zero at each drag start. Any positive value marks the selection red and disables
    /// the proceed button.
    /// </summary>
    public int itemCollisionCount = 0;

    [HideInInspector]
    public GameObject previewDoor = null;

    public TMP_Text canvasText;
    public TMP_Text canvasNameText;

    /// <summary>
    /// Layer that the off-grid drag linecast hits to find where the cursor points.
    /// </summary>
    public LayerMask zeroHeightLayer;

    /// <summary>
    /// Centre of the previous drag rectangle. The drag sound plays only when the new centre differs
    /// from it.
    /// </summary>
    Vector3 lastMidPoint;
    /// <summary>
    /// Prefab instantiated once for each new zone in ZoneCo.
    /// </summary>
    public GameObject roomObj;

    /// <summary>
    /// Sets both _EmissionColor and _Color so the floor's glow and its base color match.
    /// </summary>
    public void SetDisabledColor()
    {
        zoneFloorMat.SetColor("_EmissionColor", disabledZoneColor);
        zoneFloorMat.SetColor("_Color", disabledZoneColor);
    }

    public void SetEnabledColor()
    {
        zoneFloorMat.SetColor("_EmissionColor", enabledZoneColor);
        zoneFloorMat.SetColor("_Color", enabledZoneColor);
    }

    /// <summary>
    /// Registers the singleton before any Start runs, so other scripts can reach Global.zone from
    /// their own Start.
    /// </summary>
    void Awake()
    {
        Global.zone = this;
        Global.zone.SetEnabledColor();
    }

    /// <summary>
    /// Returns the world position of the door of the first room in roomRoot with the given type. It
    /// returns Vector3.zero when no room matches, which callers cannot tell apart from a door at
    /// the origin.
    /// </summary>
    public Vector3 FindRoomDoorVector(Room.RoomType _type)
    {
        Vector3 vector = Vector3.zero;

        foreach(Transform room in Global.zone.roomRoot)
        {
            if (room.GetComponent<Room>().type == _type)
            {
                vector = room.GetComponent<Room>().door.transform.position;
                break;
            }
        }

        return vector;
    }

    /// <summary>
    /// Hides the zone quad and lays out the zone buttons that this level allows.
    /// </summary>
    void Start()
    {

        HideZoneQuad();

        // Separate running counts for the two columns. Each enabled entry moves its own column's
        // next slot down.
        int aPortionAnchorNumber = 0;
        int dPortionAnchorNumber = 0;
        for (int i = 0; i < zoneConfigs.Length; i++)
        {
            // Assumes that availableZones has at least as many entries as zoneConfigs, because it
            // is indexed in step with it.
            zoneConfigs[i].SetActive(Global.currentLevel.availableZones[i]);
            if (zoneConfigs[i].GetComponent<ZoneConfig>().panelLine == 0)
            {
                if(Global.currentLevel.availableZones[i])
                {
                    aPortionAnchorNumber++;
                }
                // Example: the first enabled column-0 entry lands at y -33 and the second at y
                // -66. A disabled entry reuses the previous slot, but it is inactive.
                zoneConfigs[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -33 * aPortionAnchorNumber);
            }
            if (zoneConfigs[i].GetComponent<ZoneConfig>().panelLine == 1)
            {
                if(Global.currentLevel.availableZones[i])
                {
                    dPortionAnchorNumber++;
                }
                // Column-1 entries use the same stepping at x 363.
                zoneConfigs[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(363, -33 * dPortionAnchorNumber);
            }
        }
    }

    /// <summary>
    /// Hides the quad and blocks the current grid panel together, so the highlight and grid
    /// interaction stay in step.
    /// </summary>
    public void HideZoneQuad()
    {
        zoneQuad.gameObject.SetActive(false);
        Global.grid.BlockCurrentGrid();
    }

    public void ShowZoneQuad()
    {
        zoneQuad.gameObject.SetActive(true);
        Global.grid.EnableCurrentGrid();
    }

    /// <summary>
    /// Moves each placed room out of internRoomRoot and into roomRoot. Unplaced rooms stay where
    /// they are.
    /// </summary>
    public void AcceptInternRooms()
    {
        // Copies the children into a list first, because SetParent changes internRoomRoot's child
        // list during the loop.
        foreach (Transform room in internRoomRoot.Cast<Transform>().ToList())
        {
            Room checkRoom = room.GetComponent<Room>();
            if (checkRoom != null && checkRoom.placed)
            {
                room.SetParent(roomRoot);
                Global.deskDirector.AddRoomBox(checkRoom.roomBox);
                // Tavern value is recalculated once for every room moved.
                Global.tavern.CalculateTavernValue();
            }
        }
    }

    /// <summary>
    /// Needs a currentRoom with a Room component whose roomGrid already holds the selected panels,
    /// and a cubeGridSelector that still holds the checked rectangle.
    /// </summary>
    public IEnumerator ErectWalls()
    {
        Room cRoom = currentRoom.GetComponent<Room>();
        // The scale is captured before the two-frame wait and before the selector is reset further
        // down.
        cRoom.buildCubeScale = cubeGridSelector.localScale;

        yield return null;

        yield return null;

        HideZoneQuad();

        // Marks the room as protected from this point on.
        protectRoom = true;

        cRoom.centralPos = cubeGridSelector.position;
        GameObject box = Instantiate(roomBoxObj, cubeGridSelector.position, Quaternion.identity, boxRoot);
        cRoom.roomBox = box.GetComponent<Roombox>();

        GameObject roomBox = box;

        box.GetComponent<Roombox>().rootRoom = currentRoom.GetComponent<Room>();
        cRoom.rootConfig = currentZone;

        // The selector scale spans panel centres, so adding two units on x and z covers the outer
        // half-panel on each side. Example: a 4 by 6 selector gives a box of 6 by 2 by 8.
        roomBox.transform.localScale = cubeGridSelector.localScale + new Vector3(2, 1, 2);

        // The original centre and scale are kept here because the selector is parked and reset
        // below, and BuildWallModules needs them.
        Vector3 gSPos = cubeGridSelector.position;
        Vector3 gSScale = cubeGridSelector.localScale;

        cubeGridSelector.position = Global.defaultVector;

        // boxScale and gridCubeScale are read before the scale is reset to one; swapping these
        // lines would store Vector3.one.
        cRoom.boxScale = cubeGridSelector.localScale;
        cRoom.gridCubeScale = cubeGridSelector.localScale;

        cubeGridSelector.localScale = Vector3.one;

        canvasNameText.text = string.Empty;
        canvasText.text = string.Empty;

        // BuildRoomCo clears zoning, which ends ZoneCo's loop before door placement starts.
        BuildWallModules(gSPos, gSScale);
        yield return StartCoroutine(BuildRoomCo());

        Global.blueprint.SetButtonAvail(true, false, false, false, false);

        uiCam.cullingMask = uiDoorMask;

        Global.tooltip.ShowSmartHelp("Place a door for this room");

        Global.uiSound.PlayZoneBuildSound();
        yield return null;

        // Example: 12 panels at a perBlockPrice of 10 subtracts 120 gold shown at the room centre
        // and adds 120 to this month's construction spend.
        int charge = currentZone.perBlockPrice * currentRoom.GetComponent<Room>().roomGrid.Count;
        Global.money.AddGold(-charge, currentRoom.GetComponent<Room>().centralPos);
        Global.policy.thisMonth.construction += charge;

        canvasNameText.text = "Place Door";
        canvasText.text = string.Empty;
        Vector3 offPos = currentRoom.GetComponent<Room>().centralPos;
        // Keeps the "Place Door" label over the room centre until DoorSet runs or currentRoom is
        // destroyed.
        while (!doorSet && currentRoom != null)
        {
            canvasTransform.position = Global.controller.WorldToScreen(offPos);
            yield return null;
        }

        uiCam.cullingMask = uiMask;

        // The floor is built only after the door loop exits, so a cancelled room never gets one.
        if (currentZone != null && currentZone.zoneFloor != null)
        {
            cRoom.zoneFloorArr = new GameObject[cRoom.roomGrid.Count];
            int index = 0;
            // One empty container receives a single combined mesh built from per-panel floor
            // pieces.
            GameObject zoneFloorCli = new GameObject();
            zoneFloorCli.transform.position = currentRoom.GetComponent<Room>().centralPos;
            zoneFloorCli.AddComponent<MeshFilter>();
            zoneFloorCli.transform.GetComponent<MeshFilter>().mesh = new Mesh();
            zoneFloorCli.AddComponent<MeshRenderer>();
            foreach (GridPanel grid in currentRoom.GetComponent<Room>().roomGrid)
            {
                GameObject zoneFloor = Instantiate(currentZone.zoneFloor, grid.transform.position, Quaternion.identity, zoneFloorCli.transform);
                Vector3 aPos = zoneFloor.transform.position;
                // Floor pieces are pinned to y 0 whatever height the panels have.
                aPos.y = 0;
                zoneFloor.transform.position = aPos;
                currentRoom.GetComponent<Room>().zoneFloorArr[index] = zoneFloor;
                index++;
            }

            MeshFilter[] zF = new MeshFilter[cRoom.zoneFloorArr.Length];

            for (int i = 0; i < cRoom.zoneFloorArr.Length; i++)
            {
                zF[i] = cRoom.zoneFloorArr[i].GetComponent<MeshFilter>();
            }

            CombineInstance[] combine = new CombineInstance[zF.Length];
            int i1 = 0;
            // Moving the container to the origin carries its children with it, so their
            // localToWorldMatrix values are baked relative to the origin. Moving it back to
            // centralPos later puts the combined mesh exactly over the panels.
            zoneFloorCli.transform.position = Vector3.zero;

            while (i1 < zF.Length)
            {
                combine[i1].mesh = zF[i1].sharedMesh;
                combine[i1].transform = zF[i1].transform.localToWorldMatrix;
                // The separate pieces are deactivated but kept in zoneFloorArr; only the combined
                // mesh is drawn.
                zF[i1].gameObject.SetActive(false);
                i1++;
            }

            zoneFloorCli.transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
            zoneFloorCli.GetComponent<MeshRenderer>().sharedMaterial = currentZone.zoneFloor.GetComponent<MeshRenderer>().sharedMaterial;
            zoneFloorCli.name = currentZone.zoneFloor.name;
            zoneFloorCli.transform.position = cRoom.centralPos;
            zoneFloorCli.SetActive(true);

            cRoom.zoneFloorCombined = zoneFloorCli;

            if (currentZone.floorDecal != null)
            {
                cRoom.floorDecal = Instantiate(currentZone.floorDecal, cRoom.centralPos, Quaternion.identity);
                if (currentZone.squareDecalRatio)
                {
                    // Decal scale is boxScale plus two on every axis. Example: boxScale (4,1,6)
                    // gives (6,3,8), and the square option widens the shorter side to give
                    // (8,3,8).
                    Vector3 scale = cRoom.boxScale + Vector3.one + Vector3.one;

                    if (scale.x > scale.z)
                    {
                        scale.z = scale.x;
                    }
                    else if (scale.x < scale.z)
                    {
                        scale.x = scale.z;
                    }
                    cRoom.floorDecal.transform.localScale = scale;
                }
                else if (!currentZone.squareDecalRatio)
                {
                    cRoom.floorDecal.transform.localScale = cRoom.boxScale + Vector3.one + Vector3.one;
                }
                cRoom.floorDecal.GetComponent<ThreeEyedGames.Decal>().LimitTo = zoneFloorCli;
            }

        }

    }



    /// <summary>
    /// Returns true if any furniture slot of the current zone allows multiple builds, and false
    /// when the zone has no furniture. canBuildMultiple must be at least as long as furniture.
    /// </summary>
    public bool HaveMultipleBuildableFurniture()
    {
        bool haveMulti = false;
        ZoneConfig c = currentZone;
        for (int i = 0; i < c.furniture.Length; i++)
        {
            if (c.canBuildMultiple[i])
            {
                haveMulti = true;
            }
        }

        return haveMulti;
    }

    /// <summary>
    /// First phase, before a door exists: the rectangle must pass the size check with the
    /// panel-count test, and the jurisdiction check, before walls go up. Second phase: it opens
    /// furniture placement, or runs the path check once the minimum furniture is placed.
    /// </summary>
    public void Next()
    {
        // Check whether if it has minimum required size
        if (!doorSet)
        {
            if (ZoneSizeCheck(true) && ZoneJurisdictionCheck())
            {
                StartCoroutine(ErectWalls());
            }
        }
        else if (doorSet)
        {
            if (!Global.blueprint.minimumFurniturePlaced)
            {
                canvasTransform.position = Global.offScreenPos;
                canvasText.text = string.Empty;
                canvasNameText.text = string.Empty;

                Global.blueprint.ShowFurniture();
                Global.blueprint.SetButtonAvail(true, false, true, false, false);
                Global.tooltip.ShowSmartHelp("Right click to rotate. Hold shift to place multiple furnitures with '+'");
            }
            else if (Global.blueprint.minimumFurniturePlaced && !Global.blueprint.pathCheckFailMsg.activeSelf)
            {
                StartCoroutine(AfterDoorSetPathCheck());
            }
        }
    }

    /// <summary>
    /// Hides any earlier failure message, waits for the blueprint's reachability check, then either
    /// completes the build or shows the failure message.
    /// </summary>
    public IEnumerator AfterDoorSetPathCheck()
    {
        Global.blueprint.pathCheckFailMsg.SetActive(false);
        yield return StartCoroutine(Global.blueprint.CheckRoomAccessInBuilding());

        if (Global.blueprint.rcs == Blueprint.RoomCheckStatus.HavePath)
        {
            if (Global.zone.currentRoom != null)
            {
                Global.blueprint.CompleteZoneBuild();
                Global.tooltip.HideSmartHelp();
            }
            else if (Global.zone.currentRoom == null)
            {
                Debug.Log("Hey something went wrong! Global.zone.currentRoom is missing");
            }
        }
        else if (Global.blueprint.rcs != Blueprint.RoomCheckStatus.HavePath)
        {
            Global.blueprint.pathCheckFailMsg.SetActive(true);
            Global.tooltip.HideSmartHelp();
        }
    }

    /// <summary>
    /// Places wall pieces on the outer edge of the room, using _pos and _scale to work out which
    /// side of the rectangle each edge panel lies on.
    /// </summary>
    void BuildWallModules(Vector3 _pos, Vector3 _scale)
    {
        Room zRoom = currentRoom.GetComponent<Room>();
        List<GridPanel> _edgeGrids = new List<GridPanel>();

        foreach(GridPanel grid in zRoom.roomGrid)
        {
            if(grid.IsEdge(zRoom.roomGrid))
            {
                _edgeGrids.Add(grid);
            }
        }

        // Panels already marked occupied are skipped, so running this again adds no duplicate
        // walls.
        foreach(GridPanel edgeGrid in _edgeGrids)
        {
            if(!edgeGrid.occupied)
            {
                Vector3 vectorDirectionFromCentral = edgeGrid.transform.position - _pos;
                float xHalfscale = (_scale.x / 2);
                float zHalfscale = (_scale.z / 2);
                // One random wall variant is picked for each panel and used for every side that
                // panel needs.
                int randomWall = Random.Range(0, currentZone.wall.Length);
                // Side indices follow nextTo: 0 is minus x, 1 is plus z, 2 is plus x, 3 is minus
                // z. Example: with a selector scale x of 4, a panel at +2 from the centre is on
                // the plus-x edge; a corner panel matches two sides and gets two walls.
                if (vectorDirectionFromCentral.x == xHalfscale)
                {
                    
                    if (edgeGrid.nextTo[2] != null)
                    {
                        if (edgeGrid.nextTo[2].roomed)
                        {
                            // When the neighbour already belongs to a room, the neighbour's
                            // opposite wall is shared and this panel is recorded as its second
                            // owner, instead of stacking a new wall on it.
                            edgeGrid.walls[2] = edgeGrid.nextTo[2].walls[0];
                            edgeGrid.nextTo[2].walls[0].SetSecondOwner(edgeGrid);
                        }
                        else if (!edgeGrid.nextTo[2].roomed)
                        {
                            GameObject _wall = Instantiate(Global.zone.currentZone.wall[randomWall], edgeGrid.transform.position + new Vector3(1, -0.1f, 0), Quaternion.Euler(new Vector3(0, 90, 0)), currentRoom);
                            _wall.GetComponent<WallOwner>().AddOwners(zRoom);
                            _wall.GetComponent<WallOwner>().alongX = true;
                            edgeGrid.walls[2] = _wall.GetComponent<WallOwner>();
                        }
                    }
                    else if(edgeGrid.nextTo[2] == null)
                    {
                        // A grid boundary with no neighbour gets a wall only on levels flagged
                        // hasNoOuterWall.
                        if (Global.currentLevel.hasNoOuterWall)
                        {
                            GameObject _wall = Instantiate(Global.zone.currentZone.wall[randomWall], edgeGrid.transform.position + new Vector3(1, -0.1f, 0), Quaternion.Euler(new Vector3(0, 90, 0)), currentRoom);
                            _wall.GetComponent<WallOwner>().AddOwners(zRoom);
                            _wall.GetComponent<WallOwner>().alongX = true;
                            edgeGrid.walls[2] = _wall.GetComponent<WallOwner>();
                        }
                    }
                }
                if (vectorDirectionFromCentral.x == -xHalfscale)
                {
                    
                    if (edgeGrid.nextTo[0] != null)
                    {
                        if (edgeGrid.nextTo[0].roomed)
                        {
                            edgeGrid.walls[0] = edgeGrid.nextTo[0].walls[2];
                            edgeGrid.nextTo[0].walls[2].SetSecondOwner(edgeGrid);
                        }
                        else if (!edgeGrid.nextTo[0].roomed)
                        {
                            GameObject _wall = Instantiate(Global.zone.currentZone.wall[randomWall], edgeGrid.transform.position + new Vector3(-1, -0.1f, 0), Quaternion.Euler(new Vector3(0, -90, 0)), currentRoom);
                            _wall.GetComponent<WallOwner>().AddOwners(zRoom);
                            _wall.GetComponent<WallOwner>().alongX = true;
                            edgeGrid.walls[0] = _wall.GetComponent<WallOwner>();
                        }
                    }
                    else if (edgeGrid.nextTo[0] == null)
                    {
                        if (Global.currentLevel.hasNoOuterWall)
                        {
                            GameObject _wall = Instantiate(Global.zone.currentZone.wall[randomWall], edgeGrid.transform.position + new Vector3(-1, -0.1f, 0), Quaternion.Euler(new Vector3(0, -90, 0)), currentRoom);
                            _wall.GetComponent<WallOwner>().AddOwners(zRoom);
                            _wall.GetComponent<WallOwner>().alongX = true;
                            edgeGrid.walls[0] = _wall.GetComponent<WallOwner>();
                        }
                    }
                }
                if (vectorDirectionFromCentral.z == -zHalfscale)
                {
                    
                    if (edgeGrid.nextTo[3] != null)
                    {
                        if (edgeGrid.nextTo[3].roomed)
                        {
                            edgeGrid.walls[3] = edgeGrid.nextTo[3].walls[1];
                            edgeGrid.nextTo[3].walls[1].SetSecondOwner(edgeGrid);
                        }
                        else if (!edgeGrid.nextTo[3].roomed)
                        {
                            GameObject _wall = Instantiate(Global.zone.currentZone.wall[randomWall], edgeGrid.transform.position + new Vector3(0, -0.1f, -1), Quaternion.Euler(new Vector3(0, 180, 0)), currentRoom);
                            _wall.GetComponent<WallOwner>().AddOwners(zRoom);
                            _wall.GetComponent<WallOwner>().alongX = false;
                            edgeGrid.walls[3] = _wall.GetComponent<WallOwner>();
                        }
                    }
                    else if (edgeGrid.nextTo[3] == null)
                    {
                        if (Global.currentLevel.hasNoOuterWall)
                        {
                            GameObject _wall = Instantiate(Global.zone.currentZone.wall[randomWall], edgeGrid.transform.position + new Vector3(0, -0.1f, -1), Quaternion.Euler(new Vector3(0, 180, 0)), currentRoom);
                            _wall.GetComponent<WallOwner>().AddOwners(zRoom);
                            _wall.GetComponent<WallOwner>().alongX = false;

                            edgeGrid.walls[3] = _wall.GetComponent<WallOwner>();
                        }
                    }
                }
                if (vectorDirectionFromCentral.z == zHalfscale)
                {

                    if (edgeGrid.nextTo[1] != null)
                    {
                        if (edgeGrid.nextTo[1].roomed)
                        {
                            edgeGrid.walls[1] = edgeGrid.nextTo[1].walls[3];
                            edgeGrid.nextTo[1].walls[3].SetSecondOwner(edgeGrid);
                        }
                        else if (!edgeGrid.nextTo[1].roomed)
                        {
                            GameObject _wall = Instantiate(Global.zone.currentZone.wall[randomWall], edgeGrid.transform.position + new Vector3(0, -0.1f, 1), Quaternion.Euler(new Vector3(0, 0, 0)), currentRoom);
                            _wall.GetComponent<WallOwner>().AddOwners(zRoom);
                            _wall.GetComponent<WallOwner>().alongX = false;

                            edgeGrid.walls[1] = _wall.GetComponent<WallOwner>();
                        }
                    }
                    else if (edgeGrid.nextTo[1] == null)
                    {
                        if (Global.currentLevel.hasNoOuterWall)
                        {
                            GameObject _wall = Instantiate(Global.zone.currentZone.wall[randomWall], edgeGrid.transform.position + new Vector3(0, -0.1f, 1), Quaternion.Euler(new Vector3(0, 0, 0)), currentRoom);
                            _wall.GetComponent<WallOwner>().AddOwners(zRoom);
                            _wall.GetComponent<WallOwner>().alongX = false;

                            edgeGrid.walls[1] = _wall.GetComponent<WallOwner>();
                        }
                    }
                }

                // Marked occupied even when no wall was placed on it.
                edgeGrid.occupied = true;
            }

            
        }
        zRoom.PlayWallAnimation();
    }

    /// <summary>
    /// Adds a column to each wall piece, then reveals the walls and switches them into
    /// door-placement mode over the following frames.
    /// </summary>
    public IEnumerator BuildRoomCo()
    {
        zoning = false;

        foreach (Transform box in currentRoom)
        {
            // The column is placed one unit along the wall's own right direction, at the wall's
            // end.
            GameObject go = Instantiate(currentZone.column, box.position + box.TransformDirection(Vector3.right), box.rotation);
            RaycastHit hit;
            // The column stays but its renderer is switched off if, within five units below, it
            // finds a collider tagged BuildingWall.
            if(Physics.Raycast(go.transform.position + Vector3.down, Vector3.down, out hit, 5) && hit.transform.CompareTag("BuildingWall"))
            {
                go.GetComponent<MeshRenderer>().enabled = false;
            }

            go.transform.SetParent(box);
        }


        // The walls are revealed only after two frames.
        yield return null;
        yield return null;

        foreach (Transform box in currentRoom)
        {

            Global.pFX.ItemPlace(box.position + Vector3.up);
            box.GetComponent<MeshRenderer>().enabled = true;
        }

        yield return null;

        foreach (Transform box in currentRoom)
        {
            // Every wall piece needs a DetectionCube, which DoorSet later destroys; this switches
            // each one into door-setting mode.
            box.GetComponent<BoxCollider>().center = new Vector3(0, 1, 0);
            box.GetComponent<DetectionCube>().isDoorSetting = true;

        }
    }


    /// <summary>
    /// Removes the current door and puts the room back into door placement, then waits until
    /// DoorSet runs again.
    /// </summary>
    public IEnumerator ReDoorCo()
    {
        Global.blueprint.SetButtonAvail(true, false, false, false, false);

        yield return null;

        uiCam.cullingMask = uiDoorMask;

        doorSet = false;
        Room cr = currentRoom.GetComponent<Room>();
        int cCount = cr.door.transform.childCount;
        // Assumes the door's last child is its pillar.
        Transform pillar = cr.door.transform.GetChild(cCount - 1);
        if (cr.roomDoorGrid != null)
        {
            cr.roomDoorGrid.doored = false;
        }
        cr.innerRoomDoorGrid.doored = false;
        // The pillar is detached first, because destroying the door one frame later would
        // otherwise destroy the pillar with it.
        pillar.SetParent(null);
        yield return null;
        Destroy(currentRoom.GetComponent<Room>().door.gameObject);
        yield return null;

        foreach (Transform box in currentRoom)
        {
            box.GetComponent<BoxCollider>().center = new Vector3(0, 1, 0);
            // Adds back the DetectionCube that DoorSet destroyed, rebuilt from the wall's own
            // renderer and obstacle object.
            DetectionCube dc = box.gameObject.AddComponent<DetectionCube>();
            dc.mesh = box.GetComponent<MeshRenderer>();
            dc.gridLayer = Global.grid.gridMask;
            dc.isDoorSetting = true;
            dc.obs = box.GetComponent<WallOwner>().obs;
            if(!dc.obs.activeSelf)
            {
                dc.obs.SetActive(true);
            }
            // A wall piece that was deactivated is shown again and takes the pillar. If several
            // are inactive, the pillar ends on the last one.
            if (!box.gameObject.activeSelf)
            {
                box.gameObject.SetActive(true);
                box.GetComponent<MeshRenderer>().enabled = true;
                pillar.SetParent(box);
            }
        }

        yield return null;

        canvasNameText.text = "Place Door";
        canvasText.text = string.Empty;
        Vector3 offPos = currentRoom.GetComponent<Room>().centralPos;
        while (!doorSet && currentRoom != null)
        {
            canvasTransform.position = Global.controller.WorldToScreen(offPos);
            yield return null;
        }

        canvasNameText.text = string.Empty;

    }

    /// <summary>
    /// Called once a door is placed. It marks both door panels, takes the walls out of door mode
    /// and moves the flow forward.
    /// </summary>
    public void DoorSet()
    {
        Room cr = currentRoom.GetComponent<Room>();

        cr.innerRoomDoorGrid.doored = true;
        if (cr.roomDoorGrid != null)
        {
            currentRoom.GetComponent<Room>().roomDoorGrid.doored = true;
        }

        previewDoor = null;

        foreach (Transform box in currentRoom)
        {
            // Only Wall-tagged children are handled. Without any of them doorSet stays false and
            // the waiting loops keep running.
            if (box.CompareTag("Wall"))
            {
                box.GetComponent<DetectionCube>().isDoorSetting = false;
                // The collider centre drops from y 1, used while choosing a door, to y -3.
                box.GetComponent<BoxCollider>().center = new Vector3(0, -3, 0);
                Destroy(box.GetComponent<DetectionCube>());
                doorSet = true;
            }
        }

        // On the first placement it calls Next, which sees doorSet true and opens furniture. Later
        // placements, after ReDoorCo, go straight back to furniture placement.
        if (!currentRoom.GetComponent<Room>().firstTimeDoorPlaced)
        {
            Global.blueprint.SetButtonAvail(true, false, false, false, true);
            currentRoom.GetComponent<Room>().firstTimeDoorPlaced = true;

            Next();
        }
        else if (currentRoom.GetComponent<Room>().firstTimeDoorPlaced)
        {
            currentRoom.GetComponent<Room>().firstTimeDoorPlaced = true;
            Global.blueprint.RunPlaceFurnitureCo();
        }
        

    }

    #region Rezoning Draw Block
    /// <summary>
    /// Creates a new room and runs the drag-to-size loop until BuildRoomCo clears zoning.
    /// </summary>
    public IEnumerator ZoneCo()
    {
        zoning = true;

        uiCam.cullingMask = uiZoneMask;

        Global.blueprint.SetButtonAvail(true, false, false, false, false);
        Global.tooltip.ShowSmartHelp("Set zone size by dragging over an area");
        ShowZoneQuad();

        GameObject newRoom = Instantiate(roomObj, Vector3.zero, Quaternion.identity);

        // The new room starts under internRoomRoot until AcceptInternRooms accepts it.
        newRoom.transform.SetParent(internRoomRoot);

        // The Room component is added one frame after the object is created; currentRoom is not
        // set before then.
        yield return null;

        newRoom.name = currentZone.roomName;
        newRoom.AddComponent<Room>();
        currentRoom = newRoom.transform;


        yield return null;

        yield return null;

        /// Start zone setting controller

        Global.zone.itemCollisionCount = 0;
        Global.controller.RequestPsuedoPause();
        // The loop checks press, hold and release in turn on every pass.
        while (zoning)
        {
            canvasTransform.position = Global.controller.WorldToScreen(cubeGridSelector.position);


            if (Global.grid.currentGrid != null)
            {
                if (!zoneQuad.gameObject.activeSelf)
                {
                    zoneQuad.gameObject.SetActive(true);
                }

                zoneQuad.position = Global.grid.currentGrid.transform.position;
            }
            else if (Global.grid.currentGrid == null)
            {
                if (zoneQuad.gameObject.activeSelf)
                {
                    zoneQuad.gameObject.SetActive(false);
                }
            }

            // Pressing over a panel resets the collision count, parks the selector and records the
            // start panel.
            if (Input.GetButtonDown("Fire1") && Global.grid.currentGrid != null)
            {
                itemCollisionCount = 0;

                Global.tooltip.ShowSmartHelp("Set zone size by dragging over an area");

                cubeGridSelector.transform.position = Global.defaultVector;

                dragStartGrid = Global.grid.currentGrid;

                Global.blueprint.SetButtonAvail(true, false, false, false, false);

                canvasTransform.position = Global.controller.WorldToScreen(cubeGridSelector.position);
            }

            // Only a drag that started on a panel is handled.
            if (Input.GetButton("Fire1") && !Input.GetButtonUp("Fire1") && dragStartGrid != null)
            {
                bool shouldSetRed = true;

                if (Global.grid.currentGrid != null)
                {
                    // Example: start panel at x 0 and current panel at x 4 give a midpoint of 2
                    // and an xScale of 4, which reads as (4 + 2) / 2 = 3 panels wide.
                    Vector3 midPoint = (dragStartGrid.transform.position + Global.grid.currentGrid.transform.position) / 2;

                    // firstDrag stays true only while the midpoint is unchanged, and only then
                    // does ZoneSizeCheck also compare the panel count.
                    bool firstDrag = true;
                    if (lastMidPoint != midPoint)
                    {
                        Global.uiSound.PlayZoneDragSound();
                        firstDrag = false;
                    }
                    
                    if(!object.Equals(lastMidPoint, midPoint))
                    {
                        lastMidPoint = midPoint;
                    }
                    
                    cubeGridSelector.position = midPoint;

                    float xScale = Mathf.Abs(midPoint.x - dragStartGrid.transform.position.x) * 2;
                    float zScale = Mathf.Abs(midPoint.z - dragStartGrid.transform.position.z) * 2;

                    cubeGridSelector.localScale = new Vector3(xScale, 1, zScale);

                    if (ZoneSizeCheck(firstDrag))
                    {
                        if (ZoneJurisdictionCheck())
                        {
                            shouldSetRed = false;
                        }
                        else if(!ZoneJurisdictionCheck())
                        {
                            shouldSetRed = true;
                        }
                    }
                    else if (!ZoneSizeCheck(firstDrag))
                    {
                        shouldSetRed = true;
                    }

                    if (itemCollisionCount > 0)
                    {
                        shouldSetRed = true;
                    }

                    // Shows the size as z panels by x panels.
                    canvasText.text = ((cubeGridSelector.localScale.z + 2) / 2).ToString("F0") + " X " + ((cubeGridSelector.localScale.x + 2) / 2).ToString("F0");

                    canvasNameText.text = currentZone.roomName;

                    canvasTransform.position = Global.controller.WorldToScreen(cubeGridSelector.position);


                }
                else if (Global.grid.currentGrid == null)
                {
                    // With the cursor off the grid, a line from camera depth 40 to 300 finds a
                    // point on zeroHeightLayer. If nothing is hit, the target stays at the origin.
                    RaycastHit hits;
                    Vector3 endPoint = Vector3.zero;

                    Vector3 start = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 40));
                    Vector3 end = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 300));
                    if(Physics.Linecast(start, end, out hits, zeroHeightLayer))
                    {
                        endPoint = hits.point;
                    }

                    GridPanel actualEndPoint = dragStartGrid;

                    // Walks neighbour links from the start panel toward the target, first along x
                    // and then along z. It stops at the first panel at or past the target, or at
                    // the grid's edge.
                    if(endPoint.x < dragStartGrid.transform.position.x)
                    {
                        while(actualEndPoint.nextTo[0] != null && actualEndPoint.transform.position.x > endPoint.x )
                        {
                            actualEndPoint = actualEndPoint.nextTo[0];
                        }
                    }
                    else if(endPoint.x > dragStartGrid.transform.position.x)
                    {
                        while (actualEndPoint.nextTo[2] != null && actualEndPoint.transform.position.x < endPoint.x)
                        {
                            actualEndPoint = actualEndPoint.nextTo[2];
                        }
                    }

                    if(endPoint.z < dragStartGrid.transform.position.z)
                    {
                        while(actualEndPoint.nextTo[3] != null && actualEndPoint.transform.position.z > endPoint.z )
                        {
                            actualEndPoint = actualEndPoint.nextTo[3];
                        }
                    }
                    else if(endPoint.z > dragStartGrid.transform.position.z)
                    {
                        while (actualEndPoint.nextTo[1] != null && actualEndPoint.transform.position.z < endPoint.z)
                        {
                            actualEndPoint = actualEndPoint.nextTo[1];
                        }
                    }

                    Vector3 midPoint = (dragStartGrid.transform.position + actualEndPoint.transform.position) / 2;

                    if (lastMidPoint != midPoint)
                    {
                        Global.uiSound.PlayZoneDragSound();
                    }
                    
                    if(!object.Equals(lastMidPoint, midPoint))
                    {
                        lastMidPoint = midPoint;
                    }
                    
                    cubeGridSelector.position = midPoint;

                    float xScale = Mathf.Abs(midPoint.x - dragStartGrid.transform.position.x) * 2;
                    float zScale = Mathf.Abs(midPoint.z - dragStartGrid.transform.position.z) * 2;

                    cubeGridSelector.localScale = new Vector3(xScale, 1, zScale);

                    if (ZoneSizeCheck(false))
                    {
                        if (ZoneJurisdictionCheck())
                        {
                            shouldSetRed = false;
                        }
                        else if(!ZoneJurisdictionCheck())
                        {
                            shouldSetRed = true;
                        }
                    }
                    else if (!ZoneSizeCheck(false))
                    {
                        shouldSetRed = true;
                    }

                    if (itemCollisionCount > 0)
                    {
                        shouldSetRed = true;
                    }

                    canvasText.text = ((cubeGridSelector.localScale.z + 2) / 2).ToString("F0") + " X " + ((cubeGridSelector.localScale.x + 2) / 2).ToString("F0");
                    canvasNameText.text = currentZone.roomName;

                    canvasTransform.position = Global.controller.WorldToScreen(cubeGridSelector.position);
                }

                // Red marks an invalid rectangle and blue marks a valid one, after size, overlap
                // and item collision checks.
                if (shouldSetRed)
                {
                    currentRoom.GetComponent<Room>().SetRed();
                }
                else if(!shouldSetRed)
                {
                    currentRoom.GetComponent<Room>().SetBlue();
                }

                // A real-time wait, unaffected by Time.timeScale, spaces out the drag updates.
                yield return new WaitForSecondsRealtime(0.01f);

            }

            // On release it re-checks with the panel-count test and enables the proceed button
            // only when every check passes.
            if (Input.GetButtonUp("Fire1"))
            {
                dragStartGrid = null;

                if (ZoneSizeCheck(true))
                {
                    if (ZoneJurisdictionCheck())
                    {
                        currentRoom.GetComponent<Room>().SetBlue();
                        Global.tooltip.ShowSmartHelp("Click 'NEXT' to proceed");
                        Global.blueprint.SetButtonAvail(true, false, false, false, true);
                    }
                    else if(!ZoneJurisdictionCheck())
                    {
                        currentRoom.GetComponent<Room>().SetRed();
                        Global.blueprint.SetButtonAvail(true, false, false, false, false);
                    }
                }
                else if (!ZoneSizeCheck(true))
                {
                    currentRoom.GetComponent<Room>().SetRed();
                    Global.blueprint.SetButtonAvail(true, false, false, false, false);
                }

                if (itemCollisionCount > 0)
                {
                    currentRoom.GetComponent<Room>().SetRed();
                    Global.blueprint.SetButtonAvail(true, false, false, false, false);
                }

                // roomVert comes from the x axis and roomHori from the z axis. Example: a scale of
                // (4,1,6) gives 3 and 4.
                currentRoom.GetComponent<Room>().roomVert = (int)((cubeGridSelector.localScale.x + 2) / 2);
                currentRoom.GetComponent<Room>().roomHori = (int)((cubeGridSelector.localScale.z + 2) / 2);

                canvasText.text = ((cubeGridSelector.localScale.z + 2) / 2).ToString("F0") + " X " + ((cubeGridSelector.localScale.x + 2) / 2).ToString("F0");

                canvasTransform.position = Global.controller.WorldToScreen(cubeGridSelector.position);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Converts the selector scale to panel counts and tests the minimum area and the minimum short
    /// side. With checkTot set, the count must also equal the room's roomGrid.Count.
    /// </summary>
    bool ZoneSizeCheck(bool checkTot)
    {
        bool isAble = true;
        float cScaleX = ((cubeGridSelector.localScale.x + 2) / 2);
        float cScaleZ = ((cubeGridSelector.localScale.z + 2) / 2);

        float minSq = currentZone.minRoomSize.x * currentZone.minRoomSize.y;


        // Example: minRoomSize (3,4) needs an area of 12. A 4 by 3 selection passes, while 2 by 6
        // has the same area but fails below because its short side 2 is under 3.
        if (cScaleX * cScaleZ < minSq)
        {
            isAble = false;
        }

        if (isAble)
        {
            float refMin = currentZone.minRoomSize.x;

            if (currentZone.minRoomSize.y < refMin)
            {
                refMin = currentZone.minRoomSize.y;
            }

            float refcMin = cScaleX;

            if (refcMin > cScaleZ)
            {
                refcMin = cScaleZ;
            }

            if (refcMin < refMin)
            {
                isAble = false;
            }
        }

        // Panel-count test: a 3 by 4 selection passes only when roomGrid holds exactly 12 panels.
        if (checkTot)
        {
            int tot = (int)(cScaleX*cScaleZ);
            if (tot != currentRoom.GetComponent<Room>().roomGrid.Count)
            {
                isAble = false;
            }
        }

        return isAble;
    }

    /// <summary>
    /// Fails if any selected panel already belongs to a room or holds a door. An empty roomGrid
    /// passes.
    /// </summary>
    bool ZoneJurisdictionCheck()
    {
        bool isAble = true;

        foreach(GridPanel gp in currentRoom.GetComponent<Room>().roomGrid)
        {
            if(gp.roomed)
            {
                isAble = false;
                break;
            }
            if (gp.doored)
            {
                isAble = false;
                break;
            }
        }

        return isAble;
    }
    #endregion

}
