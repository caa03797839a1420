/*
 * Wanders the trail around its starting point. Each leg picks a random spot within radius of that
 * point and lerps there over about 1/speed seconds, then picks again.
 */
using System;
using System.Collections;
using UnityEngine;

public class orbTrail : MonoBehaviour
{
	private void Awake()
	{
		base.StartCoroutine("Thread");
	}

	public IEnumerator Thread()
	{
		Vector3 root = this.trail.transform.position;
		for (;;)
		{
			Vector3 pos2 = UnityEngine.Random.insideUnitSphere * this.radius;
			Vector3 currentPos = this.trail.position;
			for (float i = 0f; i < 1f; i += Time.deltaTime * this.speed)
			{
				this.trail.position = Vector3.Lerp(currentPos, root + pos2, i);
				yield return null;
			}
			yield return null;
		}
	}

	public Transform trail;

	public float radius;

	public float speed;
}
