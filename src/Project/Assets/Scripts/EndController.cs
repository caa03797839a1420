/*
 * Polls each frame until Space is pressed, then logs a line and ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndController : MonoBehaviour
{
    private void Start()
    {
        StartCoroutine("EndCo");
    }

    public IEnumerator EndCo()
    {
        yield return null;

        while (true)
        {
            // GetKeyDown is true only on the frame of the press, so it must be checked every frame
            // as here.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                break;
            }
            yield return null;
        }
        Debug.Log("Hey");
    }
}
