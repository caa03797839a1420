/*
 * Schedules the kid and guard visitors, keeping at most one of each alive. GameStart starts both
 * spawn loops for a new game. LoadGameStart first re-creates any visitor the save marks as in the
 * tavern, at its saved pose, calls Decide on it, and then starts the same loops. The loops read
 * the timing settings and points from Global.currentLevel. They spawn only while currentKid or
 * currentGuard is null, that is, after the previous visitor has been destroyed.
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

public class Wasabi : MonoBehaviour
{

    public GameObject kidObj;
    /// <summary>
    /// Holds the live kid instance. A null value is what lets KidThread spawn another.
    /// </summary>
    [HideInInspector] public GameObject currentKid;

    public GameObject guardObj;
    [HideInInspector] public GameObject currentGuard;

    private void Awake()
    {
        Global.wasabi = this;
    }

    public void GameStart()
    {
        StartCoroutine("KidThread");
        StartCoroutine("GuardThread");
    }

    /// <summary>
    /// The restored visitor fills currentKid or currentGuard, so the loops skip spawning until it
    /// is gone.
    /// </summary>
    public void LoadGameStart()
    {
        if (Global.currentSaveData.kidArr.kidInTavern)
        {
            currentKid = Instantiate(kidObj,Loader.ConvertFToV3(Global.currentSaveData.kidArr.kidPos), Loader.ConvertFToQ(Global.currentSaveData.kidArr.kidRot));
            currentKid.GetComponent<AI_KidFused>().Decide();
        }

        StartCoroutine("KidThread");

        if (Global.currentSaveData.guardArr.guardInTavern)
        {
            currentGuard = Instantiate(guardObj,Loader.ConvertFToV3(Global.currentSaveData.guardArr.guardPos), Loader.ConvertFToQ(Global.currentSaveData.guardArr.guardRot));
            currentGuard.GetComponent<AI_Guard>().Decide();
        }

        StartCoroutine("GuardThread");
    }


    public IEnumerator KidThread()
    {
        // Waits one frame before reading Global.currentLevel.
        yield return null;

        if (Global.currentLevel.kidAppear)
        {
            yield return new WaitForSeconds(10);

            // The first delay is kidFirstAppear shifted by -10 to +20 s. The loop then waits a
            // further interval before its first spawn. Example: kidFirstAppear 60 and
            // kidAppearInterval 120 give a first spawn between 10+50+105 = 165 s and 10+80+135 =
            // 225 s after start.
            float wait = Global.currentLevel.kidFirstAppear + UnityEngine.Random.Range(-10f,20f);

            yield return new WaitForSeconds(wait);
            //start loop
            while (true)
            {
                float nextSpawn = Global.currentLevel.kidAppearInterval + UnityEngine.Random.Range(-15f,15f);

                yield return new WaitForSeconds(nextSpawn);
                
                // When a kid is still present, this cycle is skipped and the next interval starts.
                if (currentKid == null)
                {
                    // The int Random.Range excludes its upper bound, so any listed point can be
                    // chosen. An empty spawnPoints or gatePoints list would make the index throw.
                    int spawn = UnityEngine.Random.Range(0,Global.currentLevel.spawnPoints.Count);
                    Transform tf = Global.currentLevel.spawnPoints[spawn];
                    currentKid = Instantiate(kidObj, tf.position, tf.rotation);

                    // One frame passes after Instantiate, so the new instance's Start has run
                    // before EnterTavern is called.
                    yield return null;

                    int gate = UnityEngine.Random.Range(0, Global.currentLevel.gatePoints.Count);
                    tf = Global.currentLevel.gatePoints[gate];

                    currentKid.GetComponent<AI_KidFused>().EnterTavern(tf);
                }
                
            }

            

        }
    }

    /// <summary>
    /// Mirrors KidThread, using the guard settings, guardObj and currentGuard.
    /// </summary>
    public IEnumerator GuardThread()
    {
        yield return null;

        if (Global.currentLevel.guardAppear)
        {
            yield return new WaitForSeconds(10);

            float wait = Global.currentLevel.guardFirstAppear + UnityEngine.Random.Range(-10f,20f);

            yield return new WaitForSeconds(wait);
            //start loop
            while (true)
            {
                float nextSpawn = Global.currentLevel.guardAppearInterval + UnityEngine.Random.Range(-15f,15f);

                yield return new WaitForSeconds(nextSpawn);
                
                if (currentGuard == null)
                {
                    int spawn = UnityEngine.Random.Range(0,Global.currentLevel.spawnPoints.Count);
                    Transform tf = Global.currentLevel.spawnPoints[spawn];
                    currentGuard = Instantiate(guardObj, tf.position, tf.rotation);

                    yield return null;

                    int gate = UnityEngine.Random.Range(0, Global.currentLevel.gatePoints.Count);
                    tf = Global.currentLevel.gatePoints[gate];

                    currentGuard.GetComponent<AI_Guard>().EnterTavern(tf);
                }
                
            }

            
        }
    }
}
