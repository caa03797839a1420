/*
 * Holds four scene transforms and starts its Thread coroutine from Start; that coroutine waits one
 * frame and then finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BreweryMixer : MonoBehaviour
{
    public Transform armObj;
    public Transform rotatorObj;
    public Transform horizontalObj;
    public Transform spoonObj;

    void Start()
    {
        StartCoroutine(Thread());
    }

    public IEnumerator Thread()
    {
        yield return null;
    }
}
