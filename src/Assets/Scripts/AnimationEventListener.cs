/*
 * Passes an animation event on to the spawn sequencer by starting its DropCo coroutine.
 */
using UnityEngine;

public class AnimationEventListener : MonoBehaviour
{
	public EnemySpawnSequencer ess;

	public void OnDropOff()
	{
		ess.StartCoroutine("DropCo");
	}
}
