/*
 * Turns the two hand trails on, and on turn-off leaves them in the world briefly before hiding
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Action_Magic : MonoBehaviour
{
	public TrailRenderer leftHandTrail;
	public TrailRenderer rightHandTrail;
	public ParticleSystemController magicBase;
	public AudioClip[] magicSound;

	public void TurnTrailerOn()
	{
		leftHandTrail.enabled = true;
		rightHandTrail.enabled = true;
	}

	public void TurnTrailerOff()
	{
		StartCoroutine("Stop");
	}

	/// <summary>
	/// Detaches both trails so they stop following the hands, waits 1.1 s, then disables them and
	/// puts them back under their parents at their saved local positions.
	/// </summary>
	private IEnumerator Stop()
	{
		Transform rightParent = rightHandTrail.transform.parent;
		Vector3 rPos = rightHandTrail.transform.localPosition;
		rightHandTrail.transform.SetParent(null);
		Transform leftParent = leftHandTrail.transform.parent;
		Vector3 lPos = leftHandTrail.transform.localPosition;
		leftHandTrail.transform.SetParent(null);

		yield return new WaitForSeconds(1.1f);

		leftHandTrail.enabled = false;
		rightHandTrail.enabled = false;
		leftHandTrail.transform.SetParent(leftParent);
		leftHandTrail.transform.localPosition = lPos;
		rightHandTrail.transform.SetParent(rightParent);
		rightHandTrail.transform.localPosition = rPos;
	}
}
