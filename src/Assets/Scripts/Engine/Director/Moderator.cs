/*
 * Clears NPCs that seem stuck at the front of the restroom queue. Awake starts an endless
 * coroutine that first waits 30 seconds. After that it looks every four to six seconds, but only
 * while toilets exist and someone is waiting. It notes the front NPC's position and waits five to
 * seven seconds. If that NPC is still first and has moved less than 1.5 units, it waits two more
 * seconds; if it is still first then, the NPC is reset through Global.aiReset and removed from the
 * queue.
 */
using UnityEngine;
using System.Collections;

public class Moderator : MonoBehaviour
{
    void Awake()
    {
        StartCoroutine(ModerateRestroomQueue());
    }

    public IEnumerator ModerateRestroomQueue()
    {
        yield return new WaitForSeconds(30f);

        while (true)
        {
            if (Global.deskDirector.rr_ToiletObj.Count > 0 && Global.deskDirector.rr_Toilet.Count > 0 && Global.aiQueue.restroomQueue.Count > 0)
            {
                AIController aic = Global.aiQueue.restroomQueue[0];
                Vector3 pos = aic.transform.position;
                yield return new WaitForSeconds(4f);
                float rand = Random.Range(1f, 3f);
                yield return new WaitForSeconds(rand);
                // The queue can change during the waits, so the front is compared again before
                // acting.
                if (Global.aiQueue.restroomQueue.Count > 0 && aic == Global.aiQueue.restroomQueue[0])
                {
                    Vector3 pos2 = aic.transform.position;
                    float dist = Vector3.Distance(pos, pos2);
                    if (dist < 1.5f)
                    {
                        yield return new WaitForSeconds(2f);
                        if (Global.aiQueue.restroomQueue.Count > 0 && aic == Global.aiQueue.restroomQueue[0])
                        {
                            Global.aiReset.Reset(aic);
                            Global.aiQueue.restroomQueue.RemoveAt(0);
                            Debug.Log("Moderator force removed NPC from restroom Queue");
                        }
                    }
                }
            }

            yield return new WaitForSeconds(3f);
            float randWait = Random.Range(1f, 3f);
            yield return new WaitForSeconds(randWait);
        }
    }
}
