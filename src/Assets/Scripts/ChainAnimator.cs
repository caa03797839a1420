/*
 * Switches the speed panel between locked and unlocked: unlocking hides the lock and chain, shows
 * the unlock animation, stops the lock image taking clicks and plays a sound; locking restores
 * them without a sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChainAnimator : MonoBehaviour
{
    public Image lockImg;
    public GameObject lockPivot;
    public GameObject chainObj;
    public Animator unlockAnimation;
    /// <summary>
    /// Readable state flag that the two methods below keep in step with the visuals.
    /// </summary>
    public bool speedPanelShowing;

    public void EnableSpeedPanel()
    {
        speedPanelShowing = true;
        lockPivot.SetActive(false);
        chainObj.SetActive(false);
        unlockAnimation.gameObject.SetActive(true);
        lockImg.raycastTarget = false;
        Global.uiSound.PlayClockUnlockSound();
    }

    public void DisableSpeedPanel()
    {
        speedPanelShowing = false;
        lockPivot.SetActive(true);
        chainObj.SetActive(true);
        unlockAnimation.gameObject.SetActive(false);
        lockImg.raycastTarget = true;
    }
}
