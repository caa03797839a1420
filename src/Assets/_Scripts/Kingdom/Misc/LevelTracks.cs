/*
 * Registers itself globally and holds the level's music, ambient and rain clips with their
 * volumes. When playWaterDrop is set at Start, it also plays random drip sounds through
 * waterSpeaker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelTracks : MonoBehaviour
{
	[Header("Level Track")]
	public AudioClip[] tracks;

	[Header("Ambient Sound")]
	public bool fixedVolume = false;
	public AudioClip[] ambientTracks;

	[Header("Rain Sound")]
	public AudioClip[] rainTrack;

	[Header("Cave Water Drop Sound")]
	public bool playWaterDrop;
	public AudioClip[] waterSound;
	public AudioSource waterSpeaker;

	public float volume = 0.2f;
	public float rainVolume = 0.2f;

	private void Awake()
	{
		Global.levelTracks = this;
	}

	// Start is called before the first frame update
	void Start()
	{
		if (playWaterDrop)
		{
			StartCoroutine("WaterDropCo");
		}
	}

	public IEnumerator WaterDropCo()
	{
		while (true)
		{
			// Plays bursts of 4 to 7 drips, since the integer range excludes 8, spaced 0.2 to 3
			// seconds apart, then rests 7 to 20 seconds.
			int gap = Random.Range(4, 8);
			for (int i = 0; i < gap; i++)
			{
				float rand = Random.Range(0.2f, 3f);
				yield return new WaitForSeconds(rand);
				waterSpeaker.PlayOneShot(waterSound[Random.Range(0, waterSound.Length)]);
			}
			float wait = Random.Range(7, 20f);
			yield return new WaitForSeconds(wait);
		}
	}
}
