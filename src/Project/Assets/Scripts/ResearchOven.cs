/*
 * Drives a recipe-research oven. Operate starts a per-frame coroutine that, while operate is true,
 * adds progress scaled by the posted worker's ability curve, researcher bonus and perk, and calls
 * Global.research.AddOvenResearchPower(1) each time progress passes 30. StopOven clears operate so
 * the loop ends on its next frame, turns the fire effects off and clears posted. posted must be
 * set before Operate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResearchOven : MonoBehaviour
{
    public ParticleSystem ovenFire;
    public ParticleSystem ovenFlameFX;
    public GameObject progressFX;
    public AIController posted;
    public Transform standPoint;
    public Transform centralPoint;
    public Transform[] workPoint;
    public bool operate;
    private float progressCounter;

    public void Operate()
    {
        StartCoroutine("OperateCo");
    }

    public IEnumerator OperateCo()
    {
        operate = true;

        SyleTor.EnableEmission(ovenFire, true);
        SyleTor.EnableEmission(ovenFlameFX, true);

        float multiplier = posted.GetComponent<AI_Workshop>().rAbility.Evaluate(posted.aAbility);

        float perkMultiplier = 1.0f;

        if (posted.GetComponent<AI_staff>().perks[5])
        {
            perkMultiplier = (1.0f + 0.2f);
        }

        // Overwrites the perk 5 value, so the perk multiplier is 1.2 or 1.4 and never both
        // combined.
        if (posted.GetComponent<AI_staff>().perks[6])
        {
            perkMultiplier = (1.0f + 0.4f);
        }

        if (posted.GetComponent<AI_Workshop>().isResearcher)
        {
            multiplier += 1.5f;
        }

        while (operate)
        {
            progressCounter += Time.deltaTime * multiplier * perkMultiplier;

            // Example: a curve value of 1 plus the researcher bonus gives 2.5, so with no perk the
            // threshold of 30 is crossed every 12 seconds, each crossing adding 3 research points
            // after the tripling in Research.
            if (progressCounter > 30)
            {
                Global.research.AddOvenResearchPower(1);

                progressCounter = 0;
                progressFX.SetActive(false);
                progressFX.SetActive(true);
            }

            yield return null;
        }
        
    }

    public void StopOven()
    {
        operate = false;

        SyleTor.EnableEmission(ovenFire, false);
        SyleTor.EnableEmission(ovenFlameFX, false);

        posted = null;
    }
}
