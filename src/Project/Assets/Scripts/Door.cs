/*
 * Drives one doorway: the animator's Open flag, open and close sounds, and the four path points
 * AIs walk through. OpenDoor records which AI opened it. CloseDoor only swings it shut when that
 * same AI closes it, though isOpen is cleared either way. Sounds play only when isOpen actually
 * changes. Decommission forces it open and Commission closes it again, and every method does
 * nothing when hasDoor is false.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    public bool hasDoor = true;
    public Animator doorAnim;
    public Transform entryPoint;
    public Transform entryExitPoint;
    public Transform exitPoint;
    public Transform exitExitPoint;
    public AIController current;
    public AudioSource speaker;
    public AudioClip openSound;
    public AudioClip closeSound;
    public bool isOpen = false;
    public Transform furnitureDetectQuad;

    /// <summary>
    /// Editor menu action that resets the four points to fixed local offsets.
    /// </summary>
    [ContextMenu("UpdateDoorPointPos")]
    public void UpdateDoorPointPos()
    {
        entryPoint.localPosition = new Vector3(0.127f, 0, 1.273f); entryExitPoint.localPosition = new Vector3(-0.061f, 0, -1.668f);
        exitPoint.localPosition = new Vector3(0.388f, 0, -1.35f); exitExitPoint.localPosition = new Vector3(-0.111f, 0, 1.151f);
    }

    public void ShowDoor()
    {
        if (hasDoor)
        {
            doorAnim.gameObject.SetActive(true);
            isOpen = false;
        }        
    }

    public void OpenDoor(AIController _incoming)
    {
        if (hasDoor)
        {
            doorAnim.SetBool("Open", true);
            // Checking isOpen first keeps repeated opens by passing AIs from replaying the sound.
            if (isOpen==false)
            {
                speaker.PlayOneShot(openSound);
            }
            current = _incoming;
            isOpen = true;
        }  
    }

    public void CloseDoor(AIController _incoming)
    {
        if (hasDoor)
        {
            // A close by any AI other than the last opener leaves the animation open.
            if (_incoming == current)
            {
                doorAnim.SetBool("Open", false);
            }
            if (isOpen == true)
            {
                speaker.PlayOneShot(closeSound);
            }
            isOpen = false;
        }  
    }

    public void DecommissionDoor()
    {
        if (hasDoor)
        {
            doorAnim.SetBool("Open", true);
            isOpen = true;
        }  
    }

    public void CommissionDoor()
    {
        if (hasDoor)
        {
            // If the door object is inactive the animator cannot take the flag, so ShowDoor
            // activates it and resets isOpen instead.
            if (doorAnim.isActiveAndEnabled)
            {
                doorAnim.SetBool("Open", false);
                isOpen = false;
            }
            else if (!doorAnim.isActiveAndEnabled)
            {
                ShowDoor();
            }
        }
    }
}
