using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawnSequencer : MonoBehaviour
{
    public Animator controller;
    public Animator anim;
    public GameObject jumpFX;
    public GameObject enemyObj;
    public AudioSource speaker;
    public AudioClip[] sounds;

    public void Activate()
    {
        StartCoroutine("ChuteCo");
    }
    public IEnumerator ChuteCo()
    {
        jumpFX.SetActive(false);
        controller.gameObject.SetActive(true);
        float totalLength = 40f;
        // Uses random 5 to 10 second gaps, with the last clamped to the time remaining, so waits
        // of 7, 9, 6, 8 and 10 end exactly at 40 with five sounds.
        while(totalLength > 0)
        {
            float wait = Random.Range(5f, 10f);
            if(wait >= totalLength)
            {
                wait = totalLength;
            }
            yield return new WaitForSeconds(wait);
            totalLength -= wait;
            speaker.PlayOneShot(sounds[Random.Range(0, sounds.Length)]);

        }
    }

    
    public IEnumerator DropCo()
    {
        anim.gameObject.SetActive(false);
        GameObject obj = GameObject.Instantiate(enemyObj, anim.transform.position, anim.transform.rotation);
        // StartForNew runs before AddEnemy, and the sequencer destroys itself about 3.1 seconds
        // later.
        obj.GetComponent<AI_Enemy>().StartForNew();
        Global.enemyManager.AddEnemy(obj.GetComponent<AI_Enemy>());
         yield return new WaitForSeconds(0.1f);
        jumpFX.SetActive(true);
        yield return new WaitForSeconds(3f);
        Destroy(gameObject);
    }
}
