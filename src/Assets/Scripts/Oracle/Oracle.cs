/*
 * Walks the guest list one guest per frame and runs CheckAIPath on each in turn. CheckAIPath
 * itself only waits one frame.
 */
using System.Collections;
using System.Collections.Generic;
using Apex.AI;
using Apex.LoadBalancing;
using Apex.WorldGeometry;
using UnityEngine;

public class Oracle : MonoBehaviour {
	public void CheckAllAI() {
		StartCoroutine("CheckThread");
	}

	public IEnumerator CheckThread() {
		int c = Global.guest.guestList.Count;
		for (int i = 0; i < c; i++) {
			// The count is read once at the start, so the bounds and null checks cover guests
			// removed while the walk is suspended.
			if (i < Global.guest.guestList.Count && Global.guest.guestList[i] != null) {
				yield return StartCoroutine("CheckAIPath", Global.guest.guestList[i]);
			}
			yield return null;
		}
	}

	public IEnumerator CheckAIPath(AIController _ai) {
		yield return null;
	}
}
