/*
 * Keeps the podium in the shared staff podium queue while it stands placed, and takes it out when
 * it is destroyed or picked up for relocation.
 */
using UnityEngine;

public class StaffPodium : MonoBehaviour 
{
    public bool relocating;

    public void ItemPlaced()
    {
        Global.objectNavigation.staffPodiumQueue.Add(this);
        relocating = false;
    }

    public void ItemDestroyed()
    {
        if (Global.objectNavigation.staffPodiumQueue.Contains(this))
        {
            Global.objectNavigation.staffPodiumQueue.Remove(this);
        }
    }

    /// <summary>
    /// Marks the podium as being moved and takes it out of the queue. ItemPlaced adds it back and
    /// clears the flag.
    /// </summary>
    public void Interupt()
    {
        relocating = true;

        if (Global.objectNavigation.staffPodiumQueue.Contains(this))
        {
            Global.objectNavigation.staffPodiumQueue.Remove(this);
        }
    }
}
