/*
 * Scrolls the flame material's bump map offset through a grid of 4 rows by 8 columns, rows from
 * 0.75 down to 0. That is 32 steps of 0.035 seconds, about 1.1 seconds per loop, repeated forever.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireHaze : MonoBehaviour
{
    public Material flame;
    void Start()
    {
        StartCoroutine("Animate");
    }
    public IEnumerator Animate()
    {
        while (true)
        {
            for (float h = 0.75f; h >= 0; h -= 0.25f)
            {
                for (float i = 0; i < 1f; i += 0.125f)
                {
                    flame.SetTextureOffset("_BumpMap", new Vector2(i, h));
                    yield return new WaitForSeconds(0.035f);
                }
            }


        }

    }
}
