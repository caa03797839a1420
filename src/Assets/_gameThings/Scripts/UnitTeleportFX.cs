/*
 * Drives the teleport effect for one unit as two coroutines, a departure at the start point and an
 * arrival at the destination. PlayDeparturePosition resets the visuals and starts DepartureThread.
 * That thread fades in the ring and then waits for AIDepartured to set hasDeparted. AIDepartured
 * also starts ArrivalThread. Whichever thread finishes last adds this instance back to
 * Global.fxPivotController.tFXList for reuse. DepartureThread instead adds it at once if nine
 * seconds pass with no departure.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using System;
using UnityEngine.SceneManagement;
using PigeonCoopToolkit.Effects.Trails;
using ThreeEyedGames;
using UnityEngine.Audio;

public class UnitTeleportFX : MonoBehaviour
{
    //Departure
    [Header("[Departure] =====================================================================")]
    public GameObject departureRoot;
    public Decal ring;
    public ParticleSystem fireRing;
    public ParticleSystem ringLoop;
    public GameObject beam;
    /// <summary>
    /// Local offset the beams travel to or from. Departure raises beam from zero to this value, and
    /// arrival lowers arrivalBeam from it to zero.
    /// </summary>
    public Vector3 targetHeight;
    public AudioSource loopSpeaker;
    public AudioSource departureSpeaker;

    //Arrival
    [Header("[Arrival] =====================================================================")]
    public GameObject arrivalRoot;
    public GameObject arrivalBeam;
    public AudioSource arrivalSpeaker;


    /// <summary>
    /// Set by AIDepartured and polled each frame by DepartureThread.
    /// </summary>
    public bool hasDeparted;
    public float hasDepartedWait;
    public bool arrived;
    /// <summary>
    /// True while DepartureThread runs. ArrivalThread checks it so it does not return this instance
    /// to the pool while departure visuals are still playing.
    /// </summary>
    private bool departureRunning;

    /// <summary>
    /// Must run before AIDepartured. It clears both flags, so a call in the other order would leave
    /// DepartureThread waiting on a hasDeparted that is already reset.
    /// </summary>
    public void PlayDeparturePosition(Vector3 _pos)
    {
        arrived = false;
        hasDeparted = false;

        departureRoot.transform.position = _pos;

        ring.Fade = 0;
        SyleTor.EnableEmission(fireRing,false);
        SyleTor.EnableEmission(ringLoop,false);
        beam.SetActive(false);

        StartCoroutine("DepartureThread");
    }


    public IEnumerator DepartureThread()
    {
        departureRunning = true;
        loopSpeaker.Play();



        // The step is deltaTime, so this takes about one second while Fade ramps from 0 toward 3.
        for (float i = 0; i < 1; i+=Time.deltaTime)
        {
            ring.Fade = i*3;

            yield return null;
        }


        ring.Fade = 3;
        SyleTor.EnableEmission(fireRing,true);
        SyleTor.EnableEmission(ringLoop,true);
        beam.transform.localPosition = Vector3.zero;
        hasDepartedWait = 0;

        while (!hasDeparted)
        {
            hasDepartedWait += Time.deltaTime;
            // Nine-second timeout: the effect is switched off and pooled without ever firing the
            // beam or the arrival.
            if (hasDepartedWait >= 9f)
            {
                SyleTor.EnableEmission(ringLoop,false);
        SyleTor.EnableEmission(fireRing,false);
                beam.SetActive(false);
                ring.Fade = 0;
                loopSpeaker.Stop();
                departureRunning = false;
                if (!Global.fxPivotController.tFXList.Contains(this)) Global.fxPivotController.tFXList.Add(this);
                yield break;
            }

            yield return null;
        }



        beam.SetActive(true);
        Global.pFX.GridSmoke(departureRoot.transform.position, true);
        Global.pFX.DemoSmoke(departureRoot.transform.position);
        departureSpeaker.Play();
        loopSpeaker.Stop();


        // The step is deltaTime*1.2, so the beam rises in about 0.83 s.
        for (float i = 0; i < 1; i+=Time.deltaTime*1.2f)
        {
            beam.transform.localPosition = Vector3.Lerp(Vector3.zero, targetHeight, i);

            yield return null;
        }

        beam.transform.localPosition = targetHeight;
        SyleTor.EnableEmission(ringLoop,false);
        SyleTor.EnableEmission(fireRing,false);

        yield return new WaitForSeconds(4f);


        // The step is deltaTime*0.2, so the fade-out takes about 5 s. The whole post-departure
        // sequence is therefore about 0.83 + 4 + 5 + 2 + 4 ≈ 15.8 s.
        for (float i = 1; i > 0; i-=Time.deltaTime*0.2f)
        {
            ring.Fade = i*3;

            yield return null;
        }
        ring.Fade = 0;

        yield return new WaitForSeconds(2f);
        beam.SetActive(false);

        yield return new WaitForSeconds(4f);


        departureRunning = false;
        // Returns to the pool only when the arrival side has also finished, which is signalled by
        // arrivalBeam being inactive.
        if (!arrivalBeam.activeSelf && !Global.fxPivotController.tFXList.Contains(this))
            Global.fxPivotController.tFXList.Add(this);

    }

    /// <summary>
    /// Called when the unit leaves. It releases the departure wait and starts the arrival at
    /// _targetPos.
    /// </summary>
    public void AIDepartured (Vector3 _targetPos)
    {
        hasDeparted = true;
        arrivalBeam.SetActive(false);
        arrivalRoot.transform.position = _targetPos;
        StartCoroutine("ArrivalThread");
    }

    public IEnumerator ArrivalThread()
    {
        arrivalBeam.transform.localPosition = targetHeight;
        arrivalBeam.SetActive(true);

        // The step is deltaTime*0.8, so the descent takes 1.25 s. The arrival then holds for 4 s
        // before hiding the beam.
        for (float i = 0; i < 1; i+=Time.deltaTime*0.8f)
        {
            arrivalBeam.transform.localPosition = Vector3.Lerp(targetHeight, Vector3.zero, i);

            yield return null;
        }

        arrived = true;
                    arrivalSpeaker.Play();
                    beam.transform.localPosition = Vector3.zero;
                    Global.pFX.GridSmoke(arrivalRoot.transform.position, true);
                    Global.pFX.DemoSmoke(arrivalRoot.transform.position);

                    yield return new WaitForSeconds(4f);
                    arrivalBeam.SetActive(false);

                    if (!departureRunning && !Global.fxPivotController.tFXList.Contains(this))
                        Global.fxPivotController.tFXList.Add(this);


    }

}
