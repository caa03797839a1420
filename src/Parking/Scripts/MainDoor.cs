/*
 * Plays the gate-open sound only when a tavern exists and its game has started, and fires the Open
 * animator trigger whenever the door object is active.
 */
using UnityEngine;

public class MainDoor : MonoBehaviour
{
	public Transform rightDoor;
	public Transform leftDoor;
	public AudioClip gateOpenSound;
	Animator anim;


	void Awake()
    {
		anim = GetComponent<Animator>();
    }


	public void OpenDoor()
    {
		if (this.gameObject.activeSelf)
		{
			if (Global.tavern != null)
			{
				if (Global.tavern.gameStarted)
				{
					GetComponent<AudioSource>().PlayOneShot(gateOpenSound);

				}
			}

			anim.SetTrigger("Open");
		}
    }
}
