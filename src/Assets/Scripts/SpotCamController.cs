/*
 * Steers a secondary camera that renders into a render texture. FollowObj enables it at
 * orthographic size 2 on tex120 and moves its rig onto the target every frame. ShowRoom uses size
 * 6 on tex180 and parks the rig at a room's centre, and KillSpotCam disables it. Each of these
 * first stops running coroutines, so at most one follow loop runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpotCamController : MonoBehaviour {
	public Transform spotCamRig;
	public Transform followTarget;
	public RenderTexture tex120;
	public RenderTexture tex180;
	public Camera spotCam;
	IEnumerator OneThread;

	void Awake() {
		Global.spotCamController = this;
		KillSpotCam();
	}

	public void FollowObj(Transform _obj) {
		spotCam.enabled=true;
		spotCam.orthographicSize=2f;
		spotCam.targetTexture=tex120;
		followTarget = _obj;
		StopAllCoroutines();
		OneThread = FollowCo();
		StartCoroutine(OneThread);
	}

	public void ShowRoom(Room _r) {
		spotCam.enabled=true;
		spotCam.targetTexture=tex180;
		spotCam.orthographicSize=6f;
		StopAllCoroutines();
		spotCamRig.position=_r.centralPos;
	}

	public void KillSpotCam() {
		spotCam.enabled=false;
		StopAllCoroutines();
	}

	public IEnumerator FollowCo() {
		yield return null;
		// Ends once the target is destroyed or cleared.
		while(followTarget!=null) {
			spotCamRig.position = followTarget.position;
			yield return null;
		}
	}
}
