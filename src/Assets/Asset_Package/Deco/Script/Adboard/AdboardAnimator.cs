/*
 * Scrolls the texture of every material in mats through three vertical bands in an endless loop
 * started from Start. Each band slides the offset 0.33 further over time, snaps to the exact end
 * value and holds for three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdboardAnimator : MonoBehaviour
{
	public Material[] mats;
	public float slideSpeed = 0.3f;
	
	private void Start()
	{
		StartCoroutine(AnimateCo());
	}

	public IEnumerator AnimateCo()
	{
		while(true)
		{
			// With slideSpeed 0.3 a band takes about 0.33 / 0.3 ≈ 1.1 seconds; a higher speed
			// shortens it.
			for(float i = 0.33f; i < 0.66f; i += Time.deltaTime * slideSpeed)
			{
				for(int j = 0; j < mats.Length; ++j)
				{
					mats[j].mainTextureOffset = new Vector2(0, -i);
				}

				yield return null;
			}

			// The loop stops before reaching 0.66, so this snap sets the exact end offset.
			foreach(Material mat in mats)
			{
				mat.mainTextureOffset = new Vector2(0, -0.66f);
			}

			yield return new WaitForSeconds(3);

			for(float i = 0.66f; i < 1; i += Time.deltaTime * slideSpeed)
			{
				for(int j = 0; j < mats.Length; ++j)
				{
					mats[j].mainTextureOffset = new Vector2(0, -i);
				}

				yield return null;
			}

			foreach(Material mat in mats)
			{
				mat.mainTextureOffset = new Vector2(0, -1);
			}

			yield return new WaitForSeconds(3);

			for(float i = 1f; i < 1.33f; i += Time.deltaTime * slideSpeed)
			{
				for(int j = 0; j < mats.Length; ++j)
				{
					mats[j].mainTextureOffset = new Vector2(0, -i);
				}

				yield return null;
			}

			foreach(Material mat in mats)
			{
				mat.mainTextureOffset = new Vector2(0, -1.33f);
			}

			yield return new WaitForSeconds(3);
		}
	}
}
