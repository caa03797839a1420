using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>This class is responsible for the sword dropping
/// FX sequence found in Apex. Drops from above, and there's
/// a fun decal below it too. 
/// 
/// Just call this right after instantiating this into the game.
/// Either 'DropSwordNow' to do the whole sequence, or if you want
/// the FX left behind, then just call the coroutine</summary>
public class SwordDropFX : MonoBehaviour {
    public FXState state;
    public GameObject swordObj;

    public GameObject flowFX;
    public GameObject floorDecal_0;
    public GameObject floorDecal_1;

    public GameObject lightObj;
    public GameObject lightningObj;

    public AnimationCurve startingLightCurve;
    public AnimationCurve idleLightCurve;

    public AudioSource speaker;
    public AudioClip flyInSound;
    public AudioClip bangSound;
    public AudioClip lightningSound;
    public AudioClip endSound;

    public float startingHeight = 50;
    public float endHeight = 2;

    [ContextMenu("DropNow")]
    public void DropSwordNow() {
        StartCoroutine(DropCo());
    }

    /// <summary> Call this when ending the sequence to 
    /// move the sword and FX back to neutral/off</summary>
    [ContextMenu("End - only call this to end")]
    public void EndNow() {
        endSequence = true;
    }

    /// <summary>Coroutine for the FX sequence. Call this from within a 
    /// MonoBehaviour when you are instantiating this. Or, use DropSwordNow()</summary>
    public IEnumerator DropCo() {
        state = FXState.MidSequence;
        // Reset here so the sequence can run again after EndNow. An EndNow call made before this
        // point is overwritten.
        endSequence = false;

        swordObj.SetActive(false);
        Vector3 startingPos = swordObj.transform.localPosition;
        // Only the height changes; x and z keep the sword's current local position.
        startingPos.y = startingHeight;

        Vector3 endPos = swordObj.transform.localPosition;
        endPos.y = endHeight;

        yield return null;
        swordObj.SetActive(true);

        // Start of sequence

        speaker.PlayOneShot(flyInSound);

        // The fall takes about one second.
        for (float i=0; i<1; i+=Time.deltaTime) {
            swordObj.transform.localPosition = Vector3.Lerp(startingPos, endPos, i);
            yield return null;
        }
        
        speaker.PlayOneShot(bangSound);
        lightningObj.SetActive(true);
        // LightCo runs alongside and stops on the same endSequence flag.
        StartCoroutine(LightCo());
        
        // Snapped because i stops short of 1.
        swordObj.transform.localPosition = endPos;
        floorDecal_0.SetActive(true);
        floorDecal_1.SetActive(true);
        yield return null;

        // The looping lightning sound starts about one second after impact.
        yield return new WaitForSeconds(1f);
        speaker.clip = lightningSound;
        speaker.loop = true;
        speaker.Play();

        // Holds here until EndNow is called.
        while (!endSequence) {
            yield return null;
        }

        // --------------------------------------
        // Ending

        state = FXState.Ending;
        swordObj.SetActive(false);
        lightningObj.SetActive(false);
        speaker.Stop();
        speaker.PlayOneShot(endSound);

        flowFX.SetActive(true);
        // The flow effect shows for 3 seconds before the decals are cleared.
        yield return new WaitForSeconds(3);

        floorDecal_0.SetActive(false);
        floorDecal_1.SetActive(false);
        yield return null;
        flowFX.SetActive(false);

        // Ready is set only after cleanup, so callers can check the state before reusing the
        // effect.
        state = FXState.Ready;
    }

    /// <summary>Coroutine for starting and idling light effects, based
    /// off two animation clips (see Sword Scene for its values)</summary>
    public IEnumerator LightCo() {
        // Starting with clip
        Light light = lightObj.GetComponent<Light>();
        light.intensity = 0;
        lightObj.SetActive(true);

        // The starting ramp lasts 2.5 seconds (1 / 0.4).
        for (float i = 0; i < 1; i += Time.deltaTime * 0.4f) {
            light.intensity = startingLightCurve.Evaluate(i);
            yield return null;
        }
        // i stops short of 1, so the curve's final value is applied explicitly.
        light.intensity = startingLightCurve.Evaluate(1);
        yield return null;

        // Idle
        float count = 0;
        while (!endSequence) {
            light.intensity = idleLightCurve.Evaluate(count);
            // The idle curve repeats every 2.5 seconds. count is wrapped back into [0, 1].
            count += Time.deltaTime * 0.4f;
            if (count > 1)
                count--;
            yield return null;
        }

        // The light is turned off here; DropCo's own ending does not touch lightObj.
        lightObj.SetActive(false);
    }

    private bool endSequence;
    public enum FXState {
        Ready, MidSequence, Ending
    }
}
