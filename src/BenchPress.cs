/*
 * Weight bar and rest points for a bench press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BenchPress : MonoBehaviour
{
    public Transform weight;
    public Transform weightDef;
    public Transform laydownPoint;

    /// <summary>
    /// Must be run with StartCoroutine. Because i grows by twice the frame time, the glide lasts
    /// about half a second. The final line snaps the weight exactly into place, since the loop ends
    /// before reaching 1.
    /// </summary>
    public IEnumerator SmoothReturn()
    {
        Vector3 startPos = weight.position;
        for (float i = 0; i < 1; i += Time.deltaTime * 2)
        {
            weight.position = Vector3.Lerp(startPos, weightDef.position, i);
            yield return null;
        }
        weight.position = weightDef.position;
    }
}
