/*
 * Removes its own game object ten seconds after waking and holds a ring particle reference.
 */
using System;
using UnityEngine;

public class LevelUp : MonoBehaviour
{
	private void Awake()
	{
		UnityEngine.Object.Destroy(base.gameObject, 10f);
	}

	public ParticleSystem ring;
}
