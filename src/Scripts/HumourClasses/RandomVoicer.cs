using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>This class is responsible for playing the random routine
/// grunts, sneezes, yawns and other fun quirks from the guests
/// at the mead hall</summary>
public class RandomVoicer : MonoBehaviour {
    public AudioClip[] randomVoices;
    public AudioSource[] voiceSpeakers;

    public int[] lastRands;

    void Start() {
        StartCoroutine("VoiceThreadCo");
    }

    /// <summary>This is just meant to be called at the start. It determines
    /// if there are enough guests to make voices, and picks a random
    /// voice to play for each speaker.
    /// Starts by positioning the speakers randomly on the grid</summary>
    public IEnumerator VoiceThreadCo() {
        while (true) {

            // Voices only play with more than 30 guests. Otherwise the check repeats every 12
            // seconds.
            if (Global.guest.guestList.Count > 30) {

                // One wait time per speaker
                float[] waitTime = new float[lastRands.Length];

                // Randomly set the speakers each time
                for (int i = 0; i < waitTime.Length; i++) {
                    waitTime[i] = Random.Range(1f, 5f);

                    // Move the speaker to a random spot on the grid
                    voiceSpeakers[i].transform.position =
                        Global.grid.gridRoot.GetChild(Random.Range(0, Global.grid.gridRoot.childCount)).transform.position;
                }

                yield return null;

                // Then find a random sound each (without repeats)
                for (int i = 0; i < waitTime.Length; i++) {
                    // Each pick is redrawn until it differs from all earlier picks. randomVoices
                    // needs at least as many clips as lastRands has entries, or this never
                    // finishes. Retries yield, so the work is spread over frames.
                    lastRands[i] = Random.Range(0, randomVoices.Length);
                    bool checkIfSame = false;
                    for (int j=0; j<i; j++) {
                        if (lastRands[i] == lastRands[j])
                            checkIfSame = true;
                    }

                    // Recheck if pick was the same
                    while (checkIfSame) {
                        lastRands[i] = Random.Range(0, randomVoices.Length);
                        checkIfSame = false;
                        for (int j = 0; j < i; j++) {
                            if (lastRands[i] == lastRands[j])
                                checkIfSame = true;
                        }
                        yield return null;
                    }

                    yield return null;
                }
                    

                for (int i = 0; i < waitTime.Length; i++) {
                    voiceSpeakers[i].clip = randomVoices[lastRands[i]];
                    voiceSpeakers[i].Play();
                    // Speakers start staggered. For example, with waits of 2, 4 and 1 seconds,
                    // they start at 0, 2 and 6 seconds.
                    yield return new WaitForSeconds(waitTime[i]);
                }

                // The next round waits for the last speaker's clip to finish.
                yield return new WaitForSeconds(randomVoices[lastRands[lastRands.Length-1]].length);
            }
            else if (Global.guest.guestList.Count <= 30) {
                // Will check back in 12 seconds
                yield return new WaitForSeconds(12);
            }
        }
    }
}
