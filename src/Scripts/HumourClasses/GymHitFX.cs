using UnityEngine;

/// <summary>Class that is instantiated by the Humour script</summary>
public class GymHitFX : MonoBehaviour {
    public ParticleSystem ps;

    public void Play() {
        // Passing true also plays particle systems on child objects.
        ps.Play(true);
    }
}
