/*
 * Holds a bar's staff post, mug pools and a queue of pending drink orders.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bar : MonoBehaviour
{
    public AIController posted;
    public Transform standPoint;
    public List<Mug> mugs = new List<Mug>();
    public List<Mug> mugsAvail = new List<Mug>();
    public List<ItemProxy> drinkOrderQueue = new List<ItemProxy>();

    public bool relocating;

    /// <summary>
    /// Queues each order only once; repeat requests are ignored.
    /// </summary>
    public void RequestDrink(ItemProxy _ref)
    {
        if (!drinkOrderQueue.Contains(_ref))
        {
            drinkOrderQueue.Add(_ref);
        }
    }

    /// <summary>
    /// Destroys the objects of every mug in both lists, skipping null entries, then empties both
    /// lists. Destroy is deferred to the end of the frame.
    /// </summary>
    public void FlushMugs()
    {
        for (int i = mugs.Count - 1; i > -1; i--)
        {
            if(mugs[i] != null)
            {
                Destroy(mugs[i].gameObject);
            }
        }
        for (int i = mugsAvail.Count - 1; i > -1; i--)
        {
            if (mugsAvail[i] != null)
            {
                Destroy(mugsAvail[i].gameObject);
            }
        }
        mugs.Clear();
        mugsAvail.Clear();
    }
}
