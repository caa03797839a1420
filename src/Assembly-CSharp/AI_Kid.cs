/*
 * Plays a spawned kid's caught animation. After about two seconds it slides the kid along its
 * forward axis by the chosen curve for about a second, then sends the kid out of the tavern.
 */
using UnityEngine;
using System.Collections;

public class AI_Kid : MonoBehaviour {
	public Animator anim;
	public AnimationCurve kidOnePos;
	public AnimationCurve kidTwoPos;
	public bool isKidOne = true;

	public void Initialize () {
		StartCoroutine ("AnimatePos");
	}

	public IEnumerator AnimatePos () {
		if (isKidOne) {
			anim.SetTrigger ("Caught_1");
		} else if (!isKidOne) {
			anim.SetTrigger ("Caught_2");
		}
		yield return null;
		yield return new WaitForSeconds (2f);
		yield return null;

		anim.SetBool ("ToIdle", true);
		AnimationCurve pos = null;
		if (isKidOne) { pos = kidOnePos; } else if (!isKidOne) { pos = kidTwoPos; }
		Vector3 startPos = transform.position;
		for (float i = 0; i < 1f; i += Time.deltaTime) {
			transform.position = startPos + (transform.forward * pos.Evaluate (i));
			yield return null;
		}

		// The loop ends before i reaches 1, so this applies the curve's end value exactly.
		transform.position = startPos + (transform.forward * pos.Evaluate (1f));

		yield return null;

		StartCoroutine (GetComponent<Navigate> ().LeaveTavern(true));
	}
}
