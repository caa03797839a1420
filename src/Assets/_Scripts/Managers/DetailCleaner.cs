/*
 * Run from the inspector context menu, Clean destroys each child of rootClean that lies at least
 * 97.27 units along x, or 108 units along z, from this object. Both loops walk backward, so
 * deleting a child does not shift the indices still to be visited.
 */
using UnityEngine;

public class DetailCleaner : MonoBehaviour
{
    public Transform rootClean;

    [ContextMenu("Clean)")]
    public void Clean()
    {
        //delete details than engulf own squares
        for (int i = rootClean.childCount; i > 0; i--) {
            float d = Mathf.Abs(rootClean.GetChild(i - 1).position.x - transform.position.x);

            if (d >= (97.27)) {
                DestroyImmediate(rootClean.GetChild(i - 1).gameObject);
            }
        }

        for (int i = rootClean.childCount; i > 0; i--) {
            float d = Mathf.Abs(rootClean.GetChild(i - 1).position.z - transform.position.z);

            if (d >= (108f)) {
                DestroyImmediate(rootClean.GetChild(i - 1).gameObject);
            }
        }
    }
}
