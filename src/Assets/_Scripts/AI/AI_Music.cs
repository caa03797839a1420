/*
 * Runs a guest's music visit as one coroutine. It claims the item, walks the guest to it, and
 * plays or dances for a time set by the guest's class. Then it releases the item to the desk
 * director and sends "Decide" so the object picks its next activity. An item reference of 8 is
 * handled as a piano and 9 as a stage; any other value goes straight to the release steps. If
 * VisitMusic runs on this component, ItemInteruption stops it partway and none of the release
 * steps at the end run.
 */
using UnityEngine;
using System.Collections;

public class AI_Music : MonoBehaviour {

	private AIController ai;
	private Navigate nav;
	private AI_guest aig;

	[HideInInspector]
	public bool havePerformed;

	/// <summary>
	/// The guitar is carried between guitarBackPos and guitarPlayPos, passing through
	/// guitarPullMidPos on the way out and guitarAwayMidPos on the way back.
	/// </summary>
	public Transform guitarObj;
	public Transform guitarBackPos;
	public Transform guitarPlayPos;
	public Transform guitarAwayMidPos;
	public Transform guitarPullMidPos;

	private void Awake () {

		ai = GetComponent<AIController> ();
		nav = GetComponent<Navigate> ();
		aig = GetComponent<AI_guest> ();

	}

	public void ItemInteruption () {

		StopAllCoroutines ();

	}

	public IEnumerator VisitMusic (Item _musicItem) {

		// The item stays claimed for this guest for the whole visit and is only handed back to the
		// desk director at the end.
		_musicItem.Add (ai);
		
		yield return null;

		if (_musicItem.itemRef == 8) { // Play Piano.

			ai.aState = "Moving to the piano to perform.";
			
			Global.bubble.AddThoughtBubble (ai.headRef, Bubble.ExpType.Music_need, 1.0f, 3.0f);

			Piano piano = _musicItem.GetComponent<Piano> ();
			// The piano records its performer at once, but activePosted stays false during the
			// walk and opening animations and turns true only once playing has started.
			piano.posted = ai;
			piano.activePosted = false;

			yield return StartCoroutine (nav.MoveToFixedDestination (piano.standPoint, true, false, true));

			piano.anim.SetBool ("isOpen", true);

			yield return new WaitForSeconds (0.5f);

			ai.anim.SetBool ("Piano", true);

			yield return new WaitForSeconds (0.5f);

			ai.aState = "Playing piano to make guests happy and sober.";

			piano.activePosted = true;

			ai.ShowExpression (FXPivot.Particle.music);

			// Turning the room's detection sphere off for one frame and back on makes the physics
			// engine report colliders already inside it as entering again.
			piano.rm.detectionSphere.enabled = false;

			yield return null;

			piano.rm.detectionSphere.enabled = true;

			// Play time depends on class: 38 s for a bard, 128 s for a jester. Any other class has
			// no wait here and stops playing right away.
			if (aig.aiClass == AI_guest.AIClass.bard) { // Play Piano for 38 secs.

				yield return new WaitForSeconds (38.0f);

			}

			if (aig.aiClass == AI_guest.AIClass.jester) { // Play Piano for 128 secs.

				yield return new WaitForSeconds (128.0f);

			}

			piano.activePosted = false;

			ai.StopExpression (FXPivot.Particle.music);

			yield return new WaitForSeconds (1.0f);

			ai.anim.SetBool ("Piano", false);

			yield return new WaitForSeconds (0.5f);

			piano.anim.SetBool ("isOpen", false);

			// A piano visit adds 10 happiness, while a stage visit adds 3.
			ai.happiness += 10.0f;

			yield return new WaitForSeconds (3.0f);

			piano.posted = null;

		}
		
		if (_musicItem.itemRef == 9) { // Perform on Stage.

			ai.aState = "Moving to the stage to perform.";
			
			Global.bubble.AddThoughtBubble (ai.headRef, Bubble.ExpType.Music_need, 1.0f, 3.0f);

			PerformStage stage = _musicItem.GetComponent<PerformStage> ();
			stage.posted = ai;
			stage.activePosted = false;
			
			yield return StartCoroutine (nav.MoveToFixedDestination (stage.entryPoint, true, false, true));
			
			// After reaching the stage entry point the guest climbs to the stand point with the
			// height-aware move, and steps back down the same way when done.
			yield return StartCoroutine (nav.MoveHeightAware (stage.standPoint, false));

			if (aig.aiClass == AI_guest.AIClass.bard) { // Play Guitar.

				ai.anim.SetBool ("Guitar", true);
				
				yield return new WaitForSeconds (0.5f);

				ai.anim.SetBool ("Guitar", true);
				
				yield return new WaitForSeconds (0.5f);
				
				ai.aState = "Playing guitar to make guests happy and sober.";

				Vector3 startPos = guitarObj.position;
				Quaternion startRot = guitarObj.rotation;

				// Each of these blend loops adds deltaTime × 2 per frame, so it lasts about 0.5 s
				// (at 60 fps roughly 30 frames). It exits just before i reaches 1, so the guitar
				// is snapped into place afterwards.
				for (float i = 0.0f; i < 1.0f; i += Time.deltaTime * 2.0f) {

					guitarObj.position = Vector3.Lerp (startPos, guitarPullMidPos.position, i);
					guitarObj.rotation = Quaternion.Lerp (startRot, guitarPullMidPos.rotation, i);

					yield return null;

				}

				startPos = guitarObj.position;
				startRot = guitarObj.rotation;

				for (float i = 0.0f; i < 1.0f; i += Time.deltaTime * 2.0f) {
					
					guitarObj.position = Vector3.Lerp (startPos, guitarPlayPos.position, i);
					guitarObj.rotation = Quaternion.Lerp (startRot, guitarPlayPos.rotation, i);

					yield return null;
					
				}

				// Parenting to the play position with zero local offset and rotation lets the
				// guitar follow that transform while the guest performs.
				guitarObj.SetParent (guitarPlayPos);
				guitarObj.localPosition = Vector3.zero;
				guitarObj.localRotation = Quaternion.identity;

				yield return new WaitForSeconds (1.0f);

				stage.activePosted = true;

				ai.ShowExpression (FXPivot.Particle.music);
				
				stage.rm.detectionSphere.enabled = false;
				
				yield return null;
				
				stage.rm.detectionSphere.enabled = true;
				
				// A bard plays the guitar on stage for 48 s.
				yield return new WaitForSeconds (48.0f);

				stage.activePosted = false;

				ai.StopExpression (FXPivot.Particle.music);

				yield return new WaitForSeconds (1.0f);

				ai.anim.SetBool ("Guitar", false);

				yield return new WaitForSeconds (0.9f);

				startPos = guitarObj.position;
				startRot = guitarObj.rotation;

				for (float i = 0.0f; i < 1.0f; i += Time.deltaTime * 2.0f) {
					
					guitarObj.position = Vector3.Lerp (startPos, guitarAwayMidPos.position, i);
					guitarObj.rotation = Quaternion.Lerp (startRot, guitarAwayMidPos.rotation, i);
					
					yield return null;
					
				}

				startPos = guitarObj.position;
				startRot = guitarObj.rotation;

				for (float i = 0.0f; i < 1.0f; i += Time.deltaTime * 2.0f) {
					
					guitarObj.position = Vector3.Lerp (startPos, guitarBackPos.position, i);
					guitarObj.rotation = Quaternion.Lerp (startRot, guitarBackPos.rotation, i);
					
					yield return null;
					
				}

				// The guitar is reparented to the back position so it stays there after the
				// performance.
				guitarObj.SetParent (guitarBackPos);
				guitarObj.localPosition = Vector3.zero;
				guitarObj.localRotation = Quaternion.identity;

			}

			// A jester dances instead of playing, for 138 s.
			if (aig.aiClass == AI_guest.AIClass.jester) { // Dance.

				ai.anim.SetBool ("JesterDance", true);

				yield return new WaitForSeconds (0.5f);

				ai.aState = "Dancing to make guests happy and sober.";
				
				stage.activePosted = true;
				
				ai.ShowExpression (FXPivot.Particle.music);
				
				stage.rm.detectionSphere.enabled = false;
				
				yield return null;
				
				stage.rm.detectionSphere.enabled = true;
				
				yield return new WaitForSeconds (138.0f);
				
				stage.activePosted = false;
				
				ai.StopExpression (FXPivot.Particle.music);
				
				yield return new WaitForSeconds (1.0f);
				
				ai.anim.SetBool ("JesterDance", false);
				
				yield return new WaitForSeconds (0.9f);

			}

			yield return new WaitForSeconds (3.0f);

			yield return StartCoroutine (nav.MoveHeightAware (stage.entryPoint, true));

			stage.posted = null;

			ai.happiness += 3.0f;

		}
			
		// Release happens for every item reference, including ones that matched neither branch.
		_musicItem.Remove (ai);
		
		Global.deskDirector.AddItem (_musicItem);
		
		// SendMessage calls Decide on every component of this GameObject that has it;
		// DontRequireReceiver avoids an error when none does.
		SendMessage ("Decide", SendMessageOptions.DontRequireReceiver);

	}

}
