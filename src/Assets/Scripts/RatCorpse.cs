/*
 * Plays a rat's death. Deploy pushes the ragdoll bodies outward, emits blood particles and starts
 * Thread. Thread grows the blood decal along curve, waits 5 seconds, freezes and sinks the bodies,
 * then detaches the blood and hands it to Global.dirt before destroying the corpse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RatCorpse : MonoBehaviour
{
	public Rigidbody[] bodies;
	public ParticleSystem fx;
	public Transform bloodTransform;
	public AnimationCurve curve;
	
	public void Deploy()
	{
		for(int i = 0; i < bodies.Length; ++i) {
			bodies[i].AddExplosionForce(200.0f,transform.position,10.0f);
		}
		fx.Emit(40);
		StartCoroutine("Thread");
	}
	
	public IEnumerator Thread()
	{
		yield return null;
		
		// A rate of 0.4 makes the growth last about 2.5 seconds.
		for(float i = 0.0f; i < 1.0f; i += Time.deltaTime * 0.4f)
		{
			bloodTransform.localScale = Vector3.one * curve.Evaluate(i);
			yield return null;
		}
		
		bloodTransform.localScale = Vector3.one * curve.Evaluate(1.0f);
		
		yield return new WaitForSeconds(5.0f);
		
		for(int i = 0; i < bodies.Length; ++i) {
			bodies[i].useGravity = false;
			bodies[i].isKinematic = true;
			bodies[i].GetComponent<MeshCollider>().enabled = false;
		}
		
		for(float i = 0.0f; i < 1.0f; i += Time.deltaTime)
		{
			// The yield sits inside the body loop, so each frame moves one body, and with three
			// bodies the sink takes about three seconds.
			for(int j = 0; j < bodies.Length; ++j) {
				bodies[j].transform.position += Vector3.down * Time.deltaTime;
				yield return null;
			}
		}
		
		// Unparented first so the blood decal survives when the corpse is destroyed.
		bloodTransform.SetParent(null);
		Global.dirt.AddDirtPriority(bloodTransform.gameObject);
		yield return null;
		Destroy(gameObject);
		
	}
}
