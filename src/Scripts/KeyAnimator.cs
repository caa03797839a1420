using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>This script is for messing with the "Speed" variable
/// in an animator, at random points. Used to move around the arrow
/// key input sign</summary>
public class KeyAnimator : MonoBehaviour {
    public Animator anim;

    public void Awake() {
        StartCoroutine("Thread");
    }

    public IEnumerator Thread() {
        while (true) {
            // Randomly get a speed to set it to
            float rand = Random.Range(0f, 3f);

            // Lerp it there to make it nice
            float starting = anim.GetFloat("Speed");

            // Blends from the current Speed to the new target over about one second. The line
            // after the loop sets the exact target, since i stops short of 1.
            for (float i=0; i<1; i += Time.deltaTime * 1) {
                float current = Mathf.Lerp(starting, rand, i);
                anim.SetFloat("Speed", current);

                yield return null;
            }

            anim.SetFloat("Speed", rand);


            float randWait = Random.Range(4f, 12f);
            yield return new WaitForSeconds(randWait);
            yield return null;
        }
    }
}
