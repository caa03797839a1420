/*
 * Registers the clock with the global controller the first time it is placed. It unregisters it on
 * destruction only if the item was paid for.
 */
using UnityEngine;

public class StandingClock : MonoBehaviour 
{
    private bool added;

    public void ItemPlaced()
    {
        // The added flag stops repeat placements of the same clock, such as after relocation, from
        // registering it again.
        if (added == false)
        {
            Global.controller.AddClock ();
            added = true;
        }
    }

    public void ItemDestroyed()
    {
        if (GetComponent<Item>().paid == true)
        {
            Global.controller.RemoveClock();
        }
    }
}
