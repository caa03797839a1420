/*
 * Caps the frame rate at 60 on start when limitToSixty is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplayer : MonoBehaviour {
	public bool limitToSixty = true;

	void Start () 
	{ 
		if(limitToSixty){Application.targetFrameRate = 60;}
	}
}
