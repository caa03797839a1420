/*
 * Animates a box with three spinning rolls and a handle. On Awake it loops an idle spin, and Play
 * stops that loop and runs one play spin. PlayCo does not restart Idle itself, so the rolls stay
 * still once it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class gdBox : MonoBehaviour {
	public Transform[] roll;
	public Animator handle;
	public float spinSpeed;

	void Awake() {
		StartCoroutine("Idle");
	}

	public void Play() {
		// StopAllCoroutines also cancels an earlier PlayCo, so calling Play again restarts the
		// sequence from the beginning.
		StopAllCoroutines();
		StartCoroutine("PlayCo");
	}

	/// <summary>
	/// Waits one frame plus 1.5 s, triggers the handle, waits 1 s more, then spins all three rolls
	/// for 4 s at spinSpeed degrees per second.
	/// </summary>
	public IEnumerator PlayCo() {
		yield return null;
		yield return new WaitForSeconds(1.5f);
		handle.SetTrigger("Play");

		yield return new WaitForSeconds(1f);

		for (float i = 0; i < 4f; i+= Time.deltaTime) {
			roll[0].Rotate(Vector3.right * spinSpeed * Time.deltaTime);
			roll[1].Rotate(Vector3.right * spinSpeed * Time.deltaTime);
			roll[2].Rotate(Vector3.right * spinSpeed * Time.deltaTime);
			yield return null;
		}

	}

	/// <summary>
	/// Staggers the rolls: after 3 s, roll 0 spins alone for 1–2 s, then rolls 0 and 1 for 1–2 s,
	/// then all three for 4 s. The coroutine then starts itself again.
	/// </summary>
	public IEnumerator Idle() {
		yield return new WaitForSeconds(3f);

		float rand = Random.Range(1f,2f);
		for (float i = 0; i < rand; i+= Time.deltaTime) {
			roll[0].Rotate(Vector3.right * spinSpeed * Time.deltaTime);
			yield return null;
		}

		rand = Random.Range(1f,2f);
		for (float i = 0; i < rand; i+= Time.deltaTime) {
			roll[0].Rotate(Vector3.right * spinSpeed * Time.deltaTime);
			roll[1].Rotate(Vector3.right * spinSpeed * Time.deltaTime);
			yield return null;
		}
		for (float i = 0; i < 4f; i+= Time.deltaTime) {
			roll[0].Rotate(Vector3.right * spinSpeed * Time.deltaTime);
			roll[1].Rotate(Vector3.right * spinSpeed * Time.deltaTime);
			roll[2].Rotate(Vector3.right * spinSpeed * Time.deltaTime);
			yield return null;
		}

		StartCoroutine("Idle");

	}
}
