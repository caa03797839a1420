/*
 * Plays out a corpse. Awake picks a random animation variant and death sound, and RemoveThread
 * then waits until no invasion runs, plus four seconds. It then freezes the body's physics, sinks
 * it five units over about one second of game time, and destroys it five seconds later.
 */
using UnityEngine;
using System.Collections;

public class DeadObj : MonoBehaviour 
{
	public AudioSource speaker;
	public AudioClip [] deathSound;

	public Rigidbody rigidBodyObj;
	public Animator anim;
	public bool variateAnim;
	public int variateInt;

	public void Awake ()
	{
		if(variateAnim)
		{
			// The integer Random.Range excludes its upper bound, so variants run from 0 to
			// variateInt-1.
			anim.SetInteger("variate", Random.Range(0, variateInt));
		}

		if(deathSound.Length > 0)
		{
			speaker.PlayOneShot(deathSound[ Random.Range(0, deathSound.Length) ]);
		}


		// Remove people outside battlefield..
		StartCoroutine("RemoveThread");
	}

	public IEnumerator RemoveThread ()
	{	
		while (Global.enemyManager.midInvasion)
		{
			yield return new WaitForSeconds(2f);
		}

		yield return new WaitForSeconds(4f);

		if(rigidBodyObj != null)
		{
			rigidBodyObj.useGravity = false;
			rigidBodyObj.isKinematic = true;
			rigidBodyObj.GetComponent<MeshCollider>().enabled = false;
		}

    	Vector3 startPos = transform.position;
		Vector3 endPos = transform.position + Vector3.down*5f;

		for (float i = 0f; i < 1f; i += Time.deltaTime)
	    {
	    	transform.position = Vector3.Lerp(startPos, endPos, i);
	    	yield return null;
	    }	

		Destroy(gameObject, 5f);
	}
}
