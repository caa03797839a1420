/*
 * An endless coroutine started in Awake spins the wheel about its local z axis at turnSpeed
 * degrees per second.
 */
using System.Collections;
using UnityEngine;

public class Treadmill : MonoBehaviour
{
	public void Awake()
	{
		base.StartCoroutine("Thread");
	}

	public IEnumerator Thread()
	{
		for (;;)
		{
			this.wheel.Rotate(Vector3.forward * this.turnSpeed * Time.deltaTime);
			yield return null;
		}
	}

	public Transform wheel;

	public float turnSpeed;
}
