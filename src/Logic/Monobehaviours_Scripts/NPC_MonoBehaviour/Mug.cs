/*
 * Keeps a carried mug upright by zeroing its x and z rotation every frame, either until stopped or
 * for a given time, and shows either the full mead model or a scaled partial one. The coroutine is
 * held in MugCo so a new carry stops the previous one. DestroyMug hides the mug and returns it to
 * the owning Bar's mugsAvail pool for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mug : MonoBehaviour
{
    public AnimationCurve meadLevel;

    IEnumerator MugCo;
    public MeshRenderer r;
    public Bar root;
    public Transform mead;
    public Transform meadFull;

    public void CarryMug ()
    {
        meadFull.gameObject.SetActive(true);
        if (MugCo != null)
            StopCoroutine (MugCo);

        MugCo = MugBalance ();
        StartCoroutine (MugCo);
    }

    public void CarryMug (float length)
    {
        meadFull.gameObject.SetActive(true);
        if (MugCo != null)
            StopCoroutine (MugCo);

        MugCo = MugBalanceTimed (length);
        StartCoroutine (MugCo);
    }

    public void DropMug ()
    {
        if (MugCo != null)
            StopCoroutine (MugCo);
        
        // Levels the mug once after the balancing coroutine stops, so it is left upright.
        Vector3 angle = transform.eulerAngles;
        angle.x = 0f;
        angle.z = 0f;
        transform.eulerAngles = angle;
    }

    public IEnumerator MugBalance()
    {
        while (true)
        {
            Vector3 rot = transform.eulerAngles;
            rot.x = 0f;
            rot.z = 0f;
            transform.eulerAngles = rot;
            yield return null;
        }
    }

    public IEnumerator MugBalanceTimed (float length)
    {
        float time = 0;
        while (time < length)
        {
            Vector3 rot = transform.eulerAngles;
            rot.x = 0f;
            rot.z = 0f;
            transform.eulerAngles = rot;
            // Uses scaled time, so the timed balance pauses when Time.timeScale is zero.
            time += Time.deltaTime;
            yield return null;
        }
    }

    public void DestroyMug ()
    {
        StopAllCoroutines();
        r.enabled = false;
        // Returns the mug to the bar's pool.
        root.mugsAvail.Add (this);
        mead.gameObject.SetActive(false);
        meadFull.gameObject.SetActive(false);
    }

    ////////////////////

    public void SetMeadLevel (float _inTen)
    {
        // Set the mead graphics
        if (meadFull.gameObject.activeSelf)
            meadFull.gameObject.SetActive(false);
        
        if (!mead.gameObject.activeSelf)
            mead.gameObject.SetActive(true);
            
        // Height comes from the meadLevel curve at _inTen; the x and z scale are reset to 1.
        mead.localScale = new Vector3(1,meadLevel.Evaluate (_inTen),1);
    }
}
