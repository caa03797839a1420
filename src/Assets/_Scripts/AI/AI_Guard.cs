/*
 * Drives a guard character. Each Decide call picks a random state label, and every sixth call
 * sends the guard to a random purchased property; the other calls have it roam the tavern. Once
 * Decide has run, clicking the guard kicks it out. This pays gold, award money and reputation,
 * then swaps the guard for a kicked-guard prefab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AI_Guard : MonoBehaviour
{

    public SkinnedMeshRenderer mr;
    AIController ai;
    public GameObject kickedGuard;
    public Transform shield;
    public Transform spear;

    bool kickedOut;
    bool canBeKickedOut;

    /// <summary>
    /// Display labels; Decide picks one at random and needs at least one entry.
    /// </summary>
    public string[] guardState;

    int moveToNextBuildingCounter = 0;

    void Awake()
    {
        ai = GetComponent<AIController>();
    }

    // kick guards out
    public void OnMouseDown()
    {
        // canBeKickedOut is set only at the end of Decide, and kickedOut stops a second click from
        // paying twice.
        if (canBeKickedOut && !kickedOut)
        {
            kickedOut = true;

            Global.money.AddGold(15, transform.position);
            Global.policy.thisMonth.award += 15;
            Global.tavern.AddRep(15);

            mr.enabled = false;
            GetComponent<CapsuleCollider>().enabled = false;
            GameObject g = Instantiate(kickedGuard, transform.position, transform.rotation) as GameObject;
            // Index 0 is the spear and index 1 is the shield. AI_GuardKicked passes both arrays on
            // in this order.
            Vector3[] pos = new Vector3[] { spear.position, shield.position };
            Quaternion[] rot = new Quaternion[] { spear.rotation, shield.rotation };
            g.GetComponent<AI_GuardKicked>().Initialize(pos, rot);

            ai.DestroyAI();
        }
    }

    public void EnterTavern(Transform _target)
    {
        Global.feedback.AddGuest();
        StartCoroutine(ai.nav.MoveToNearestGate(_target));
    }

    public void Decide()
    {
        ai.aState = guardState[Random.Range(0, guardState.Length)];
        moveToNextBuildingCounter++;
        // The counter reaches 6 on the sixth call and then resets, so the guard travels on every
        // sixth Decide.
        if (moveToNextBuildingCounter > 5)
        {
            moveToNextBuildingCounter = 0;
            StartCoroutine(GoToAnotherProperty());
        }
        else if (moveToNextBuildingCounter <= 5)
        {
            // Stay in tavern
            StartCoroutine(ai.nav.FreeRoam(false, false, false));
        }
        canBeKickedOut = true;
    }

    public IEnumerator GoToAnotherProperty()
    {
        Property p = GetProperty();
        if (p != null)
        {
            yield return StartCoroutine(ai.nav.MoveToProperty(p));
        }
        // When no property is purchased, GetProperty returns null, so Decide runs again without
        // any movement.
        SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
    }

    Property GetProperty()
    {
        List<Property> ps = new List<Property>();
        for (int i = 0; i < Global.currentLevel.properties.Count; i++)
        {
            if (Global.currentLevel.properties[i].purchased)
            {
                ps.Add(Global.currentLevel.properties[i]);
            }
        }
        Property p = null;
        if (ps.Count > 0)
        {
            p = ps[Random.Range(0, ps.Count)];
        }
        return p;
    }

}
