/*
 * Opens and closes the counter door animator for AI characters, and keeps a list of the AI inside
 * the counter.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopCounter : MonoBehaviour
{
    public Animator anim;

    private AIController lastOpener;
    public Transform guestPoint;
    public List<AIController> aiInsideCounter = new List<AIController>();

    public void OpenDoor(AIController _opener)
    {
        lastOpener = _opener;
        anim.SetBool("DoorOpen", true);
    }
    /// <summary>
    /// Only the AI that opened the door last can close it, so one that opened earlier cannot shut
    /// it on the next.
    /// </summary>
    public void CloseDoor(AIController _opener)
    {
        if (lastOpener == _opener)
        {
            anim.SetBool("DoorOpen", false);
        }
    }

    /// <summary>
    /// Walks the list backwards so RemoveAt does not shift entries that have not been checked yet;
    /// destroyed Unity objects also compare equal to null.
    /// </summary>
    public void CheckInsideAI()
    {
        for (int i = aiInsideCounter.Count - 1; i > -1; i--)
        {
            if (aiInsideCounter[i] == null)
            {
                aiInsideCounter.RemoveAt(i);
            }
        }
    }

}
