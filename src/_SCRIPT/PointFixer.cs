/*
 * An editor context-menu tool that moves each direct child onto the nearest NavMesh point within 5
 * units.
 */
using UnityEngine;
using UnityEngine.AI;

public class PointFixer : MonoBehaviour
{

    [ContextMenu("FixPoints")]
    public void FixPointsWork()
    {
        Debug.Log("Fixing Points");
        foreach (Transform point in transform)
        {
            NavMeshHit hit;

            // Children with no NavMesh point within range stay where they are.
            if (NavMesh.SamplePosition(point.position, out hit, 5, NavMesh.AllAreas))
            {
                point.position = hit.position;
            }

        }
    }
}
