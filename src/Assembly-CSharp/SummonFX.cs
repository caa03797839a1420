/*
 * Runs the summon as one coroutine that needs no end call and exposes its phase in state. SummonCo
 * puts dragonObj at startingHeight, shows summonCircle and plays summonSound for a second. It then
 * raises the dragon to hoverHeight over about a second, roars and hovers for hoverTime. Finally it
 * hides the circle, flies the dragon to endHeight, hides it and sets state to Ready.
 */
using System.Collections;
using UnityEngine;

//Arcane study FX: a summoning circle calls up a dragon that hovers, roars and flies off.
//Runs by itself once started, the caller waits until state is back to Ready.
public class SummonFX : MonoBehaviour
{
	public SwordDropFX.FXState state;

	public GameObject summonCircle;
	public GameObject dragonObj;

	public AudioSource speaker;
	public AudioClip summonSound;
	public AudioClip roarSound;

	public float startingHeight = -4f;
	public float hoverHeight = 3f;
	public float endHeight = 40f;
	public float hoverTime = 4f;

	[ContextMenu("SummonNow")]
	public void SummonNow()
	{
		StartCoroutine(SummonCo());
	}

	public IEnumerator SummonCo()
	{
		state = SwordDropFX.FXState.MidSequence;

		// Only y is replaced, so the dragon keeps its own local x and z; with the defaults it
		// starts at -4, hovers at 3 and leaves at 40.
		Vector3 startingPos = dragonObj.transform.localPosition;
		startingPos.y = startingHeight;
		Vector3 hoverPos = startingPos;
		hoverPos.y = hoverHeight;
		Vector3 endPos = startingPos;
		endPos.y = endHeight;

		dragonObj.SetActive(false);
		dragonObj.transform.localPosition = startingPos;

		if (summonCircle != null)
		{
			summonCircle.SetActive(true);
		}
		if (speaker != null && summonSound != null)
		{
			speaker.PlayOneShot(summonSound);
		}
		yield return new WaitForSeconds(1f);

		// Rise
		dragonObj.SetActive(true);
		for (float i = 0; i < 1; i += Time.deltaTime)
		{
			dragonObj.transform.localPosition = Vector3.Lerp(startingPos, hoverPos, i);
			yield return null;
		}
		dragonObj.transform.localPosition = hoverPos;

		if (speaker != null && roarSound != null)
		{
			speaker.PlayOneShot(roarSound);
		}
		yield return new WaitForSeconds(hoverTime);

		// --------------------------------------
		// Ending, fly off

		state = SwordDropFX.FXState.Ending;
		if (summonCircle != null)
		{
			summonCircle.SetActive(false);
		}
		// Half-size steps, so the fly-off takes about two seconds against the one-second rise.
		for (float i = 0; i < 1; i += Time.deltaTime * 0.5f)
		{
			dragonObj.transform.localPosition = Vector3.Lerp(hoverPos, endPos, i);
			yield return null;
		}
		dragonObj.SetActive(false);
		dragonObj.transform.localPosition = startingPos;

		state = SwordDropFX.FXState.Ready;
	}
}
