/*
 * Counts trigger overlaps into Global.zone.itemCollisionCount while zoning, and on exit decrements
 * it, never below zero.
 */
using UnityEngine;

public class GridItemDetector : MonoBehaviour
{

    public void OnTriggerEnter(Collider other)
    {
        if (Global.zone.zoning)
        {
            Global.zone.itemCollisionCount++;
        }
    }

    public void OnTriggerExit()
    {
        if (Global.zone.itemCollisionCount > 0)
        {
            Global.zone.itemCollisionCount--;
        }
    }
}
