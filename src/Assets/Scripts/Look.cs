/*
 * Drives an Animator's look-at IK toward a target. The coroutines ramp the weight from 0 to 1 over
 * half a second, or back to 0 over about 0.67 s, and OnAnimatorIK applies the current weight and
 * position on each IK pass.
 */
using UnityEngine;
using System.Collections;

public class Look : MonoBehaviour
{
    Animator anim;

    bool look = false;

    float lookWeight = 0;
    Transform lookTarget;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    void OnAnimatorIK()
    {
        // A destroyed or unset target turns looking off, so the position is never read from a null
        // transform.
        if (lookTarget == null)
        {
            look = false;
            lookWeight = 0;
        }
        if (look)
        {
            anim.SetLookAtWeight(lookWeight);
            anim.SetLookAtPosition(lookTarget.position);
        }
    }

    public IEnumerator LookAtTarget(Transform _target)
    {
        lookTarget = _target;
        look = true; 
        float i = 0;
        while (i < 1)
        {
            lookWeight = i;
            yield return null;
            i += Time.deltaTime * 2;
        }
        lookWeight = 1;
    }

    public IEnumerator StopLookAtTarget()
    {
        float i = 1;
        while (i > 0)
        {
            lookWeight = i;
            yield return null;
            i -= Time.deltaTime * 1.5f;
        }
        lookWeight = 0;
        look = false;
    }
}
