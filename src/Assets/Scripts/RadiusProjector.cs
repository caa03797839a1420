/*
 * Spins a Projector about its forward axis after sizing it from a radius; StartRotations loops
 * forever, so it runs until stopped or until the object is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RadiusProjector : MonoBehaviour
{
	IEnumerator RotationCo;
	public float size = 9.0f;
	
	void Awake()
	{
		ShowProjection();
	}
	
	public IEnumerator StartRotations(float _size)
	{
		transform.localEulerAngles = new Vector3(90.0f,0.0f,0.0f);
		Projector proj = GetComponent<Projector>();
		// Scaled down slightly from the radius, so a size of 10 gives an orthographic size of 9.5.
		proj.orthographicSize = _size * 0.95f; //radius
		yield return null;
		proj.enabled = true;
		while(true)
		{
			transform.Rotate(Vector3.forward * Time.deltaTime * 2000.0f);
			yield return null;
		}
	}
	
	public void ShowProjection()
	{
	}
	
	public void HideProjection()
	{
	}
}
