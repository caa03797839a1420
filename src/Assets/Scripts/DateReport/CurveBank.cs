/*
 * Publishes a shared AnimationCurve for rotation lerps through Global.curve.
 */
using UnityEngine;

public class CurveBank : MonoBehaviour {
	public AnimationCurve rotationLerpCurve;
 
	void Awake ()
	{
		Global.curve = this; // Refer after Awake.
	}
}
