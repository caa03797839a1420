/*
 * A pooled spa effect: Play shows its Animator and keeps state MidSequence until Stop is called,
 * then clears "appear", waits 10 seconds, deactivates the Animator object and goes back to Ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpaHumourObj : MonoBehaviour {
    public State state;
    public Animator anim;

    public bool endPlay;
    public bool randomizeRotation;
    public bool randomizeAtNinety;

    public enum State {
        Ready, MidSequence, Ending
    }

    public void Play() {
        StartCoroutine(PlayCo());
    }

    public void Stop() {
        endPlay = true;
    }

    public IEnumerator PlayCo() {
        state = State.MidSequence;
        endPlay = false;

        anim.gameObject.SetActive(true);
        anim.SetBool("appear", true);

        yield return null;

        while (!endPlay)
            yield return null;

        state = State.Ending;

        anim.SetBool("appear", false);
        yield return new WaitForSeconds(10f);

        anim.gameObject.SetActive(false);
        yield return null;

        state = State.Ready;
        // It goes back into the Humour spa pool only after reaching Ready, so a reused object is
        // never mid-sequence.
        Global.humour.ReturnToAvailableSpa(gameObject);
    }
}
