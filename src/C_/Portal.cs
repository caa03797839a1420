/*
 * Runs guest arrivals at one portal by lazily creating a child object with a PortalCoroutine and
 * restarting its sequence on each request. StopThread turns off the three particle effects,
 * collapses ps to zero depth, and stops and destroys that helper.
 */
using UnityEngine;

public class Portal : MonoBehaviour
{
    public Transform spawnPoint;
    public Transform exitPoint;
    public RoomInt ri;
    public Transform ps;    // Scaling in/out
    public ParticleSystem spark;
    public ParticleSystem burner;
    public ParticleSystem blink;

    public PortalCoroutine pc;
    public GameObject coroutineObj;

    public void RequestGuest()
    {
        // The helper is reused between requests; after StopThread destroys it, Unity's null check
        // reports it as gone and the next request builds a new one.
        if (pc == null)
        {
            GameObject coroutine = Instantiate(coroutineObj, transform);
            pc = coroutine.AddComponent<PortalCoroutine>();
        }

        pc.StartThread();
    }

    public void StopThread()
    {
        SyleTor.EnableEmission(spark, false);
        SyleTor.EnableEmission(burner, false);
        SyleTor.EnableEmission(blink, false);

        ps.localScale = new Vector3(1, 1, 0);

        if (pc != null)
        {
            pc.StopThread();
            Destroy(pc.gameObject);
        }
    }
}
