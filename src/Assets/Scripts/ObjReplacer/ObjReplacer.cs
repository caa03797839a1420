/*
 * Editor context-menu tool that swaps every child for a new copy of replaceObj with the same
 * position, rotation and local scale. It also randomises the start frame and speed of any
 * MeshAnimator on the copy.
 */
using FSG.MeshAnimator;
using UnityEngine;

public class ObjReplacer : MonoBehaviour
{
    public GameObject replaceObj;
    public int startingFrameOffset = 30;
    public float speedVariation = 0.1f;

    [ContextMenu("Replace Object")]
    public void Replace()
    {
        // Children are walked from last to first. Each copy is appended after the existing
        // children and the old child is destroyed, so lower indices never shift.
        for (var i = transform.childCount - 1; i > -1; i--)
        {
            var child = transform.GetChild(i);
            var newChild = Instantiate(replaceObj, child.position, child.rotation, transform);
            newChild.transform.localScale = child.localScale;

            var meshAnim = newChild.GetComponent<MeshAnimator>();
            if (meshAnim != null)
            {
                meshAnim.currentFrame = Random.Range(0, startingFrameOffset);
                meshAnim.speed += Random.Range(-speedVariation, speedVariation);
            }
            DestroyImmediate(child.gameObject);
        }
    }
}
