using System.Collections.Generic;
using UnityEngine;

/// <summary>This is just to pool in some "humour" into the game (vs
/// ambient and atmospheric, since that is all very serious)</summary>
public class Humour : MonoBehaviour {
    public GameObject teleportCylinderObj;
    public List<GameObject> teleportCylinderList = new List<GameObject>();

    // --------
    // Arcane study guest effects
    
    [Header("[Arcane Study] =============================================================")]
    public GameObject[] fxObjs;

    [HideInInspector]
    public List<GameObject> available = new List<GameObject>();
    [HideInInspector]
    public int nextToSpawn;
    [HideInInspector]
    public bool haveCreatedAll;
    [HideInInspector]
    public bool[] created;

    // --------
    // Gym

    [Header("[Gym] =========================================================================")]
    public GymHitFX[] hitObj;
    public int hit_nextToSpawn;

    // --------
    // Spa

    [Header("[Spa] =========================================================================")]
    public List<GameObject> spa_available = new List<GameObject>();
    public GameObject[] spaObj;
    public int spa_nextToSpawn;
    public bool spa_haveCreatedAll;
    public bool[] spa_created;

    // =======================================================
    // :::
    // :::                   I N I T
    // :::
    // =======================================================

    private void Awake() {
        // Other scripts reach this object through Global.humour. It is set in Awake so it is in
        // place before any Start requests effects.
        Global.humour = this;

        // The random start index varies which effect appears first. created must match fxObjs in
        // length.
        nextToSpawn = Random.Range(0, fxObjs.Length); //randomize nextToSpawn
        created = new bool[fxObjs.Length];
    }

    public void AddTeleportFX(Transform _targetAI) {

    }

    /// <summary>Requests try to find an available object from the list. Otherwise 
    /// we go through and create and return them. Plus all the sanity check</summary>
    public GameObject RequestFX() {
        // Pooling works in two phases. First, each prefab in fxObjs is instantiated once, starting
        // at the random index and wrapping. After that, returned objects are reused first, and a
        // new copy is made only when none is waiting.
        GameObject requested = null;

        if (haveCreatedAll) {
            // Create extras if we've created all and there isn't anything available. Otherwise take the available
            if (available.Count == 0) {
                // Extra copies keep cycling through the prefab types.
                requested = Instantiate(fxObjs[nextToSpawn], Vector3.zero, Quaternion.identity);
                nextToSpawn++;
            }
            else if (available.Count > 0) {
                requested = available[0];
                available.RemoveAt(0);
            }
        }
        else if (!haveCreatedAll) { // Create all the base objects instead
            requested = Instantiate(fxObjs[nextToSpawn], Vector3.zero, Quaternion.identity);
            // For example, with 3 prefabs and a start index of 2, the base objects are created in
            // the order 2, 0, 1. The check below then flips to reuse.
            created[nextToSpawn] = true;
            nextToSpawn++;
        }

        // Auto wraps back if at the end
        if (nextToSpawn >= fxObjs.Length)
            nextToSpawn = 0;

        // Sanity check to see if we've made all the base objects (thus can use 'available')
        bool endSanityCheck = true;
        for (int sanity = 0; sanity < created.Length; sanity++) {
            if (!created[sanity])
                endSanityCheck = false;
        }
        if (endSanityCheck)
            haveCreatedAll = true;

        return requested;
    }

    public void ReturnToAvailable(GameObject _gameObject) {
        // The Contains check stops one object from being queued twice, which would hand it out to
        // two requests.
        if (!available.Contains(_gameObject))
            available.Add(_gameObject);
    }

    // ========================================================================
    // ===
    // ===                   O T H E R
    // ===
    // ========================================================================
    #region Other

    #region Gym
    public void ShowHitFX(Vector3 _position) {
        // Position is clamped so the fx won't always leave the ground or go into the stratosphere
        Vector3 clampedPosition = _position;
        // Height is kept in [1, 2]. For example, 0.3 becomes 1 and 5 becomes 2.
        clampedPosition.y = Mathf.Clamp(clampedPosition.y, 1f, 2f);

        // hitObj is a fixed ring of effects. With 4 entries, the fifth hit moves and replays the
        // first one, even if it is still playing.
        hitObj[hit_nextToSpawn].transform.position = clampedPosition;

        hitObj[hit_nextToSpawn].Play();

        hit_nextToSpawn++;
        if (hit_nextToSpawn >= hitObj.Length)
            hit_nextToSpawn = 0;
    }
    #endregion

    #region Spa
    /// <summary>
    /// Uses the same two-phase pooling as RequestFX. spa_created is not allocated in Awake, so it
    /// must be set to the same length as spaObj in the inspector.
    /// </summary>
    public GameObject RequestSpaObj() {
        GameObject requested = null;

        if (spa_haveCreatedAll) {
            // Create extras if we've created all and there isn't anything available. Otherwise take the available
            if (spa_available.Count == 0) {
                requested = Instantiate(spaObj[spa_nextToSpawn], Vector3.zero, Quaternion.identity);
                spa_nextToSpawn++;
            } else if (spa_available.Count > 0) {
                requested = spa_available[0];
                spa_available.RemoveAt(0);
            }
        } else if (!spa_haveCreatedAll) { // Create all the base objects instead
            requested = Instantiate(spaObj[spa_nextToSpawn], Vector3.zero, Quaternion.identity);
            spa_created[spa_nextToSpawn] = true;
            spa_nextToSpawn++;
        }

        // Auto wraps back if at the end
        if (spa_nextToSpawn >= spaObj.Length)
            spa_nextToSpawn = 0;

        // Sanity check to see if we've made all the base objects (thus can use 'available')
        bool endSanityCheck = true;
        for (int sanity = 0; sanity < spa_created.Length; sanity++) {
            if (!spa_created[sanity])
                endSanityCheck = false;
        }
        if (endSanityCheck)
            spa_haveCreatedAll = true;

        return requested;
    }

    /// <summary>
    /// The Contains check stops a double return from giving one object to two requests.
    /// </summary>
    public void ReturnToAvailableSpa(GameObject _gameObject) {
        if (!spa_available.Contains(_gameObject))
            spa_available.Add(_gameObject);
    }
    #endregion

    #endregion
}
