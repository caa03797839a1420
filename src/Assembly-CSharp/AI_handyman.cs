/*
 * Drives a handyman staff member. Decide picks one activity by a fixed priority and starts a
 * coroutine for it, and the repair, watering and cleaning coroutines each end by calling Decide
 * again, so the worker loops from job to job. While a coroutine runs, currentRepairTarget,
 * currentTargetPot and currentTargetDirt hold the claimed job. OnPickedUp hands any claimed job
 * back to its queue and frees staff or training room spots, and OnDropped restarts the loop.
 */
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections;
using ThreeEyedGames;

public class AI_handyman : MonoBehaviour {
	private AIController ai;
	private Navigate nav;
	private AI_staff staff;
	/// <summary>
	/// Maps ability as a fraction (aAbility / 100) to extra seconds spent on each job; for example,
	/// ability 50 evaluates the curve at 0.5.
	/// </summary>
	public AnimationCurve abilitySpeed;
	public DirtController currentTargetDirt;
	public ParticleSystem dirtSmoke;
	public Transform broomObj;
	public GameObject throwBroomObj;
	public GameObject hammerObj;
	public PotPlant currentTargetPot;
	public RepairController currentRepairTarget;
	public AudioClip[] repairSound;
	/// <summary>
	/// True only while the hammer is fully out during a repair; PlayRepairSound does nothing
	/// outside that window.
	/// </summary>
	public bool midRepairAnimation;
	public Transform potObj;
	public ParticleSystem potWater;

	void Awake () {
		ai = GetComponent<AIController>();
		nav = GetComponent<Navigate>();
		staff = GetComponent<AI_staff>();
	}

	public void OnDropped () {
		Decide ();
	}

	/// <summary>
	/// Returns claimed work so another worker can take it. The repair job is requeued only if this
	/// AI still holds it, dirt goes back through its own method, and the pot loses its post and
	/// rejoins the watering queue. Staff room and training room places and their furniture are
	/// released as well.
	/// </summary>
	public void OnPickedUp () {
		if (currentRepairTarget != null && currentRepairTarget.assigned == ai) {
			currentRepairTarget.assigned = null;
			Global.repair.AddRepairJob (currentRepairTarget);
		}
		if (currentTargetDirt != null) {
			currentTargetDirt.ReturnToDirtList ();
		}
		if (currentTargetPot != null) {
			currentTargetPot.posted = null;
			Global.objectNavigation.potPlantQueue.Add (currentTargetPot);
		}

		// staffroom && training room
		AI_StaffRoom sr = GetComponent<AI_StaffRoom>();
		if (sr.currentStaffRoom != null) {
			sr.currentStaffRoom.RemoveAI (ai);
		}
		if (sr.currentInteractable != null) {
			Global.deskDirector.AddFurnitureRoomInt (sr.currentInteractable, false);
		}
		if (sr.currentTrainingRoom != null) {
			sr.currentTrainingRoom.RemoveAI (ai);
		}
		if (sr.currentTrainingInteractable != null) { //only free up for cubicle
			sr.currentTrainingInteractable.GetComponent<TrainingCubicle>().HideDecal();
			Global.deskDirector.AddFurnitureRoomInt (sr.currentTrainingInteractable, false);
		}
	}

	/// <summary>
	/// Checks options in order and starts only the first that applies; none stays true until one is
	/// chosen. The order is: fired, dropped into a staff or training room, still inside a room,
	/// training when enabled and cubicles exist, resting when tired, repair, watering, cleaning,
	/// and finally free roaming.
	/// </summary>
	public void Decide () {
		bool none = true;
		if (ai.fired) {
			StartCoroutine (FiredCoroutine ());
			none = false;
		}

		if (none) {
			if (ai.CheckIfDroppedInRoom ()) {
				Room r = ai.CheckDroppedRoom ();
				if (r != null) {
					if (none && r.type == Room.RoomType.StaffRoom) {
						StartCoroutine (GetComponent<AI_StaffRoom> ().RestAtStaffRoom (r, true));
						none = false;
					} 
					// Training on drop needs tiredness under the policy tolerance and the training
					// flag; otherwise the later checks run.
					if (none && r.type == Room.RoomType.StaffTrainingRoom && ai.tiredness < Global.policy.handymanTolerance && staff.trainForPerk) {
						StartCoroutine (GetComponent<AI_StaffRoom> ().TrainAtTrainingRoom (r, true));
						none = false;
					}
				}
			}
		}

		if (none) {
			if (ai.CheckIfInsideRoom ()) {
				StartCoroutine (nav.ExitRoom (false));
				none = false;
			}
		}

		if (none) {
			if (staff.trainForPerk && Global.deskDirector.st_Cubicle.Count > 0) {
				StartCoroutine (GetComponent<AI_StaffRoom> ().TrainAtTrainingRoom (null, false));
				none = false;
			}
		}

		if (none) {
			// A tired handyman leaves the chain here in both branches. With a couch listed it
			// rests; otherwise it triggers the staff room message and roams until a later Decide.
			if (ai.tiredness >= Global.policy.handymanTolerance) {
				Global.bubble.AddThoughtBubble (ai.headRef, Bubble.ExpType.StaffRest_need, 3f, 6f);
				if (Global.deskDirector.sr_Couch.Count > 0) {
					StartCoroutine (GetComponent<AI_StaffRoom> ().RestAtStaffRoom(null));
					none = false;
				} else if (Global.deskDirector.sr_Couch.Count == 0) {
					Global.messageCenter.WantStaffRoom ();
					ai.aState = "Too tired to work";
					StartCoroutine (nav.FreeRoam (false, true, false));
					none = false;
				}
			}
		}

		if (none) { // REPAIR
			if (staff.p_repair && Global.repair.repairList.Count > 0) {
				if (ai.tiredness < Global.policy.handymanTolerance) {
					// GetRepairJob may return null; then none stays true and watering is tried
					// next.
					currentRepairTarget = Global.repair.GetRepairJob (ai);
					if (currentRepairTarget != null) {
						StartCoroutine (JobRepair ());
						none = false;
					}
				} else if (ai.tiredness >= Global.policy.handymanTolerance) {
					ai.aState = "Too tired to work";
					StartCoroutine (nav.FreeRoam (false, true, false));
					none = false;
				}
			}
		}

		if (none) { // POTTED PLANT
			if (staff.p_water && Global.objectNavigation.potPlantQueue.Count > 0) {
				if (ai.tiredness < Global.policy.handymanTolerance) {
					currentTargetPot = Global.objectNavigation.GetPot (this);
					if (currentTargetPot != null) {
						StartCoroutine (JobPot ());
						none = false;
					}
				} else if (ai.tiredness >= Global.policy.handymanTolerance) {
					ai.aState = "Too tired to work";
					StartCoroutine (nav.FreeRoam (false, true, false));
					none = false;
				}
			}
		}

		if (none) { // DIRT
			if (staff.p_clean && Global.dirt.dirts.Count > 0) {
				if (ai.tiredness < Global.policy.handymanTolerance) {
					currentTargetDirt = Global.dirt.GetCleaningWork (ai);
					if (currentTargetDirt != null) {
						StartCoroutine (JobDirt ());
						none = false;
					}
				} else if (ai.tiredness >= Global.policy.handymanTolerance) {
					ai.aState = "Too tired to work";
					StartCoroutine (nav.FreeRoam (false, true, false));
					none = false;
				}
			}
		}

		// Fallback when no job applies: free roam.
		if (none) { 
			StartCoroutine (nav.FreeRoam (true, true, false));
			none = false;
		}

	}

	public void PlayRepairSound () {
		if (midRepairAnimation) {
			// Picks a random clip from repairSound, which must not be empty when this plays.
			int aSound = UnityEngine.Random.Range (0, repairSound.Length);
			ai.speaker.PlayOneShot (repairSound [aSound]);
		}
	}

	/// <summary>
	/// Set while the mop is out; PlaySweepSound plays only while it is true.
	/// </summary>
	private bool playMopSound;

	/// <summary>
	/// Continues only if this AI is still the repair's assignee, since OnPickedUp may have released
	/// it. On every path it ends by calling Decide.
	/// </summary>
	public IEnumerator JobRepair () {
		yield return null;
		if (currentRepairTarget != null && currentRepairTarget.assigned == ai) {
			Item crt = currentRepairTarget.GetComponent<Item> ();
			crt.Add (ai);
			string targetString = currentRepairTarget.GetName();

			ai.aState = "Moving to " + targetString + " for repairs";
			yield return null;

			// Set Icon in Debug Menu
			if (crt.isb != null) {
				crt.isb.SetRepair ();
			}

			QuickMsg q = new QuickMsg ();
			q.colorRef = 2;
			q.textContent = ai.aName + " is on his way to repair the " + crt.iName;
			Global.quickMsgController.AddMsg (q);

			// Waits until the walk to the repair point finishes.
			yield return StartCoroutine (nav.MoveToFixedDestination (currentRepairTarget.repairPoint, true));

			yield return new WaitForSeconds (0.2f);

			ai.anim.SetBool ("Repair", true);
			hammerObj.SetActive (true);
			// Grows the hammer from zero over about half a second (step deltaTime * 2), then snaps
			// it to full scale because the loop stops short of 1.
			for (float i = 0; i < 1f; i += Time.deltaTime*2f) {
				hammerObj.transform.localScale = Vector3.one * i;
				yield return null;
			}
			midRepairAnimation = true;
			hammerObj.transform.localScale = Vector3.one;

			ai.aState = "Repairing " + targetString;
			yield return new WaitForSeconds (1f);

			// Total repair time is 1 second plus the curve value at ability / 100.
			yield return new WaitForSeconds (abilitySpeed.Evaluate (ai.aAbility / 100f));


			currentRepairTarget.numRepairs++;
			crt.Remove (ai);

			// Re-enables the repaired object's box collider before Repair(1f) is applied.
			currentRepairTarget.GetComponent<BoxCollider> ().enabled = true;
			crt.Repair (1f);

			yield return new WaitForSeconds (1f);
			ai.aState = "Done Repairing " + targetString;
			midRepairAnimation = false;
			ai.anim.SetBool ("Repair", false);

			// Shrinks the hammer over about half a second, then hides it; the next repair grows it
			// from zero again.
			for (float i = 1f; i > 0f; i -= Time.deltaTime*2f) {
				hammerObj.transform.localScale = Vector3.one * i;
				yield return null;
			}
			hammerObj.transform.localScale = Vector3.one;
			hammerObj.SetActive (false);

			yield return new WaitForSeconds (0.2f);
		}
		yield return null;
		Decide();
	}

	/// <summary>
	/// Requests a path to the dirt and waits until pathing stops running. The job is dropped and
	/// the dirt destroyed if the grid there is unavailable or DirtPositionRevise finds the spot
	/// covered. Otherwise the worker walks to the dirt and cleans it, and Decide runs at the end
	/// either way.
	/// </summary>
	public IEnumerator JobDirt () {
		yield return null;
		ai.aState = "Moving towards dirt";
		bool goodToMove = true;

		nav.CheckPath (currentTargetDirt.transform.position);
		yield return new WaitForEndOfFrame ();
		// Polls each frame until the path request is no longer running.
		while (nav.currentPathStatus == Apex.PathFinding.PathingStatus.Running) {
			yield return null;
		}

		if (goodToMove) {
			goodToMove = nav.CheckGridAvail (currentTargetDirt.transform.position);
			if (!goodToMove) {
				Destroy (currentTargetDirt.gameObject);
				Debug.Log (gameObject.name + " Deleting dirst as the grid is not avail.");
			}
		}

		if (goodToMove) {
			if (DirtPositionRevise (currentTargetDirt) == false) {
				yield return StartCoroutine (nav.MoveToFixedDestination (currentTargetDirt.transform, false, true));


				// The dirt may have been destroyed or reassigned during the walk, so cleaning runs
				// only if it still exists and belongs to this AI.
				if (currentTargetDirt != null && currentTargetDirt.assigned == ai) {

					// Perk index 7 sets the MopSpeed animator value to 1; without it the value is
					// 0.
					if (staff.perks [7]) {
						ai.anim.SetFloat ("MopSpeed", 1f);
					} else if (!staff.perks [7]) {
						ai.anim.SetFloat ("MopSpeed", 0f);
					}

					// Play Cleaning
					ai.anim.SetBool ("Mop", true);
					ai.aState = "Cleaning dirt";
					yield return new WaitForSeconds (0.5f);

					if (broomObj.localScale != Vector3.one) {
						for (float i = 0f; i < 1f; i += Time.deltaTime*3) {
							broomObj.localScale = Vector3.one * i;
							yield return null;
						}
						broomObj.localScale = Vector3.one;
					}
					playMopSound = true;

					yield return null;
					yield return new WaitForSeconds (1f);

					SyleTor.EnableEmission (dirtSmoke, true);

					// Example: a curve value of 10 stays 10 without perk 7 and becomes 10 * 0.5 -
					// 3 = 2 with it. A value of 6 with the perk gives 0, which the clamp lifts to
					// 1, and no result exceeds 60 seconds.
					float finalCleanTime = abilitySpeed.Evaluate (ai.aAbility / 100f);
					if (staff.perks [7]) {
						finalCleanTime *= 0.5f;
						finalCleanTime -= 3f;
					}
					finalCleanTime = Mathf.Clamp (finalCleanTime, 1f, 60f);

					yield return new WaitForSeconds (finalCleanTime);
					SyleTor.EnableEmission (dirtSmoke, false);

					Decal d = currentTargetDirt.GetComponent<Decal> ();
					// Fades the decal out over about a third of a second before it is recycled.
					for (float t = 1f; t > 0f; t -= Time.deltaTime * 3f) {
						d.Fade = t;
						yield return null;
					}
					d.Fade = 0f;

					// Dust and vomit are deactivated, re-centred and returned to their pools for
					// reuse, while rat blood is destroyed.
					if (currentTargetDirt.type == DirtController.Type.Dust) {
						currentTargetDirt.gameObject.SetActive (false);
						currentTargetDirt.transform.localPosition = Vector3.zero;
						Global.dirt.dirtPool.Add (currentTargetDirt.gameObject);
					}
					if (currentTargetDirt.type == DirtController.Type.Vomit) {
						currentTargetDirt.gameObject.SetActive (false);
						currentTargetDirt.transform.localPosition = Vector3.zero;
						Global.dirt.vomitPool.Add (currentTargetDirt.gameObject);
					}
					if (currentTargetDirt.type == DirtController.Type.RatBlood) {
						Destroy (currentTargetDirt.gameObject);
					}
					currentTargetDirt = null;

					// Shrinks the broom only if it is not already hidden.
					if (broomObj.localScale != Vector3.zero) {
						for (float i = 1f; i > 0f; i -= Time.deltaTime*3) {
							broomObj.localScale = Vector3.one * i;
							yield return null;
						}
						broomObj.localScale = Vector3.zero;
					}
					ai.anim.SetBool ("Mop", false);
					playMopSound = false;


					// Each cleaning costs 4 tiredness and 0.3 happiness and gives 0.4 experience;
					// above 70 tiredness it costs one more happiness.
					ai.tiredness += 4f;
					ai.happiness -= 0.3f;
					staff.AddExp (0.4f);

					if (ai.tiredness > 70f) {
						ai.happiness -= 1f;
					}

					yield return new WaitForSeconds (1f);
					yield return null;

					ai.ResumeAgent ();
				}
			}
		}

		yield return null;
		Decide ();
	}

	/// <summary>
	/// Registers this AI on the pot's Item first and removes it at the end on every path, even when
	/// the pot was reassigned during the walk. Watering happens only if the pot is still posted to
	/// this AI, and then it marks the pot watered and clears the post.
	/// </summary>
	public IEnumerator JobPot () {
		Item potItem = currentTargetPot.GetComponent<Item>();
		potItem.Add (ai);

		yield return null;
		ai.aState = "Moving towards pot";

		// Picks one of the pot's watering points at random, so that array must not be empty.
		int rand = UnityEngine.Random.Range (0, currentTargetPot.wateringPoint.Length);
		yield return StartCoroutine (nav.MoveToFixedDestination (currentTargetPot.wateringPoint[rand], true));


		if (currentTargetPot != null && currentTargetPot.posted == ai) {
			ai.aState = "Watering plant";

			ai.anim.SetBool ("Water", true);
			yield return new WaitForSeconds (0.5f);

			// The watering can grows in over about one second; water then runs for 1 second plus
			// the ability curve value.
			for (float i = 0; i < 1f; i += Time.deltaTime) {
				potObj.localScale = Vector3.one * i;
				yield return null;
			}
			potObj.localScale = Vector3.one;
			yield return new WaitForSeconds (0.5f);
			SyleTor.EnableEmission (potWater, true);

			yield return new WaitForSeconds (1f);

			yield return new WaitForSeconds (abilitySpeed.Evaluate (ai.aAbility / 100f));
			SyleTor.EnableEmission (potWater, false);
			ai.anim.SetBool ("Water", false);
			yield return new WaitForSeconds (0.5f);
			for (float i = 1f; i > 0f; i -= Time.deltaTime) {
				potObj.localScale = Vector3.one * i;
				yield return null;
			}
			potObj.localScale = Vector3.zero;
			yield return new WaitForSeconds (0.5f);

			currentTargetPot.watered = true;
			currentTargetPot.posted = null;
			currentTargetPot = null;

			// Watering gives 1.5 experience, against 0.4 for cleaning, with the same tiredness and
			// happiness costs.
			ai.tiredness += 4f;
			ai.happiness -= 0.3f;
			staff.AddExp (1.5f);

			if (ai.tiredness > 70f) {
				ai.happiness -= 1f;
			}

			yield return new WaitForSeconds (1f);

			ai.ResumeAgent ();
		}

		potItem.Remove (ai);


		yield return null;
		Decide ();
	}

	/// <summary>
	/// Plays the exit for a fired handyman. The broom grows in over about a second and the throw
	/// animation starts; 0.8 seconds later the held broom is hidden and a physics copy spawned at
	/// its pose is thrown. After 3.5 more seconds the handyman leaves the tavern.
	/// </summary>
	public IEnumerator FiredCoroutine () {
		yield return null;
		yield return new WaitForSeconds (1.5f);

		for (float i = 0; i < 1f; i += Time.deltaTime) {
			broomObj.localScale = Vector3.one * i;
			yield return null;
		}
		broomObj.localScale = Vector3.one;
		yield return new WaitForSeconds (0.5f);

		ai.anim.SetTrigger ("ThrowBroom");

		yield return new WaitForSeconds (0.8f);

		broomObj.localScale = Vector3.zero;
		GameObject br = Instantiate (throwBroomObj, broomObj.position, broomObj.rotation);
		// Starts the thrown broom's Thread coroutine by name.
		br.GetComponent<ThrownMops> ().StartCoroutine ("Thread");

		// Adding up to forward launches the broom upward and ahead at once, with a strength of 3.
		Vector3 throwVector = (transform.forward + Vector3.up) * 3f;
		br.GetComponent<Rigidbody> ().AddForce (throwVector, ForceMode.Impulse);

		yield return new WaitForSeconds (3.5f);
		yield return null;

		StartCoroutine (nav.LeaveTavern (false));
	}

	public AudioSource speaker;
	public AudioClip sweepSound;
	private void PlaySweepSound () {
		// Plays only while playMopSound is set by JobDirt during mopping.
		if (playMopSound) {
			speaker.PlayOneShot (sweepSound);
		}
	}

	/// <summary>
	/// Casts a ray from one unit above the dirt down up to two units against the grid mask. If the
	/// grid panel hit holds furniture, an item or a door, the dirt is destroyed and true is
	/// returned so JobDirt skips cleaning. With no hit or no GridPanel it returns false and leaves
	/// the dirt alone.
	/// </summary>
	private bool DirtPositionRevise (DirtController _cd) {
		bool remove = false;
		RaycastHit hit;
		if (Physics.Raycast (_cd.transform.position + Vector3.up, Vector3.down, out hit, 2f, (int)Global.deskDirector.gridMask)) {
			GridPanel gp = hit.transform.GetComponent<GridPanel>();
			if (gp != null) {
				bool canShow = false;

				if (gp.furnitured == true) {
					canShow = true;
				}

				if (gp.itemed == true) {
					canShow = true;
				}

				if (gp.doored == true) {
					canShow = true;
				}

				remove = canShow;
			}
		}

		if (remove) {
			Destroy (_cd.gameObject);
		}
		return remove;
	}

}
