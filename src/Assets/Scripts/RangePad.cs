/*
 * Runs a bow-draw sequence for a ranged character. StartDraw starts DrawThread as a coroutine,
 * which hides the bow, swaps the character's skinned mesh for a bow-in-hand mesh, blends the bow
 * from its back anchor into the left hand over about a second, then keeps it pinned to the hand.
 * The shared phase field ends the sequence: PutBowBack or StopPad set it to 10, which leaves the
 * hold loop, hides the bow and resets the arrows.
 */
using System.Collections;
using System.Collections.Generic;
using ConsoleExtension;
using UnityEngine;

public class RangePad : MonoBehaviour
{
    public Transform bow;
    /// <summary>
    /// Arrows and trails are indexed together, so trails needs at least as many entries as arrows.
    /// </summary>
    public Transform[] arrows;
    public TrailRenderer[] trails;
    public float arrowSpeed;
    public Transform turnTransform;
    public int phase;
    public Transform bowBackTransform;
    public int bowCount;
    public void StartDraw(AI_Range _air)
    {
        StartCoroutine(DrawThread(_air));
    }

    public void PutBowBack()
    {
        phase = 10;
    }

    public void StopPad()
    {
        phase = 10;
        for (int i = 0; i < arrows.Length; ++i)
        {
            trails[i].enabled = false;
            arrows[i].localPosition = Vector3.zero;
        }
    }

    public IEnumerator DrawThread(AI_Range _air)
    {
        bow.gameObject.SetActive(false);
        phase = 0;
        for (int i = 0; i < arrows.Length; ++i)
        {
            trails[i].enabled = false;
            arrows[i].localPosition = Vector3.zero;
        }
        bow.position = bowBackTransform.position;
        bow.rotation = bowBackTransform.rotation;
        SkinnedMeshRenderer smr = _air.ai.mesh.GetComponent<SkinnedMeshRenderer>();
        // Motion vectors stay off for the frames around the mesh swap and are restored two yields
        // later.
        smr.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
        yield return null;
        _air.ai.anim.enabled = false;
        smr.sharedMesh = _air.bowInHandMesh;
        _air.ai.anim.enabled = true;
        bow.gameObject.SetActive(true);
        yield return null;
        smr.motionVectorGenerationMode = MotionVectorGenerationMode.Object;
        yield return null;
        // i accumulates frame time, so the blend lasts about one second at any frame rate (about
        // 60 steps at 60 fps). The last blend factor stays below 1, and the hold loop then snaps
        // the bow exactly to the hand.
        for (float i = 0; i < 1.0f; i += Time.deltaTime)
        {
            yield return new WaitForEndOfFrame();
            bow.position = Vector3.Lerp(bowBackTransform.position, _air.leftHand.position, i);
            bow.rotation = Quaternion.Lerp(bowBackTransform.rotation, _air.leftHand.rotation, i);
        }
        // Any nonzero phase ends the hold.
        while (phase == 0)
        {
            yield return new WaitForEndOfFrame();
            if (_air != null)
            {
                bow.position = _air.leftHand.position;
                bow.rotation = _air.leftHand.rotation;
            }
        }
        bow.localPosition = Vector3.zero;
        yield return null;
        bow.gameObject.SetActive(false);
        for (int i = 0; i < arrows.Length; ++i)
        {
            trails[i].enabled = false;
            arrows[i].localPosition = Vector3.zero;
        }
    }

    public IEnumerator BowFire()
    {
        yield return null;
    }
}
