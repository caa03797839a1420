/*
 * Plays a teleport effect: moves to the position, triggers the floor animator and emits 15
 * particles, then after two seconds rejoins Global.ai.teleportFX for reuse; ManualPlay plays
 * without moving or rejoining.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeleportFX : MonoBehaviour
{
	public ParticleSystem ps;
	public Animator psFloor;

	public void PlayFX(Vector3 _pos)
	{
		transform.position = _pos;
		StartCoroutine(PlayCo());
	}

	private IEnumerator PlayCo()
	{
		psFloor.SetTrigger("Play");
		ps.Emit(15);

		yield return new WaitForSeconds(2);

		Global.ai.teleportFX.Add(gameObject);
	}

	[ContextMenu("ManualPlay")]
	public void ManualPlay()
	{
		psFloor.SetTrigger("Play");
		ps.Emit(15);
	}
}
