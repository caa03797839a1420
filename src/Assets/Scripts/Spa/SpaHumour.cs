/*
 * Plays a spa humour effect at humourRoot on a random basis while the furniture can host it. Each
 * pass checks that the furniture has a root, that rim.roomInts[1] is listed in
 * Global.deskDirector.hs_Bath, and that the room box exists with its collider enabled. It then
 * rolls 1 in 20 to start an object from Global.humour, but never while AI is tied to the furniture
 * or it is being relocated. If the conditions fail, a playing object is stopped and the loop waits
 * 3 extra seconds. Every pass ends with a 1 second wait. state mirrors the current verdict each
 * time it changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpaHumour : MonoBehaviour
{
    public enum State { CantHumour, Humour }
    public Furniture furniture; // set in inspector
    public RoomIntMulti rim; // set in inspector
    public Transform humourRoot; // set in inspector

    public State state;
    bool humourIsPlaying;
    SpaHumourObj s;

    private void Awake()
    {
        StartCoroutine(CheckHumour());
    }

    public IEnumerator CheckHumour()
    {
        yield return null; // init

        while (true)
        {
            bool canHumour = true;

            if (furniture.root == null)
            {
                canHumour = false;
            }
            if (furniture.root != null)
            {
                if (!Global.deskDirector.hs_Bath.Contains(rim.roomInts[1]))
                {
                    canHumour = false;
                }
                if (furniture.root.roomBox == null)
                {
                    canHumour = false;
                }
                if (furniture.root.roomBox != null && !furniture.root.roomBox.boxCollider.enabled)
                {
                    canHumour = false;
                }
            }

            if (canHumour)
            {
                // At this point state shows only whether the room allows humour, before the random
                // roll.
                state = State.Humour;
            }
            else if (!canHumour)
            {
                state = State.CantHumour;
            }

            // Values 1 to 19 block a new start, giving a 1 in 20 chance per pass; when humour is
            // already playing the roll is ignored so it keeps going.
            int rand = Random.Range(0, 20);
            if (rand != 0 && !humourIsPlaying)
            {
                canHumour = false;
            }

            if (canHumour && furniture.root != null && furniture.root.relocating)
            {
                canHumour = false; // if someone is relocating but it happened after the humour started to play
            }


            yield return null;

            // From here state can read CantHumour just because the roll failed, even in an
            // eligible room.
            if (canHumour)
            {
                state = State.Humour;
            }
            else if (!canHumour)
            {
                state = State.CantHumour;
            }

            if (canHumour && furniture.root.relatedAIC.Count != 0) // we dont want AI mess with the special effect
            {
                canHumour = false;
            }

            if (canHumour && !humourIsPlaying)
            {
                GameObject gO = Global.humour.RequestSpaObj();
                gO.transform.position = humourRoot.position;
                gO.transform.rotation = humourRoot.rotation;
                // Yaw is either fully random or one of 0, 90, 180 or 270 degrees, as chosen by the
                // object's own flags.
                if (gO.GetComponent<SpaHumourObj>().randomizeRotation)
                {
                    if (!gO.GetComponent<SpaHumourObj>().randomizeAtNinety)
                    {
                        gO.transform.eulerAngles += new Vector3(0f, Random.Range(0f, 360f), 0f);
                    }
                    else if (gO.GetComponent<SpaHumourObj>().randomizeAtNinety)
                    {
                        float rotationAmount = 90f * Random.Range(0, 4);
                        gO.transform.eulerAngles += new Vector3(0f, rotationAmount, 0f);
                    }
                    
                }
                s = gO.GetComponent<SpaHumourObj>();
                humourIsPlaying = true;
                s.Play();
            }

            // Stops the playing effect as soon as any check fails, then waits 3 seconds before the
            // usual 1 second pause.
            if (!canHumour)
            {
                if (humourIsPlaying && s != null)
                {
                    s.Stop();
                    humourIsPlaying = false;
                }

                if (canHumour)
                {
                    state = State.Humour;
                }
                else if (!canHumour)
                {
                    state = State.CantHumour;
                }
                yield return new WaitForSeconds(3f);

                if (canHumour)
                {
                    state = State.Humour;
                }
                else if (!canHumour)
                {
                    state = State.CantHumour;
                }
            }

            if (canHumour)
            {
                state = State.Humour;
            }
            else if (!canHumour)
            {
                state = State.CantHumour;
            }

            yield return new WaitForSeconds(1f); // so we don't initiate more than once a second

            if (canHumour)
            {
                state = State.Humour;
            }
            else if (!canHumour)
            {
                state = State.CantHumour;
            }
        }
    }
}
