/*
 * Swings either of two dummy arms with a spin that slows to a stop. Turn maps _ref 0 and 1 to
 * armOne and 2 and 3 to armTwo, with the odd values spinning the other way; any other value does
 * nothing.
 */
using UnityEngine;
using System.Collections;

public class TrainingDummy : MonoBehaviour
{
    public Transform armOne;
    public Transform armTwo;
    private IEnumerator TurnOne;
    private IEnumerator TurnTwo;

    public void Turn(int _ref)
    {
        // Any running swing on the same arm is stopped first, so a new hit replaces it instead of
        // stacking rotation.
        if (_ref == 0) { if (TurnOne != null) { StopCoroutine(TurnOne); } TurnOne = TurnCo(armOne, false); StartCoroutine(TurnOne); }
        if (_ref == 1) { if (TurnOne != null) { StopCoroutine(TurnOne); } TurnOne = TurnCo(armOne, true); StartCoroutine(TurnOne); }
        if (_ref == 2) { if (TurnTwo != null) { StopCoroutine(TurnTwo); } TurnTwo = TurnCo(armTwo, false); StartCoroutine(TurnTwo); }
        if (_ref == 3) { if (TurnTwo != null) { StopCoroutine(TurnTwo); } TurnTwo = TurnCo(armTwo, true); StartCoroutine(TurnTwo); }
    }

    public IEnumerator TurnCo(Transform _arm, bool _right)
    {
        yield return null;
        float dir = 1f;
        // _right flips the sign of the rotation about the Y axis.
        if (_right) { dir = -1f; }
        // The speed starts at 300 degrees per second and drops by 300 each second, so a swing
        // lasts about one second and turns about 150 degrees in total.
        for (float i = 300f; i > 0f; i -= Time.deltaTime * 300f)
        {
            _arm.Rotate(new Vector3(0f, i * Time.deltaTime * dir, 0f));
            yield return null;

        }
    }

}
