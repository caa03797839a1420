using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>This class is responsible for resetting coins in the lobby
/// area (once they disappear because they're dropped into the trench).
/// We need to disable their Rigidbody while waiting. Uses basic
/// game object cycling too,</summary>
public class CoinDetector : MonoBehaviour {
    public List<GameObject> coin = new List<GameObject>();

    // Use this for initialization
    void Start() {
        StartCoroutine("DropCoinCo");
    }

    // Bit messy for trying to populate the coin before the foreach happens.
    private IEnumerator DropCoinCo() {
        // Coins must be direct children of this object. Each one found joins the queue, one per
        // frame.
        yield return null;
        // Find all the coin
        foreach (Transform child in transform) {
            coin.Add(child.gameObject);
            yield return null;
        }

        // Start dropping
        while (true) {
            Drop();
            yield return new WaitForSeconds(3);
        }
    }

    private void Drop() {
        // With an empty queue nothing drops until a coin leaves the trigger and is queued again.
        if (coin.Count > 0) {
            // Take the first in the pile and drop it again
            GameObject g = coin[0];
            // The list works as a queue: the oldest coin drops first, and reset coins go to the
            // back. One coin drops every 3 seconds.
            coin.RemoveAt(0);

            // Local x is spread across [-6, 6] at height 5, relative to this object.
            g.transform.localPosition = new Vector3(Random.Range(-6f, 6f), 5, 0);
            g.transform.rotation = Random.rotation;
            g.GetComponent<Rigidbody>().isKinematic = false;
            g.GetComponent<Renderer>().enabled = true;
        }
    }

    /// <summary>
    /// A coin leaving this trigger volume is hidden, frozen and queued for another drop.
    /// </summary>
    public void OnTriggerExit(Collider _other) {
        if (_other.gameObject.tag == "LobbyCoin") {
            ResetCoin(_other.gameObject);
        }
    }

    private void ResetCoin(GameObject _coin) {
        _coin.GetComponent<Rigidbody>().isKinematic = true;
        _coin.GetComponent<Renderer>().enabled = false;
        coin.Add(_coin);
    }
}
