/*
 * Per-decal state: its grime type, the AI assigned to clean it, and the grid panel beneath it,
 * found by a short downward raycast. ReturnToDirtList makes it claimable again.
 */
using UnityEngine;

public class DirtController : MonoBehaviour
{
    public enum Type { Dust,Vomit, RatBlood, Mess }
    public AIController assigned;
    public GridPanel nearestGP;
    public Type type;

    public void ReturnToDirtList()
    {
        // Re-listing comes before clearing assigned, and both are needed for GetCleaningWork to
        // pick the item again.
        Global.dirt.AddDirtPriority(this.gameObject);
        assigned = null;
    }

    private GridPanel GetNearestGP()
    {
        GridPanel g = null;
        RaycastHit hit;
        // The ray starts 1 unit above the decal and reaches 2 units, so it only finds gridMask
        // panels within 1 unit above or below; otherwise the result is null.
        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 2, Global.grid.gridMask))
        {
            g = hit.transform.gameObject.GetComponent<GridPanel>();
        }
        return g;
    }

    public void SetNearestGP()
    {
        nearestGP = GetNearestGP(); 
    }
}
