/*
 * Blesses AIs with fire as they pass a hearth item, but only when the item is paid, has hp above
 * zero and its isb is null. OnTriggerEnter applies the cooldown and the blessed check, then starts
 * AddFire. AddFire flies a particle projectile from the hearth to the AI over about a second,
 * calls FireBless, starts FollowTarget for the lingering effect, uses the item once and sends the
 * particles back home. lastCast is the cooldown clock shared by every trigger on this hearth.
 */
using System.Collections;
using ConsoleExtension;
using UnityEngine;

public class RangedFireHearth : MonoBehaviour
{
    public Item item;
    public ParticleSystem ps;
    public Transform root;
    public ParticleSystem blessSpark;
    public TrailRenderer trail;
    public GameObject fireBlessFX;
    public Transform fbPivot;
    public float rotationSpeed;
    public ParticleSystem[] psArr;
    public ParticleSystem skinFire;
    public AudioSource speaker;
    public AudioClip idleBurn;
    public AudioClip blessSound;
    public AudioClip explodeSound;
    /// <summary>
    /// Starts at -10 so a cast works right after level load: at time 0, 0 - (-10) = 10 already
    /// exceeds the default frequency of 5.
    /// </summary>
    float lastCast = -10.0f;
    public float frequency = 5;
    Vector3 offset = Vector3.up;
    Vector3 targetOffset = new Vector3(0, 1.5f, 0);
    public float duration = 4;

    public void OnTriggerEnter(Collider other)
    {
        if (item.paid && item.hp > 0.0f && item.isb == null)
            if (Time.timeSinceLevelLoad - lastCast > frequency && string.Equals(other.transform.name, "D"))
            {
                if (!other.transform.GetComponent<AIDetect>().aic.fireBlessed)
                {
                    // The cooldown is stamped before the coroutine starts, so another entry within
                    // frequency seconds is ignored even while the flight is still running.
                    lastCast = Time.timeSinceLevelLoad;
                    StartCoroutine(AddFire(other.transform.GetComponent<AIDetect>().aic));
                }
            }
    }

    public IEnumerator AddFire(AIController aic)
    {
        // Set before the first yield, so any hearth's trigger check sees this AI as blessed at
        // once and will not start a second flight.
        aic.fireBlessed = true;
        yield return null;
        Transform target = null;
        if (aic != null)
            target = aic.transform;

        Vector3 startingPos = transform.position + offset;
        yield return null;
        blessSpark.Emit(40);
        speaker.PlayOneShot(explodeSound);
        yield return new WaitForSeconds(0.5f);
        SyleTor.EnableEmission(ps,true);
        trail.enabled = true;
        // The flight lasts about one second, with i as the lerp fraction. The end point is read
        // again every frame, so a moving target is tracked. If the target is destroyed, the
        // particles stop where they are and the trail is switched off.
        for (float i = 0; i < 1.0f; i += Time.deltaTime)
        {
            if (target != null)
                ps.transform.position = Vector3.Lerp(startingPos, target.position + targetOffset, i);
            if (target == null) {
              trail.enabled = false;
            }
            yield return null;
        }
        // Only a target that survived the flight gets the bless sound, the follow effect and
        // FireBless; item.Use and the particle reset below run in either case.
        if (target != null)
        {
			
			speaker.PlayOneShot(blessSound);
			
            ps.transform.position = target.position + targetOffset;
            yield return null;
            StartCoroutine("FollowTarget", target);
            aic.FireBless();
        }
        yield return null;
        item.Use();
        trail.enabled = false;
        SyleTor.EnableEmission(ps,false);
        ps.transform.position = transform.position;
    }

    public IEnumerator FollowTarget(Transform _target)
    {
        yield return new WaitForSeconds(0.3f);
        fireBlessFX.transform.position = _target.position;
        fbPivot.gameObject.SetActive(true);
        SyleTor.EnableEmission(skinFire, true);
        foreach (ParticleSystem particle in psArr)
            SyleTor.EnableEmission(particle, true);
        yield return null;

        // Keeps the effect on the target for duration seconds (4 by default) while the pivot spins
        // at rotationSpeed degrees per second. If the target is destroyed, the effect stays where
        // it was and keeps spinning.
        for (float i = 0; i < duration; i += Time.deltaTime)
        {
            if (_target != null)
                fireBlessFX.transform.position = _target.position;
            fbPivot.Rotate(Vector3.up * Time.deltaTime * rotationSpeed);
            yield return null;
        }
        foreach (ParticleSystem particle in psArr)
            SyleTor.EnableEmission(particle, false);

        SyleTor.EnableEmission(skinFire, false);
        fbPivot.gameObject.SetActive(false);
    }
}
