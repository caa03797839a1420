/*
 * CheckRadiusOn and CheckRadiusOff show the radius decal at 0.4 fade or hide it. ItemPlaced hides
 * the decal, passes fireFX to SyleTor.EnableEmission and plays idleSound.
 */
using UnityEngine;
using ThreeEyedGames;

public class FireHearth : MonoBehaviour
{
    public Decal radius;
    public ParticleSystem fireFX;
    public AudioSource speaker;
    public AudioClip idleSound;

    public void ItemPlaced()
    {
        radius.Fade = 0f;
        SyleTor.EnableEmission(fireFX, true);
        speaker.clip = idleSound;
        speaker.Play();
    }
    public void CheckRadiusOn()
    {
        radius.Fade = 0.4f;
    }
    public void CheckRadiusOff()
    {
        radius.Fade = 0f;
    }
}
