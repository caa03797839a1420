/*
 * Settles a thrown physics object and then removes it. Thread waits a second, polls until the
 * rigidbody sleeps, freezes it and turns off both box colliders. After another 20 seconds it sinks
 * the object until it is below -10 and destroys it.
 */
using UnityEngine;
using System.Collections;

public class ThrownMops : MonoBehaviour {
	
	public BoxCollider boxC1;
	public BoxCollider boxC2;
	
	public IEnumerator Thread () {
		yield return null;
		yield return new WaitForSeconds (1f);
		
		Rigidbody rb = GetComponent<Rigidbody>();
				
		// Polled every second frame; a body that never goes to sleep keeps the coroutine waiting
		// here.
		while (!rb.IsSleeping()) {
			yield return null;
			yield return null;
		}
		
		rb.isKinematic = true;
		rb.useGravity = false;
		yield return null;
		boxC1.enabled = false;
		boxC2.enabled = false;
		yield return null;
		
		yield return new WaitForSeconds (20f);
		
		float startingHeight = transform.position.y;
		
		// Sinks at one unit per second, so an object resting at y 2 takes about 12 seconds to pass
		// -10.
		for (float i = startingHeight; i > -10f; i -= Time.deltaTime* 1f){
			
			Vector3 pos = transform.position;
			pos.y = i;
			transform.position = pos;
			yield return null;
		}
		
		yield return null;
		Destroy(gameObject);
	}
	
}
