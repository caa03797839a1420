using UnityEngine;

public class WindowBlocker : MonoBehaviour
{

    public MeshRenderer mr;
    public GameObject wall;

    //On trigger enter, turn on the mesh renderer for transparent wall
    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 12)
        {
            wall = other.gameObject;
            mr.enabled = true;

            wall.GetComponent<WallOwner>().windowBlocked = this;
        }
    }

    public void UnBlockWindow()
    {
        mr.enabled = false;
    }
}
