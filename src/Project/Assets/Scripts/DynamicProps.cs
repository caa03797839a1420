/*
 * Steps through a set of alternative objects, showing one at a time, and only swaps while renderer
 * dr is off screen, so the change is never seen happening. Thread waits startDelay, then for frame
 * i waits until dr is invisible, hides all frames, shows frame i the next frame, waits for
 * invisibility again and then minTime[i] seconds. minTime needs at least as many entries as
 * frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicProps : MonoBehaviour
{
    public GameObject[] frames;
    public float[] minTime;
    public int currentFrames;
    public float startDelay;
    public Renderer dr;
    public bool loop = false;

    private void Awake()
    {
        // A single static slot, so with several instances the last one to wake is the one stored.
        Global.dynamicProps = this;
    }

    void Start()
    {
        StartCoroutine("Thread");
    }

    public IEnumerator Thread()
    {
        yield return null;
        yield return new WaitForSeconds(startDelay);
        bool _loop = true;
        currentFrames = 0;
        while (_loop)
        {
            for (int i=0;i<frames.Length;i++)
            {
                while (dr.isVisible)
                {
                    yield return null;
                }
                for (int X = 0; X < frames.Length; X++)
                {
                    if (frames[X].activeSelf)
                    {
                        frames[X].SetActive(false);
                    }
                }
                yield return null;
                frames[i].SetActive(true);
                while (dr.isVisible)
                {
                    yield return null;
                }
                yield return new WaitForSeconds(minTime[i]);
            }
            // loop is read after each full pass, so turning it off ends the cycle once the current
            // pass completes.
            _loop = loop;
            yield return null;
        }            
    }    
}
