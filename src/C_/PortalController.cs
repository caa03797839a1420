/*
 * Brings guests in through portals. PortalController works through the desk director's tc_portal
 * list, taking the first portal and asking it for a guest. Each PortalCoroutine then waits a
 * random delay, opens the portal, spawns a guest and closes the portal again. Finally it hands the
 * portal back to the desk director and lets the guest decide what to do.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PortalController : MonoBehaviour
{
    private void Awake()
    {
        Global.portalController = this;
    }

    public IEnumerator Thread()
    {
        yield return null;

        // Serves at most one portal per second and waits an extra 3 seconds when the list is
        // empty. Nothing here starts this enumerator, so a caller must pass it to StartCoroutine.
        while (true)
        {
            if (Global.deskDirector.tc_portal.Count > 0)
            {
                Global.deskDirector.tc_portal[0].GetComponent<Portal>().RequestGuest();
                Global.deskDirector.tc_portal.RemoveAt(0);
            }

            yield return new WaitForSeconds(1);

            if (Global.deskDirector.tc_portal.Count == 0)
            {
                yield return new WaitForSeconds(3);
            }
        }
    }
}

public class PortalCoroutine : MonoBehaviour
{
    private Portal portal;

    public void StartThread()
    {
        // Started by name so that StopThread can cancel it with StopCoroutine by the same name.
        StartCoroutine("Thread");
    }

    public void StopThread()
    {
        StopCoroutine("Thread");
    }

    public IEnumerator Thread()
    {
        yield return null;

        portal = transform.parent.GetComponent<Portal>();
        // Arrival delay is drawn from the current level's portal range.
        float rand = UnityEngine.Random.Range(Global.currentLevel.minPortalArrival, Global.currentLevel.maxPortalArrival);
        yield return new WaitForSeconds(rand);

        SyleTor.EnableEmission(portal.spark, true);
        SyleTor.EnableEmission(portal.burner, true);

        // Opens over about 0.7 s (1 / 1.4); the closing loop below takes about 3.3 s (1 / 0.3).
        for (float i = 0; i < 1; i = i + (Time.deltaTime * 1.4f))
        {
            portal.ps.localScale = new Vector3(1, 1, i);
            yield return null;
        }

        portal.ps.localScale = new Vector3(1, 1, 1);

        GameObject spawnedGuest = null;

        Global.guest.SpawnGuest(false, portal.spawnPoint, out spawnedGuest);

        AIController aic = spawnedGuest.GetComponent<AIController>();

        // The guest is registered with the portal furniture's root while it emerges, and removed
        // two frames after the portal is returned.
        portal.ri.furniture.root.AddAI(aic);
        SyleTor.EnableEmission(portal.blink, true);

        yield return null;
        yield return null;

        SyleTor.EnableEmission(portal.spark, false);
        SyleTor.EnableEmission(portal.burner, false);

        for (float i = 1; i > 0; i = i - (Time.deltaTime * 0.3f))
        {
            portal.ps.localScale = new Vector3(1, 1, i);
            yield return null;
        }

        portal.ps.localScale = new Vector3(1, 1, 0);
        SyleTor.EnableEmission(portal.blink, false);

        // Returns the portal to the desk director's tracking, presumably so it can be requested
        // again.
        Global.deskDirector.AddFurnitureRoomInt(portal.ri, false);

        yield return null;
        yield return null;

        portal.ri.furniture.root.RemoveAI(aic);

        aic.GetComponent<AI_guest>().Decide();
    }
}
