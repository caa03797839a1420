/*
 * Runs a restroom stall: it plays door animations and sounds, toggles a particle effect, and
 * remembers which AI last opened the door so that only that AI can close it.
 */
using UnityEngine;

public class RestRoomInteractable : MonoBehaviour
{
    public AIController posted;
    public float recoveryAdd;
    public Transform standingPoint;

    public Animator doorAnim;
    public Transform entryPoint;
    public Transform exitPoint;

    public AIController current;

    public ParticleSystem fx;

    public AudioSource speaker;
    public AudioClip toiletFlushSound;
    public AudioClip openSound;
    public AudioClip closeSound;

    public void PlayParticle()
    {
        SyleTor.EnableEmission(fx, true);
    }

    public void StopParticle()
    {
        SyleTor.EnableEmission(fx, false);
    }

    public void OpenDoor(AIController _incoming)
    {
        doorAnim.SetBool("Open", true);
        current = _incoming;
        speaker.PlayOneShot(openSound);
    }

    /// <summary>
    /// Calls from any controller other than the one that last opened the door are ignored. current
    /// is not cleared here, so it keeps pointing at the last opener.
    /// </summary>
    public void CloseDoor(AIController _incoming)
    {
        if (_incoming == current) // You are the guy
        {
            doorAnim.SetBool("Open", false);
            speaker.PlayOneShot(closeSound);
        }
    }

    public void PlayToiletSound()
    {
        speaker.PlayOneShot(toiletFlushSound);
    }
}
