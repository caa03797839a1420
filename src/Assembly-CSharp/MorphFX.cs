/*
 * Runs the morph as one coroutine and exposes its phase in state. MorphCo shows poofFX, plays
 * morphSound and grows morphObj from zero to its own scale. It then waits frame by frame for
 * EndNow to set endSequence. After that it plays endSound, shrinks and hides morphObj, keeps
 * poofFX on one more second and sets state to Ready.
 */
using System.Collections;
using UnityEngine;

//Arcane study FX: the guest is morphed into a creature. The caller hides the guest's mesh,
//waits 'duration', then calls EndNow() and waits until state is back to Ready.
public class MorphFX : MonoBehaviour
{
	public SwordDropFX.FXState state;
	public float duration = 6f;

	public GameObject morphObj;
	public GameObject poofFX;

	public AudioSource speaker;
	public AudioClip morphSound;
	public AudioClip endSound;

	public float popSpeed = 4f;

	bool endSequence;

	[ContextMenu("MorphNow")]
	public void MorphNow()
	{
		StartCoroutine(MorphCo());
	}

	[ContextMenu("End - only call this to end")]
	public void EndNow()
	{
		endSequence = true;
	}

	public IEnumerator MorphCo()
	{
		state = SwordDropFX.FXState.MidSequence;
		// Reset here, so an EndNow made before this run starts is dropped rather than ending the
		// run at once.
		endSequence = false;

		if (poofFX != null)
		{
			poofFX.SetActive(true);
		}
		if (speaker != null && morphSound != null)
		{
			speaker.PlayOneShot(morphSound);
		}

		Vector3 baseScale = morphObj.transform.localScale;
		morphObj.transform.localScale = Vector3.zero;
		morphObj.SetActive(true);
		// Each frame i rises by deltaTime times popSpeed, so with popSpeed 4 the pop lasts about a
		// quarter second; the loop usually stops short of 1, so the exact scale is set after it.
		for (float i = 0; i < 1; i += Time.deltaTime * popSpeed)
		{
			morphObj.transform.localScale = baseScale * i;
			yield return null;
		}
		morphObj.transform.localScale = baseScale;

		if (poofFX != null)
		{
			poofFX.SetActive(false);
		}

		while (!endSequence)
		{
			yield return null;
		}

		// --------------------------------------
		// Ending

		state = SwordDropFX.FXState.Ending;
		if (poofFX != null)
		{
			poofFX.SetActive(true);
		}
		if (speaker != null && endSound != null)
		{
			speaker.PlayOneShot(endSound);
		}

		for (float i = 1; i > 0; i -= Time.deltaTime * popSpeed)
		{
			morphObj.transform.localScale = baseScale * i;
			yield return null;
		}
		morphObj.SetActive(false);
		morphObj.transform.localScale = baseScale;

		yield return new WaitForSeconds(1f);
		if (poofFX != null)
		{
			poofFX.SetActive(false);
		}

		state = SwordDropFX.FXState.Ready;
	}
}
