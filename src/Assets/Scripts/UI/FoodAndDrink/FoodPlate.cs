/*
 * EatCo sinks childToDelete at 0.2 units per second for about one second of frames, a drop of
 * roughly 0.2 units, then destroys it after one more frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FoodPlate : MonoBehaviour
{
    public GameObject childToDelete;
    const float amount = 0.2f;

    public IEnumerator EatCo()
    {

        for (float i = 0f; i < 1f; i += Time.deltaTime)
        {
            Vector3 pos = childToDelete.transform.position;
            pos.y -= Time.deltaTime * amount;
            childToDelete.transform.position = pos;
            yield return null;
        }
        yield return null;
        Destroy(childToDelete.gameObject);
        yield return null;
    }
}
