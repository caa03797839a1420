/*
 * Editor tool: Correct copies the local position and rotation of the four path points from the
 * reference door onto each child Door that is not the reference.
 */
using UnityEngine;

public class DoorCorrector : MonoBehaviour
{
    public Door from;

    [ContextMenu("Correct")]
    public void Correct()
    {
        foreach (Transform t in transform)
        {
            if (t.GetComponent<Door>() != from)
            {
                Door d = t.GetComponent<Door>();
                TransferPosRot(from.entryPoint, d.entryPoint);
                TransferPosRot(from.entryExitPoint, d.entryExitPoint);
                TransferPosRot(from.exitPoint, d.exitPoint);
                TransferPosRot(from.exitExitPoint, d.exitExitPoint);
            }
        }
    }

    private void TransferPosRot(Transform _from,Transform _to)
    {
        _to.localPosition = _from.localPosition;
        _to.localRotation = _from.localRotation;
    }
}
