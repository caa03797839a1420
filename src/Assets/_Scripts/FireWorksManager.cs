/*
 * Fires the fireworks: PlayFireWork restarts a coroutine that plays each particle system in turn,
 * with a launch sound when both are set and a random pause after each.
 */
using System.Collections;
using UnityEngine;

public class FireWorksManager : MonoBehaviour
{
	public ParticleSystem[] fireWorks;
	public AudioSource speaker;
	public AudioClip launchSound;

	public int rounds = 3;
	public float minDelay = 0.2f;
	public float maxDelay = 0.6f;

	IEnumerator fireWorkCo;

	[ContextMenu("PlayFireWork")]
	public void PlayFireWork()
	{
		if (fireWorkCo != null)
		{
			StopCoroutine(fireWorkCo);
		}
		fireWorkCo = FireWorkCo();
		StartCoroutine(fireWorkCo);
	}

	public IEnumerator FireWorkCo()
	{
		// Defaults of 3 rounds over 4 systems give 12 launches, each followed by a 0.2 to 0.6 s
		// pause.
		for (int r = 0; r < rounds; r++)
		{
			for (int i = 0; i < fireWorks.Length; i++)
			{
				fireWorks[i].Play();
				if (speaker != null && launchSound != null)
				{
					speaker.PlayOneShot(launchSound);
				}
				yield return new WaitForSeconds(Random.Range(minDelay, maxDelay));
			}
		}
		fireWorkCo = null;
	}
}
