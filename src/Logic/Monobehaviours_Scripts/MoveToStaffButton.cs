/*
 * Toggles the animator's "Play" flag to start or stop the button's animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveToStaffButton : MonoBehaviour
{
    public Animator anim;

    public void PlayAnimation ()
    {
        anim.SetBool ("Play", true);
    }

    public void StopAnimation ()
    {
        anim.SetBool ("Play", false);
    }
}
