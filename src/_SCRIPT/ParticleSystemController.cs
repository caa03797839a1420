/*
 * Turns emission on or off for every listed particle system by calling SyleTor.EnableEmission for
 * each.
 */
using UnityEngine;

public class ParticleSystemController : MonoBehaviour
{
    public ParticleSystem[] particles;

    public void TurnOn()
    {
        for (int a = 0; a < particles.Length; a++)
        {
            SyleTor.EnableEmission(particles[a], true);
        }
    }

    public void TurnOff()
    {
        for (int a = 0; a < particles.Length; a++)
        {
            SyleTor.EnableEmission(particles[a], false);
        }
    }
}
