using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>This class is responsible for the Guest Teleportation cylinder.
/// It just spins around, until it has deposited another guest.
/// Not perfectly synced with the head particle its attached to, 
/// as the particle head spins at a different rate.</summary>
public class teleportationCylinder : MonoBehaviour {
    public Transform cylinderObj;
    public ParticleSystem fx;
    public Vector3 spinRate;

    private void Awake() {
        StartCoroutine(SpinCo());
    }

    public IEnumerator SpinCo() {
        while (true) {
            // spinRate is in degrees per second per axis. Scaling by frame time keeps the spin
            // speed independent of frame rate.
            cylinderObj.Rotate(spinRate * Time.deltaTime);
            if (cylinderObj.localEulerAngles.y > 360)
                cylinderObj.localEulerAngles -= new Vector3(0, 360, 0);
            yield return null;
        }
    }
}
