/*
 * Gives a music blessing to AIs that enter the trigger of a paid item whose hp is above zero and
 * whose isb is null. The item's root, a piano or a stage chosen by rType, must have a performer
 * posted and active. OnTriggerEnter and CheckIfPlaying use the same test. With rType None, neither
 * root is read and the test always fails.
 */
using ConsoleExtension;
using UnityEngine;

public class RangedMusic : MonoBehaviour
{
    //FOR BUFF
    public Item item;

    public enum RootType
    {
        None,
        Stage,
        Piano
    }

    public RootType rType;
    public Piano piano;
    public PerformStage stage;
    public float effectiveDist;
    public SphereCollider detectionSphere;

    public void OnTriggerEnter(Collider other)
    {
        // Only colliders named D count, and they must carry an AIDetect whose AI is not already
        // music-blessed; MusicBless receives this component.
        if (item.paid && item.isb == null && item.hp > 0.0f)
            if (string.Equals(other.transform.name, "D"))
            {
                if (!(other.transform.GetComponent<AIDetect>().aic.musicBlessed))
                {
                    bool test = false;
                    if (rType == RootType.Piano)
                    {
                        if (piano.posted != null)
                        {
                            if (piano.activePosted)
                                test = true;
                        }
                    }
                    if (rType == RootType.Stage)
                    {
                        if (stage.posted != null)
                        {
                            if (stage.activePosted)
                                test = true;
                        }
                    }
                    if (test)
                        other.transform.GetComponent<AIDetect>().aic.MusicBless(this);
                }
            }
    }

    /// <summary>
    /// A piano whose posted is set but whose activePosted is false returns false here, and so does
    /// any root with nothing posted.
    /// </summary>
    public bool CheckIfPlaying()
    {
        bool test = false;
        if (rType == RootType.Piano)
        {
            if (piano.posted != null)
            {
                if (piano.activePosted)
                    test = true;
            }
        }
        if (rType == RootType.Stage)
        {
            if (stage.posted != null)
            {
                if (stage.activePosted)
                    test = true;
            }
        }

        return test;
    }
}
