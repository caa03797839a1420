/*
 * Plays a protection sphere effect: it grows from a flattened shape to full size with particles at
 * a given spot, and shrinks and hides it again. Only one animation runs at a time, because each
 * start method stops the coroutine kept in ThreadCo before it starts a new one. After hiding, the
 * component adds itself to Global.earthQuake.pSphere.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelteVex;

public class Scroll_ProtectionSphere : MonoBehaviour
{
    public Transform sphere;
    public ParticleSystem ps;

    IEnumerator ThreadCo;

    public AnimationCurve showCurve;

    public Vector3 flatScale;

    [ContextMenu("Test Start")]
    public void TestStart()
    {
        InitializeSphere(transform.position, 1f);
    }
    [ContextMenu("Test Stop")]
    public void TestStop()
    {
        HideSphere();
    }

    /// <summary>
    /// Example: _sizeScale 1.5 sets the particle shape radius to 3 and ends with the sphere at
    /// scale 1.5 on each axis.
    /// </summary>
    public void InitializeSphere(Vector3 _pos, float _sizeScale)
    {
        if (ThreadCo != null)
        {
            StopCoroutine(ThreadCo);
        }

        ThreadCo = Thread(_pos, _sizeScale);
        StartCoroutine(ThreadCo);
    }
    public void HideSphere()
    {
        if (ThreadCo != null)
        {
            StopCoroutine(ThreadCo);
        }

        ThreadCo = Hide();
        StartCoroutine(ThreadCo);
    }

    /// <summary>
    /// Sets position, the flat starting scale and the particle radius while the sphere is still
    /// inactive, then shows it after one frame and grows it over about one second.
    /// </summary>
    public IEnumerator Thread(Vector3 _pos, float _sizeScale)
    {
        transform.position = _pos;
        sphere.localScale = flatScale * _sizeScale;
        ParticleSystem.ShapeModule s = ps.shape;
        s.radius = 2f * _sizeScale;

        yield return null;

        sphere.gameObject.SetActive(true);
        ps.EnableEmission(true);

        for (float i = 0f; i < 1f; i += Time.deltaTime)
        {
            // LerpUnclamped lets showCurve values above 1 overshoot full size before the final
            // snap.
            sphere.localScale = Vector3.LerpUnclamped(flatScale, Vector3.one, showCurve.Evaluate(i)) * _sizeScale;
            yield return null;
        }
        sphere.localScale = Vector3.one * _sizeScale;
    }

    /// <summary>
    /// Stops emission first, then shrinks from whatever scale the sphere has now, so hiding
    /// part-way through growing does not jump.
    /// </summary>
    public IEnumerator Hide()
    {
        ps.EnableEmission(false);
        Vector3 startScale = sphere.localScale;
        yield return null;

        for (float i = 0f; i < 1f; i += Time.deltaTime)
        {
            sphere.localScale = Vector3.Lerp(startScale, Vector3.zero, i);
            yield return null;
        }
        sphere.localScale = Vector3.zero;

        yield return null;

        sphere.gameObject.SetActive(false);

        yield return null;

        // Added only after deactivation, at the very end of the hide sequence.
        Global.earthQuake.pSphere.Add(this);
    }
}
