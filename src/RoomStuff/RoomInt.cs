/*
 * Marks one interaction point on a piece of furniture where an AI is posted: it holds the
 * transforms used to position that AI, an optional animated door, a particle effect and sounds.
 * Awake finds the owning Furniture; AutoDetect, run from the editor context menu, fills the hidden
 * fields from named children. OpenDoor and CloseDoor pair through current, so only the AI that
 * opened a door closes it. Leave clears posted and hands this point back to Global.deskDirector.
 */
using UnityEngine;

public class RoomInt : MonoBehaviour
{
    public AIController posted;

    [HideInInspector]
    public Furniture furniture;

    [HideInInspector]
    public Transform entryPoint;

    [HideInInspector]
    public Transform sitPoint;

    [HideInInspector]
    public Transform standPoint;

    [HideInInspector]
    public Transform heightCollider;

    public float heightOffSet;
    public float recoveryAdd;

    #region Door Open stuff
    [HideInInspector]
    public Animator doorAnim;

    [HideInInspector]
    public Transform exitPoint;

    public AIController current;
    #endregion Door Open stuff

    public ParticleSystem fx;

    #region SoundStuff
    [HideInInspector]
    public AudioSource speaker;

    public AudioClip sound;
    public AudioClip[] sounds;
    #endregion

    public Transform obj;
    public Transform objDefault;

    public RoomInt rootRoomInt;

    /// <summary>
    /// Looks for Furniture on this object, then its parent, then its grandparent, stopping at the
    /// first one found.
    /// </summary>
    void Awake()
    {
        furniture = GetComponent<Furniture>();
        if(furniture == null)
        {
            furniture = transform.parent.GetComponent<Furniture>();
        }
        if (furniture == null)
        {
            furniture = transform.parent.parent.GetComponent<Furniture>();
        }
    }

    public void PlayParticle()
    {
        SyleTor.EnableEmission(fx, true);
    }

    public void StopParticle()
    {
        SyleTor.EnableEmission(fx, false);
    }

    /// <summary>
    /// Records the incoming AI as current so a later CloseDoor from another AI leaves the door
    /// open.
    /// </summary>
    public void OpenDoor(AIController _incoming)
    {
        doorAnim.SetBool("Open", true);
        current = _incoming;
        speaker.PlayOneShot(Global.uiSound.doorClose);
    }

    public void CloseDoor(AIController _incoming)
    {
        if (_incoming == current)
        {
            doorAnim.SetBool("Open", false);
            speaker.PlayOneShot(Global.uiSound.doorClose);
        }
    }

    /// <summary>
    /// Forces the door open with no sound and no check of current; CommissionDoor closes it the
    /// same way.
    /// </summary>
    public void DecommissionDoor()
    {
        doorAnim.SetBool("Open", true);
    }

    public void CommissionDoor()
    {
        doorAnim.SetBool("Open", false);
    }

    public void PlaySound()
    {
        speaker.PlayOneShot(sound);
    }

    public void PlaySound(int _ref)
    {
        // _ref indexes sounds directly and must lie within the array.
        speaker.PlayOneShot(sounds[_ref]);
    }

    #region Set Up

    [ContextMenu("AutoDetectRoomInt")]
    public void AutoDetect()
    {
        if(speaker == null)
        {
            this.gameObject.AddComponent<AudioSource>();
        }
        speaker = GetComponent<AudioSource>();
        speaker.spatialBlend = 1f;
        speaker.outputAudioMixerGroup = FindObjectOfType<UISound>().fxGroup;
        string newText = string.Empty;
        if(speaker != null)
        {
            newText = newText + "speaker, ";
        }

        foreach (Transform child in transform)
        {
            if (child.name == "entryPoint")
            {
                entryPoint = child;
                newText = newText + child.name + ", ";
            }

            if (child.name == "sitPoint")
            {
                sitPoint = child;
                newText = newText + child.name + ", ";
            }

            if (child.name == "standPoint")
            {
                standPoint = child;
                newText = newText + child.name + ", ";
            }

            if (child.name == "exitPoint")
            {
                exitPoint = child;
                newText = newText + child.name + ", ";
            }

            if (child.name == "door")
            {
                doorAnim = child.GetComponent<Animator>();
                newText = newText + child.name + ", ";
            }

            if (child.name == "collider")
            {
                heightCollider = child;
                newText = newText + child.name + ", ";
            }
        }
        Debug.Log(newText);
    }

    #endregion Set Up

    /// <summary>
    /// Clears the posting before reporting this point to the desk director.
    /// </summary>
    public void Leave()
    {
        posted = null;
        Global.deskDirector.AddFurnitureRoomInt(this, false);
    }
}
