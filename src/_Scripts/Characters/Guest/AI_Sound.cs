/*
 * Plays guest sound 0 or 1, picked at random, as a one-shot.
 */
using UnityEngine;

public class AI_Sound : MonoBehaviour
{
    public AudioSource speaker;

    public void PlayYawn()
    {
        int rand = UnityEngine.Random.Range(0, 2);
        speaker.PlayOneShot(Global.guest.guestSounds[rand]);
    }
}
