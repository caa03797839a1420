/*
 * Loops forever from Awake: sets the Animator's "Speed" float to a random value from 0 to 4, then
 * holds it for 4 to 12 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Candle : MonoBehaviour {
    public Animator anim;

    public void Awake() {
        StartCoroutine("Thread");
    }

    public IEnumerator Thread() {
        while (true) {
            float rand = Random.Range(0f, 4f);
            anim.SetFloat("Speed", rand);

            float wait = Random.Range(4f, 12f);
            yield return new WaitForSeconds(wait);
            yield return null;
        }
    }
}
