/*
 * Ten seconds after Start, turns off gravity on the assigned Rigidbody and makes it kinematic, so
 * physics stops moving it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChickenFreeze : MonoBehaviour {
    public Rigidbody rb;

	// Use this for initialization
	void Start () {
        StartCoroutine("Freeze");
	}

    public IEnumerator Freeze() {
        yield return new WaitForSeconds(10);
        rb.useGravity = false;
        rb.isKinematic = true;
    }
}
