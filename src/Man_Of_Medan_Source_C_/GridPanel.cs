/*
 * Stands for one grid cell. It holds links to its neighbour cells, flags for what occupies it, and
 * the room it belongs to. When raycast detection is off, it reports mouse hover to its
 * GridController. While a DragBox trigger overlaps it, it shows its preview floor and joins the
 * current zone room's roomGrid; on exit it leaves that list unless Global.zone.protectRoom is set.
 * Furniture placement is counted as a flag plus an overflow counter, and editor gizmos show the
 * cell's state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


public class GridPanel : MonoBehaviour
{
    public GridController root;
    public int gridID;
    public GameObject detectionCube;
    public Property property;
    /// <summary>
    /// Filled by GridController.SetNeighbor in the order left, up, right, down; a null entry means
    /// no cell on that side.
    /// </summary>
    public GridPanel[] nextTo;
    public HeatPipe heatPipe;

    [HideInInspector]
    public GameObject tempDataHolder;
    public GameObject previewFloor;
    public bool occupied;
    public bool roomed;
    public bool doored;
    public bool itemed;
    public bool furnitured;
    /// <summary>
    /// Counts placements beyond the first; the first one only sets furnitured.
    /// </summary>
    public int additionalFurnituredCount;
    public List<Item> itemsRelated;
    public Room room;
    public WallOwner[] walls = new WallOwner[4];

    private void OnMouseEnter()
    {
        if (!root.useRaycastGridDetection)
        {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                root.SetGrid(this);
            }
        }
    }

    /// <summary>
    /// Clears whatever cell is current, not only this one, and does so even while the controller is
    /// blocked.
    /// </summary>
    private void OnMouseExit()
    {
        if (!root.useRaycastGridDetection)
        {
            if (root.currentGrid != null)
            {
                root.currentGrid = null;
            }
        }

    }

    /// <summary>
    /// Returns true at the first neighbour slot not found in _list, so a null slot counts as an
    /// edge unless _list holds null. For example, slots A, B, null, C with _list {A, B, C} give
    /// true. An empty nextTo gives false.
    /// </summary>
    public bool IsEdge(List<GridPanel> _list)
    {
        var _res = false;

        for (int i = 0; i < nextTo.Length; i++)
        {
            if (_list.Contains(nextTo[i]))
            {
                continue;
            }
            else
            {
                return true;
            }
        }

        return _res;
    }

    /// <summary>
    /// Returns false if any slot is null and true if all slots are filled or the array has no
    /// slots.
    /// </summary>
    public bool HasNextTo()
    {
        var _res = true;
        for (int i = 0; i < nextTo.Length; i++)
        {
            if (nextTo[i] == null)
            {
                return false;
            }
        }

        return _res;
    }
    /// <summary>
    /// Two adds give furnitured=true with a count of 1; two removes then drop the count to 0 and
    /// then clear furnitured.
    /// </summary>
    public void AddFurniturePlaced()
    {
        if (furnitured)
        {
            additionalFurnituredCount++;
        }
        else if (!furnitured)
        {
            furnitured = true;
        }
    }

    public void RemoveFurniturePlaced()
    {
        if (furnitured)
        {
            if (additionalFurnituredCount != 0)
            {
                additionalFurnituredCount--;
            }
            else if (additionalFurnituredCount == 0)
            {
                furnitured = false;
            }
        }
        else if (!furnitured)
        {
            Debug.Log("Requested RemoveFuniture bool but it was already false");
        }
    }

    /// <summary>
    /// Resets only room and furniture state; occupied, doored, itemed and itemsRelated keep their
    /// values.
    /// </summary>
    public void ClearRoomRoomParameters()
    {
        roomed = false;
        furnitured = false;
        room = null;
        additionalFurnituredCount = 0;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("DragBox"))
        {
            previewFloor.SetActive(true);
            // Reads Global.zone.currentRoom here without a null check, and needs it to carry a
            // Room component.
            Global.zone.currentRoom.GetComponent<Room>().roomGrid.Add(this);
        }
    }


    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("DragBox"))
        {
            previewFloor.SetActive(false);
            // With protectRoom set, leaving the drag box hides the preview but keeps this cell in
            // roomGrid.
            if (!Global.zone.protectRoom)
            {
                if (Global.zone.currentRoom != null && Global.zone.currentRoom.GetComponent<Room>().roomGrid.Contains(this))
                {
                    Global.zone.currentRoom.GetComponent<Room>().roomGrid.Remove(this);
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        if (!roomed)
        {
            Gizmos.color = Color.grey;
        }
        else if (roomed)
        {
            Gizmos.color = Color.green;
        }


        Gizmos.DrawCube(transform.position, new Vector3(1, 0, 1));

        // Later colour assignments win, so a cell that is both doored and furnitured draws
        // magenta; an itemed cell then draws a red bar in the same place.
        if (furnitured || doored)
        {
            if (furnitured)
            {
                Gizmos.color = Color.blue;
            }
            if (doored)
            {
                Gizmos.color = Color.magenta;
            }
            Gizmos.DrawCube(transform.position, new Vector3(0.1f, 5, 0.1f));
        }

        if (itemed)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawCube(transform.position, new Vector3(0.1f, 5, 0.1f));
        }
    }

}
