/*
 * Endlessly fades the text toward a randomly chosen palette color over about one second, pauses
 * 0.3 seconds, then picks again; the same color may repeat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelTitleAnimator : MonoBehaviour
{
	public Text img;
	public Color[] colorBase;

	private void Start()
	{
		StartCoroutine("AnimateCo");
	}

	public IEnumerator AnimateCo()
	{
		while (true)
		{
			Color c = img.color;
			int rand = Random.Range(0, colorBase.Length);

			for (float i = 0f; i < 1; i += Time.deltaTime)
			{
				img.color = Color.Lerp(c, colorBase[rand], i);
				yield return null;
			}
			yield return new WaitForSeconds(0.3f);
		}
	}
}
