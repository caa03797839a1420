/*
 * Animates a wheel and track assembly with two endless coroutines. One spins every wheel each
 * frame, and the other slides each track segment into the rest pose of the segment before it. It
 * then snaps the segments and rotates the list so the cycle repeats seamlessly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WheelGroup : MonoBehaviour {
    public Transform[] wheels;
    public List<Transform> tracks = new List<Transform>();
    public float wheelSpeed = 1;
    public float trackSpeed = 1;
    public AnimationCurve trackAdj;

	void Start () {
        StartCoroutine("WheelRotate");
        StartCoroutine("TrackMove");
	}

    public IEnumerator WheelRotate() {
        while (true) {
            foreach (var wheel in wheels) {
                wheel.Rotate(Vector3.right * Time.deltaTime * wheelSpeed);
            }
            yield return null;
        }
    }

    public IEnumerator TrackMove() {
        // Added in default rotation to stop rotation jumping further at the loop section
        Vector3[] defaultPos = new Vector3[tracks.Count];
        // Poses are recorded once, in the starting list order, and never change, so these slots
        // stay fixed while transforms move between them.
        Quaternion[] defaultRot = new Quaternion[tracks.Count];
        int counter = 0;
        foreach (var track in tracks) {
            defaultPos[counter] = track.position;
            defaultRot[counter] = track.rotation;
            counter++;
        }

        while (true) {
            // i grows by frame time times trackSpeed, so at speed 1 a step lasts about a second;
            // it stops short of 1, hence the snap below.
            for (float i=0; i<1; i += Time.deltaTime * trackSpeed) {
                // rot adjustment curve (just adjusts when the track rotation settles)
                float rotAdj = trackAdj.Evaluate(i);

                for (int tNum=0; tNum<tracks.Count; tNum++) {
                    // Each segment heads for the previous slot, wrapping: with 3 segments, index 0
                    // heads for slot 2.
                    int otherTrack = (tNum - 1);
                    if (otherTrack == -1)
                        otherTrack = tracks.Count - 1;

                    tracks[tNum].position = Vector3.Lerp(defaultPos[tNum],defaultPos[otherTrack], i);
                    tracks[tNum].rotation = Quaternion.Lerp(defaultRot[tNum], defaultRot[otherTrack], rotAdj);
                }
                yield return null;
            }

            // Then for the loop reset
            for (int tNum = 0; tNum < tracks.Count; tNum++) {
                int otherTrack = (tNum - 1);
                if (otherTrack == -1)
                    otherTrack = tracks.Count - 1;

                tracks[tNum].position = defaultPos[otherTrack];
                tracks[tNum].rotation = defaultRot[otherTrack];
            }
            yield return null;

            // Loop
            Transform toRemove = tracks[0];
            // Moving the first transform to the end matches each index to the slot it now
            // occupies: the one snapped to slot 2 becomes index 2.
            tracks.RemoveAt(0);
            tracks.Add(toRemove);
        }
    }
}
