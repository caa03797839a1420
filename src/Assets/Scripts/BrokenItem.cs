/*
 * Plays a break sound when an instance wakes after the load curtain has cleared, at most once per
 * 0.1 seconds of level time across all instances.
 */
using UnityEngine;

public class BrokenItem : MonoBehaviour
{
    public AudioSource speaker;

    private void Awake()
    {
        // The shared timestamp in Global makes several items that break in the same instant
        // produce one sound rather than a stack of them.
        if (Global.loadAnimator.curtainCleared && Time.timeSinceLevelLoad - Global.brokenSoundChecker > 0.1f)
        {
            Global.brokenSoundChecker = Time.timeSinceLevelLoad;
            speaker.Play();
        }
    }
}
