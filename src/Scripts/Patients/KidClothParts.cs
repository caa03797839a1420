/*
 * Spawns clothing pieces that burst apart, settle, and sink out of view before the object is
 * destroyed. Awake plays a random sound and starts Thread when a speaker is assigned. Initialize
 * places each part from parallel position and rotation arrays, pushes it with an explosion force,
 * and also starts Thread. Thread posts a reputation message when a speaker exists, then waits,
 * freezes the parts' physics, disables their colliders, lowers the whole object and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KidClothParts : MonoBehaviour
{
    public GameObject[] parts;

    public AudioSource speaker;
    public AudioClip[] sounds;

    private void Awake()
    {
        if (speaker != null)
        {
            speaker.PlayOneShot(sounds[Random.Range(0,sounds.Length)]);
            StartCoroutine("Thread");
        }

    }

    /// <summary>
    /// _pos and _rot must have at least parts.Length entries, matched to parts by index.
    /// </summary>
    public void Initialize(Vector3[] _pos, Quaternion[] _rot)
    {
        for(int i = 0; i < parts.Length;i++)
        {
            parts[i].transform.position = _pos[i];
            parts[i].transform.rotation = _rot[i];
            parts[i].GetComponent<Rigidbody>().AddExplosionForce(200, transform.position, 15.0f);
        }
        StartCoroutine("Thread");
    }

    public IEnumerator Thread()
    {
        yield return null;
        if (speaker != null)
        {
            QuickMsg _msg = new QuickMsg();
            _msg.colorRef = 4;
            _msg.textContent = "You are awarded with 15 reputation for exposing two minors posing as an adult.";
            Global.quickMsgController.AddMsg(_msg);
        }
        yield return new WaitForSeconds(2);
       
        // Each part is frozen in a separate frame, and every part needs a Rigidbody and, below, a
        // MeshCollider.
        for(int i = 0; i < parts.Length; i++)
        {
            parts[i].GetComponent<Rigidbody>().useGravity = false;
            parts[i].GetComponent<Rigidbody>().isKinematic = true;
            yield return null;
        }
        
        yield return null;
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].GetComponent<MeshCollider>().enabled = false;
        }
        yield return null;
        yield return new WaitForSeconds(10);
        // Sinks at 0.2 units per second for about ten seconds of scaled time, roughly 2 units in
        // total, before the object is destroyed.
        for(float i = 0; i < 10; i += Time.deltaTime)
        {
            transform.position += Vector3.down * Time.deltaTime * 0.2f;
            yield return null;
        }
        Destroy(transform.gameObject);
        
        
    }


}
