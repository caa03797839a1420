/*
 * Tracks which rooms share a wall and moves, rotates or removes the wall as that set changes. Null
 * entries left by destroyed rooms are pruned before the list is used. A wall with no owners is
 * hidden and then destroyed. A wall with one owner is parented to that room and turned to face it.
 * On destruction, the window blocker linked to this wall is told to hide its mesh.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;
using ThreeEyedGames;
using UnityEngine.Rendering;


public class WallOwner : MonoBehaviour
{
    /// <summary>
    /// Entries can become null when a room is destroyed, so each method that reads the list first
    /// removes nulls, iterating backwards so RemoveAt does not skip items.
    /// </summary>
    public List<Room> owners;
    public bool alongX;
    public WindowBlocker windowBlocked;
    public GameObject obs;

    public void SetSecondOwner(GridPanel _gp)
    {
        for (int i = owners.Count - 1; i >= 0; i--)
        {
            if (owners[i] == null)
                owners.RemoveAt(i);
        }

        AddOwners(Global.zone.currentRoom.GetComponent<Room>());

        // Walls already under sharedWallRoot stay there; any other wall moves under
        // sharedIntWallRoot.
        if (transform.parent != Global.zone.sharedWallRoot)
            transform.SetParent(Global.zone.sharedIntWallRoot);
    }


    public void CheckOwners (bool _andReturn)
    {
        for (int i = owners.Count - 1; i >= 0; i--)
        {
            if (owners[i] == null)
                owners.RemoveAt(i);
        }

        if (owners.Count == 0)
        {
            StartCoroutine(DestroyNextFrame());
        }

        if (_andReturn)
            ReturnToOwner();
        
    }

    public IEnumerator DestroyNextFrame()
    {
        // Turning off the obstacle, collider and renderer makes the wall vanish and stop blocking
        // navigation at once, while the object waits past the end of this frame and one more frame
        // before it is destroyed.
        GetComponent<NavMeshObstacle>().enabled = false;
        GetComponent<BoxCollider>().enabled = false;
        GetComponent<MeshRenderer>().enabled = false;
        yield return new WaitForEndOfFrame();
        yield return null;
        Destroy(gameObject);
    }

    public bool HasOneOwner()
    {
        for (int i = owners.Count - 1; i >= 0; i--)
        {
            if (owners[i] == null)
                owners.RemoveAt(i);
        }

        bool temp = false;

        if (owners.Count == 1)
            return true;

        return temp;
    }

    public void ReturnToOwner()
    {
        CheckOwners(false);

        if (owners.Count == 1)
        {
            transform.SetParent(owners[0].transform);

            // For example, with alongX set, a wall at x 3 and a room centre at x 5 gets -90
            // degrees. If the positions are equal, the rotation is left as it was.
            if (alongX)
            {
                if (transform.position.x < owners[0].centralPos.x)
                {
                    transform.localEulerAngles = new Vector3(0,-90,0);
                }
                else if (transform.position.x > owners[0].centralPos.x)
                {
                    transform.localEulerAngles = new Vector3(0,90,0);;
                }
            }
            else if (!alongX)
            {
                if (transform.position.z < owners[0].centralPos.z)
                {
                    transform.localEulerAngles = new Vector3(0,180,0);
                }
                else if (transform.position.z > owners[0].centralPos.z)
                {
                    transform.localEulerAngles = new Vector3(0,0,0);
                }
            }
        }

    }

    public void AddOwners (Room _r)
    {
        if(owners.Contains(_r))
        {
            Debug.Log("adding owner to room when it is already added");
        }
        else if (!owners.Contains(_r))
        {
            owners.Add(_r);
        }
    }
    public void RemoveOwner (Room _r)
    {
        if(!owners.Contains(_r))
        {
            Debug.Log("removing owner from room when it is not there");
        }
        else if (owners.Contains(_r))
        {
            owners.Remove(_r);
        }
    }

    public void OnDestroy ()
    {
        // Hides the transparent wall that WindowBlocker showed when this wall entered its trigger.
        if(windowBlocked != null)
        {
            windowBlocked.UnBlockWindow();
        }
    }
}
