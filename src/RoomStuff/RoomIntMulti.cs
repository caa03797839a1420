/*
 * Groups several RoomInts on one furniture piece that share a speaker.
 */
using UnityEngine;

public class RoomIntMulti : MonoBehaviour {

    public RoomInt[] roomInts;

    #region SoundStuff
    public AudioSource speaker;

    public AudioClip[] sounds;
    #endregion

    public void PlaySound(int _ref)
    {
        speaker.PlayOneShot(sounds[_ref]);
    }
}
