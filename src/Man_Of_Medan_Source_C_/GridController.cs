/*
 * Keeps track of which GridPanel is under the mouse pointer. It finds that panel either by a
 * camera raycast every frame or, when raycast detection is off, from the panels' own mouse enter
 * and exit events, and stores it in currentGrid. It also finds cells from a world position or from
 * the mouse, and registers itself as Global.grid in Awake. Several editor context-menu tools set
 * up the grid: SetGrids places quads on 2-unit cells over floor, SetNeighbor links the neighbours,
 * RemoveUnused deletes inactive cells that have no property, and the last two fill in counts and
 * back-references. The canSetGrid flag gates SetGrid, which is the only method here that assigns a
 * non-null currentGrid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GridController : MonoBehaviour
{
    /// <summary>
    /// When true, Update raycasts each frame to choose currentGrid; when false,
    /// GridPanel.OnMouseEnter and OnMouseExit set and clear it instead.
    /// </summary>
    public bool useRaycastGridDetection;
    public GameObject gridQuad;
    public Transform gridRoot;
    /// <summary>
    /// The four bounds are world X (startingX, endingX) and world Z (startingY, endingY); only
    /// SetGrids reads them.
    /// </summary>
    public float startingX;
    public float startingY;
    public float endingX;
    public float endingY;
    /// <summary>
    /// Layers that SetGrids raycasts down onto; a cell gets a quad only if this hits something
    /// below it.
    /// </summary>
    public LayerMask interior;
    /// <summary>
    /// Layers that hold the grid quads, hit by the mouse ray in Update and by the neighbour probes
    /// in SetNeighbor.
    /// </summary>
    public LayerMask gridMask;
    public GridPanel currentGrid;

    public Material enabledMat;
    public Material disabledMat;
    /// <summary>
    /// While false, SetGrid ignores every call, so currentGrid can only be cleared, not set.
    /// </summary>
    public bool canSetGrid = true;


    private void Awake()
    {
        Global.grid = this;
        // Needs an object tagged GridRoot in the scene, because .transform is read straight off
        // the lookup.
        gridRoot = GameObject.FindGameObjectWithTag("GridRoot").transform;
    }


    /// <summary>
    /// Pairs with EnableCurrentGrid: the hover is cleared and stays empty until EnableCurrentGrid
    /// is called, even if the pointer moves over cells.
    /// </summary>
    public void BlockCurrentGrid()
    {
        canSetGrid = false;
        currentGrid = null;
    }

    public void EnableCurrentGrid()
    {
        canSetGrid = true;
    }
    public void SetGrid(GridPanel _incoming)
    {
        if (canSetGrid)
        {
            currentGrid = _incoming;
        }
    }


    private void Update()
    {
        if (useRaycastGridDetection)
        {
            var _acceptFlow = true;

            // Each blocking UI state clears the hover and returns for this frame, so no raycast
            // runs while a menu, name entry, quick-panel wait or panel is open.
            if (Global.inGameMenu.menuIsOn)
            {
                currentGrid = null;
                _acceptFlow = false;
                return;
            }

            if (Global.tavern.nameSettingNow)
            {
                currentGrid = null;
                _acceptFlow = false;
                return;
            }

            if (Global.quickPanelController.waitingForV)
            {
                currentGrid = null;
                _acceptFlow = false;
                return;
            }

            if (Global.panel.somePanelIsOn)
            {
                currentGrid = null;
                _acceptFlow = false;
                return;
            }

            // Pointer over a UI element counts as not over the grid.
            if (EventSystem.current.IsPointerOverGameObject())
            {
                currentGrid = null;
                _acceptFlow = false;
                return;
            }


            if (_acceptFlow)
            {
                // The ray comes from the controller's antiJitterCam, not Camera.main, and reaches
                // 500 units.
                Ray ray = Global.controller.antiJitterCam.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out var hit, 500, gridMask))
                {
                    GridPanel _res = hit.transform.GetComponent<GridPanel>();
                    // A hit on something without a GridPanel leaves currentGrid as it was; only a
                    // full miss clears it.
                    if (_res != null && !EventSystem.current.IsPointerOverGameObject())
                    {
                        SetGrid(_res);
                    }
                }
                else
                {
                    currentGrid = null;
                }
            }
        }
    }

    /// <summary>
    /// Casts down 4 units from 2 units above _pos, so it finds a quad whose collider lies between
    /// _pos.y+2 and _pos.y-2; for example, _pos.y=0 searches y=2 down to y=-2. It uses
    /// Global.deskDirector.gridMask, not this controller's gridMask, and returns null on a miss or
    /// when the hit has no GridPanel.
    /// </summary>
    public GridPanel GetGridAtPosition(Vector3 _pos)
    {
        GridPanel _res = null;
        float checkDis = 4;
        if (Physics.Raycast(_pos + Vector3.up + Vector3.up, Vector3.down, out var hit, checkDis, Global.deskDirector.gridMask))
        {
            GridPanel _tempRes = hit.transform.gameObject.GetComponent<GridPanel>();
            if (_tempRes != null)
            {
                _res = _tempRes;
            }
            else if (_tempRes == null)
            {
                _res = null;
            }
        }

        return _res;
    }

    /// <summary>
    /// Casts a line through the mouse from 5 to 300 units in front of Camera.main against
    /// Global.zone.zeroHeightLayer and returns the hit point, or Vector3.zero when nothing is hit.
    /// </summary>
    public Vector3 GetGridVectorClosestToMouse()
    {
        RaycastHit hit;
        var resPos = Vector3.zero;

        Vector3 startPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 5));
        Vector3 endPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 300));

        if (Physics.Linecast(startPos, endPos, out hit, Global.zone.zeroHeightLayer))
        {
            resPos = hit.point;
        }

        return resPos;
    }


    /// <summary>
    /// Scans this transform's children, not gridRoot, and destroys inactive ones whose GridPanel
    /// has no property; each inactive child must carry a GridPanel.
    /// </summary>
    [ContextMenu("Remove Unused")]
    public void RemoveUnused()
    {
        // Destroying a child changes the list being enumerated, so the foreach breaks after each
        // removal and the scan restarts until a pass removes nothing.
        while (true)
        {
            bool foundAndRemoved = false;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf)
                {
                    if (child.GetComponent<GridPanel>().property == null)
                    {
                        DestroyImmediate(child.GetComponent<GridPanel>().gameObject);
                        foundAndRemoved = true;
                        break;
                    }
                }
            }

            if (!foundAndRemoved)
            {
                break;
            }
        }

    }

    /// <summary>
    /// Cell centres sit on odd offsets 2 units apart: with startingX=-10.4, Mathf.Round gives -10,
    /// so x runs -9, -7, -5, and so on while x &lt; endingX, and likewise for z. The number of
    /// quads placed is written to the Level component on the object tagged Level.
    /// </summary>
    [ContextMenu("SetGrids")]
    public void SetGrids()
    {
        int _gridCount = 0;
        float xStart = Mathf.Round(startingX) + 1;
        float zStart = Mathf.Round(startingY) + 1;
        for (float x = xStart; x < endingX; x += 2)
        {
            for (float z = zStart; z < endingY; z += 2)
            {
                // Casting from y=10 for 20 units finds floor anywhere between y=10 and y=-10.
                var startPozHgihCheck = new Vector3(x, 10f, z);
                var floorCheck = Physics.Raycast(startPozHgihCheck, Vector3.down, out _, 20, interior);
                if (floorCheck)
                {
                    Vector3 startPoz = startPozHgihCheck;
                    // The quad goes at a fixed height of 0.1, whatever height the floor hit was
                    // at.
                    startPoz.y = 0.1f;
                    var quad = Instantiate(gridQuad, startPoz, Quaternion.identity);
                    _gridCount++;
                    quad.GetComponent<GridPanel>().root = this;
                    quad.transform.SetParent(gridRoot);
                }
            }
        }

        var level = GameObject.FindGameObjectWithTag("Level").GetComponent<Level>();
        level.gridCount = _gridCount;
    }

    /// <summary>
    /// Physics raycasts skip colliders on inactive objects, so inactive cells are switched on for
    /// the probes and switched off again at the end.
    /// </summary>
    [ContextMenu("SetGridNeighbor")]
    public void SetNeighbor()
    {
        var _gridtomove = new List<GridPanel>();
        foreach (var _quad in gridRoot)
        {
            if (!(_quad as Transform).gameObject.activeSelf)
            {
                _gridtomove.Add((_quad as Transform).GetComponent<GridPanel>());
                (_quad as Transform).gameObject.SetActive(true);
            }
        }

        // Each probe starts 2 units to the side and 1 unit up, then casts 4 units down, covering
        // from 1 above to 3 below the cell's height.
        float _checkSize = 4;
        foreach (var _quad in gridRoot)
        {
            var _grid = (_quad as Transform).GetComponent<GridPanel>();
            // Slots are left, up, right and down (-X, +Z, +X, -Z); a slot stays null where no quad
            // was found, which GridPanel.HasNextTo reports as false.
            _grid.nextTo = new GridPanel[4];
            var _ref = _quad as Transform;

            if (Physics.Raycast(_ref.position + new Vector3(-2, 1, 0), Vector3.down, out RaycastHit _leftBlock, _checkSize, gridMask))
            {
                _grid.nextTo[0] = _leftBlock.transform.GetComponent<GridPanel>();
            }

            if (Physics.Raycast(_ref.position + new Vector3(0, 1, 2), Vector3.down, out RaycastHit _upBlock, _checkSize, gridMask))
            {
                _grid.nextTo[1] = _upBlock.transform.GetComponent<GridPanel>();
            }

            if (Physics.Raycast(_ref.position + new Vector3(2, 1, 0), Vector3.down, out RaycastHit _rightBlock, _checkSize, gridMask))
            {
                _grid.nextTo[2] = _rightBlock.transform.GetComponent<GridPanel>();
            }

            if (Physics.Raycast(_ref.position + new Vector3(0, 1, -2), Vector3.down, out RaycastHit _downBlock, _checkSize, gridMask))
            {
                _grid.nextTo[3] = _downBlock.transform.GetComponent<GridPanel>();
            }
        }

        // Only cells that were inactive before this method ran are deactivated again.
        foreach (var _grid in _gridtomove)
        {
            _grid.gameObject.SetActive(false);
        }
    }

    [ContextMenu("GetGridCount")]
    public void GetCount()
    {
        var level = GameObject.FindGameObjectWithTag("Level").GetComponent<Level>();
        // childCount counts direct children, inactive ones included.
        level.gridCount = gridRoot.childCount;
    }

    /// <summary>
    /// Points gridRoot back at this object and sets each child's root to this controller.
    /// </summary>
    [ContextMenu("SetRootForChild")]
    public void SetGridForChild()
    {
        gridRoot = transform;
        foreach (Transform child in transform)
        {
            child.GetComponent<GridPanel>().root = this;
        }

    }
}
