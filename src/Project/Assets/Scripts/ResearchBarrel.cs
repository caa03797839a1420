/*
 * Drives a mead-research barrel. Operate starts a per-frame coroutine that runs while operate is
 * true and adds progress scaled by the posted worker's ability curve, researcher bonus and perk.
 * Each time progress passes 100 it adds one point of mead quality to Global.research, and it also
 * spins the wheel and keeps the two poles aimed at each other. StopBarrel clears operate so the
 * loop ends on its next frame, then stops the effects and clears posted. posted must be set before
 * Operate, because the coroutine reads its components at start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResearchBarrel : MonoBehaviour
{
    public Transform wheel;

    public Transform poleThin;
    public Transform poleThick;

    public AIController posted;
    public Transform[] workPoint;
    public ParticleSystem barrelBubbleFX;
    public ParticleSystem smokeFX;
    public GameObject progressFX;
    public bool operate;
    private float progressCounter;

    public float rotationSpeed = -100;

    private void Awake()
    {
        // Each pole looks at the other so the linkage appears connected; this is repeated every
        // frame while the wheel turns.
        poleThick.LookAt(poleThin.position);
        poleThin.LookAt(poleThick.position);
    }

    public void Operate()
    {
        StartCoroutine("OperateCo");
    }

    public void StopBarrel()
    {
        operate = false;
        SyleTor.EnableEmission(barrelBubbleFX, false);
        SyleTor.EnableEmission(smokeFX, false);

        poleThick.LookAt(poleThin.position);
        poleThin.LookAt(poleThick.position);

        posted = null;
    }

    public IEnumerator OperateCo()
    {
        RoomInt ri = GetComponent<RoomInt>();

        // Stops any clip already playing so the work sound starts from its beginning.
        if (ri.speaker.isPlaying)
        {
            ri.speaker.Stop();
        }
        ri.speaker.clip = ri.sounds[0];
        ri.speaker.Play();

        operate = true;

        // Example: a curve value of 1 plus the researcher bonus gives 2.5, and perk 6 makes the
        // perk multiplier 1.4, so progress grows at 3.5 per second and passes 100 after about 29
        // seconds.
        float multiplier = posted.GetComponent<AI_Workshop>().rAbility.Evaluate(posted.aAbility);
        if (posted.GetComponent<AI_Workshop>().isResearcher)
        {
            multiplier += 1.5f;
        }

        float perkMultiplier = 1.0f;

        if (posted.GetComponent<AI_staff>().perks[5])
        {
            perkMultiplier = (1.0f + 0.2f);
        }

        // This check comes after the perk 5 check and overwrites it, so the two perks do not
        // stack.
        if (posted.GetComponent<AI_staff>().perks[6])
        {
            perkMultiplier = (1.0f + 0.4f);
        }

        SyleTor.EnableEmission(barrelBubbleFX, true);
        SyleTor.EnableEmission(smokeFX, true);

        while (operate)
        {
            progressCounter += Time.deltaTime * multiplier * perkMultiplier;

            if (progressCounter > 100)
            {
                Global.research.AddMeadImprove(1.0f);
                // The surplus above 100 is discarded. progressCounter is not cleared by
                // StopBarrel, so partial progress carries into the next session.
                progressCounter = 0;
                // Turning the object off and then on again replays the progress effect.
                progressFX.SetActive(false);
                progressFX.SetActive(true);
            }

            wheel.Rotate(Vector3.forward * rotationSpeed * Time.deltaTime);

            poleThick.LookAt(poleThin.position);
            poleThin.LookAt(poleThick.position);

            yield return null;
        }
        ri.speaker.Stop();

    }
}
