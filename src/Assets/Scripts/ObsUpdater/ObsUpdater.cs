/*
 * Editor context-menu migration. It replaces a NavMeshObstacle on this object with a child named
 * obs that carries a BoxCollider of the same size and centre plus a DynamicObstacle. That
 * DynamicObstacle then becomes the only entry in the Furniture's obs list.
 */
using Apex.WorldGeometry;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Serialization;

public class ObsUpdater : MonoBehaviour
{
    [ContextMenu("UpdateToNew")]
    public void Update()
    {
        var oldObs = this.GetComponent<NavMeshObstacle>();
        if (oldObs != null)
        {
            var newObsTransform = new GameObject();
            newObsTransform.transform.parent = transform;
            newObsTransform.transform.localPosition = Vector3.zero;
            newObsTransform.transform.localRotation = Quaternion.identity;
            newObsTransform.AddComponent<BoxCollider>();
            newObsTransform.AddComponent<DynamicObstacle>();

            GetComponent<Furniture>().obs.Clear();
            GetComponent<Furniture>().obs.Add(newObsTransform.GetComponent<DynamicObstacle>());

            newObsTransform.GetComponent<BoxCollider>().size = oldObs.size;
            newObsTransform.GetComponent<BoxCollider>().center = oldObs.center;
            newObsTransform.name = "obs";
            newObsTransform.layer = 8;
            // The old obstacle is destroyed only after its size and centre are copied. Once it is
            // gone, later calls find no NavMeshObstacle and do nothing.
            DestroyImmediate(oldObs);
        }
    }
}
