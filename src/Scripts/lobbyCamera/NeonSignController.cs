using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>This script just randomly fluctuates the closed sign's
/// neon to make it look like its lighting up and down.
/// Basic emission</summary>
public class NeonSignController : MonoBehaviour {
    public Color onColor;
    public Color offColor;

    public Material flickerMat;

    // Use this for initialization
    void Start() {
        StartCoroutine("FlickerCo");
    }

    public IEnumerator FlickerCo() {
        yield return null;

        while (true) {
            // Flicker between 12 to 19 times (run another coroutine of this for other signs)
            int rand = Random.Range(12, 20);
            for (int i=0; i<rand; i++) {
                // Every renderer sharing this material changes colour along with it.
                flickerMat.color = offColor;
                yield return null;

                // Using Realtime cause this won't work offline if we're not actively changing TimeScale.
                float time = Random.Range(0f, 0.2f);
                // Each off or on phase lasts up to 0.2 seconds, plus the frame yielded just before
                // it.
                yield return new WaitForSecondsRealtime(time);

                flickerMat.color = onColor;
                yield return null;

                time = Random.Range(0f, 0.2f);
                yield return new WaitForSecondsRealtime(time);
            }
            yield return null;

            // Off for a bit longer
            flickerMat.color = offColor;

            // The sign stays off for 0 to 7 seconds before the next burst.
            float wait = Random.Range(0f, 7f);
            yield return new WaitForSecondsRealtime(wait);
        }
    }
}
