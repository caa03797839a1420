/*
 * Emits one hit particle and one glow particle and plays a random clip from hitSounds, which must
 * not be empty. The int Random.Range excludes its upper bound, so every clip can be picked.
 */
using UnityEngine;

public class FightRig : MonoBehaviour
{
    public Transform fightPosOne;
    public Transform fightPosTwo;
    public AudioSource speaker;
    public AudioClip[] hitSounds;

    public Transform hitTrans;
    public ParticleSystem hitFX;
    public ParticleSystem glowFX;
    public void PlayHitSound()
    {
        hitFX.Emit(1);
        glowFX.Emit(1);
        speaker.PlayOneShot(hitSounds[UnityEngine.Random.Range(0, hitSounds.Length)]);
    }
}
