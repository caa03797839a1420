/*
 * Plays out a kicked guard. It plays a random sound, posts a reputation message and spawns a parts
 * prefab posed from the spear and shield transforms it was given. After a pause it leaves the
 * tavern while its run style blends up to full.
 */
using UnityEngine;
using System.Collections;

public class AI_GuardKicked : MonoBehaviour
{

    public Animator anim;
    public AudioSource speaker;
    public AudioClip[] sounds;
    public GameObject part;
    Vector3[] pos;
    Quaternion[] rot;

    /// <summary>
    /// Must be called right after spawning, because AnimatePos reads pos and rot.
    /// </summary>
    public void Initialize(Vector3[] _pos, Quaternion[] _rot)
    {
        speaker.PlayOneShot(sounds[Random.Range(0, sounds.Length)]);
        pos = _pos;
        rot = _rot;
        StartCoroutine("AnimatePos");
    }

    public IEnumerator AnimatePos()
    {
        yield return null;

        QuickMsg qm = new QuickMsg();
        qm.colorRef = 4;
        qm.textContent = "You are awarded with 15 reputation for kicking local guards on duty.";
        Global.quickMsgController.AddMsg(qm);

        yield return new WaitForSeconds(0.1f);

        GameObject g = Instantiate(part, transform.position, transform.rotation) as GameObject;
        g.GetComponent<KidClothParts>().Initialize(pos, rot);

        yield return new WaitForSeconds(3.5f);

        anim.SetBool("CanMove", true);
        // Leaving starts as a separate coroutine, so the run-style blend below plays while the
        // guard is moving.
        StartCoroutine(GetComponent<Navigate>().LeaveTavern(true));

        yield return new WaitForSeconds(3.0f);

        // Animate running style
        for (float i = 0.0f; i < 1.0f; i += Time.deltaTime)
        {
            anim.SetFloat("RunStyle", i);
            yield return null;
        }
        anim.SetFloat("RunStyle", 1.0f);
    }

}
