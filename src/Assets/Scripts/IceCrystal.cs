/*
 * Spins pivot forever, turning it speed degrees every frame from Start.
 */
using UnityEngine;
using System.Collections;

public class IceCrystal : MonoBehaviour{
	public Transform pivot;
	public float speed = 4;
	void Start(){
		StartCoroutine(Thread());
	}

	public IEnumerator Thread(){
		while(true){
			// Space.Self default: rotation uses pivot's local up axis.
			pivot.Rotate(Vector3.up * speed);
			yield return null;
		}
	}
}
