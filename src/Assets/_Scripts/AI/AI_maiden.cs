/*
 * Drives a staff worker through one job at a time. Decide picks an activity by priority and starts
 * exactly one coroutine, and each job coroutine here calls Decide again when it finishes, which
 * keeps the loop going. Jobs claim shared resources (tables through Item.Add, kitchen prep spots,
 * queued Food) and record them in currentTable, currentOrderTable, currentFood and currentKitchen.
 * OnPickedUp uses these fields to hand everything back when the worker is lifted mid-job. Order
 * taking and serving wait on outside calls: Ordered or OrderFail ends the wait in JobTakeOrder,
 * and OnDropDish lets MoveDishToTable start moving the carried dish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AI_maiden : MonoBehaviour {

	private AIController ai;
	private Navigate nav;
	private AI_staff staff;

	public AnimationCurve abilitySpeed;

	[HideInInspector]
	public Transform rightHandRef;
	public Transform cloth;
	/// <summary>
	/// cleaning, takingOrder and delivering are each true only while the matching job coroutine
	/// runs.
	/// </summary>
	public bool cleaning;
	public bool takingOrder;
	public bool delivering;
	public Item currentTable;
	public Item currentOrderTable;
	[HideInInspector]
	public Food currentFood;
	[HideInInspector]
	public GameObject currentDish;
	public AudioSource fxSpeaker;
	public AudioClip cookingSound;

	/// <summary>
	/// Kitchen prep spot held while cooking; it is cleared once the spot is handed back, so
	/// OnPickedUp and OnForceReset return it at most once.
	/// </summary>
	private RoomInt currentKitchen;
	/// <summary>
	/// Set by OnDropDish and polled by MoveDishToTable; JobDeliverFood clears it just before firing
	/// the drop trigger.
	/// </summary>
	private bool dropNow;
	[HideInInspector]
	public GameObject sRec;
	/// <summary>
	/// Keeps MaintainDish pinning the dish to the hand; MoveDishToTable clears it when the drop
	/// begins.
	/// </summary>
	private bool mDish;
	public bool haveInted;

	public RoomInt safety;

	[HideInInspector]
	public Room currentRoom;
	public RoomInt currentInteractable;

	/// <summary>
	/// Cleared when order taking starts, and set only by Ordered or OrderFail.
	/// </summary>
	private bool doneWithTable;

	private void Awake () {

		ai = GetComponent<AIController> ();
		staff = GetComponent<AI_staff> ();
		nav = GetComponent<Navigate> ();

	}

	public void OnDropped () {

		Decide ();

	}

	/// <summary>
	/// Undoes any in-progress job. Queued food goes back on the delivery queue, the carried dish is
	/// destroyed, and claimed tables and furniture are returned to the desk director. The worker is
	/// also removed from any staff, training or kitchen room.
	/// </summary>
	public void OnPickedUp () {

		if (currentFood != null) {

			Global.foodOrderQueue.deliveryQueue.Add (currentFood);

			if (currentFood.table != null) {

				currentFood.table.GetComponent<Item> ().Remove (ai);

			}
			currentFood = null;

		}

		if (currentDish != null) {

			Destroy (currentDish);

		}

		if (currentTable != null) {

			currentTable.Remove (ai);

			Global.deskDirector.AddItem (currentTable);
			currentTable = null;

		}

		if (currentOrderTable != null) {

			currentOrderTable.Remove (ai);

			// For an order table, the guest posted at the table's dominant seat is also passed to
			// the AI reset.
			Global.aiReset.Reset (currentOrderTable.GetComponent<Table> ().posted[currentOrderTable.GetComponent<Table> ().dominant]);

			Global.deskDirector.AddItem (currentOrderTable);
			currentOrderTable = null;

		}

		AI_StaffRoom aiSR = GetComponent<AI_StaffRoom> ();

		if (aiSR.currentStaffRoom != null) {

			aiSR.currentStaffRoom.RemoveAI (ai);

		}

		if (currentKitchen != null) {

			SyleTor.EnableEmission (currentKitchen.fx, false);

			Global.deskDirector.AddFurnitureRoomInt (currentKitchen, false);

			currentKitchen.furniture.root.RemoveAI (ai);
			currentKitchen = null;

		}

		if (aiSR.currentInteractable != null) {

			Global.deskDirector.AddFurnitureRoomInt (aiSR.currentInteractable, false);

		}

		if (aiSR.currentTrainingRoom != null) {

			aiSR.currentTrainingRoom.RemoveAI (ai);

		}

		if (aiSR.currentTrainingInteractable != null) {

			aiSR.currentTrainingInteractable.GetComponent<TrainingCubicle> ().HideDecal ();

			Global.deskDirector.AddFurnitureRoomInt (aiSR.currentTrainingInteractable, false);

		}

		if (GetComponent<AI_Workshop> ().currentInteractable != null) {

			GetComponent<AI_Workshop> ().currentInteractable.GetComponent<ResearchOven> ().StopOven ();

			Global.deskDirector.AddFurnitureRoomInt (GetComponent<AI_Workshop> ().currentInteractable, false);

		}

	}

	/// <summary>
	/// Only returns a kitchen spot still held; other resources are left as they are.
	/// </summary>
	public void OnForceReset () {

		if (currentKitchen != null) {

			Debug.Log ("Have kitchen spot not released back to director", gameObject);

			Global.deskDirector.AddFurnitureRoomInt (currentKitchen, false);
			currentKitchen = null;

		}

	}

	public void Decide () {

		// Each branch that starts a coroutine clears check, so later branches are skipped. Because
		// the last branch catches everything left, every call starts exactly one coroutine.
		bool check = true;

		if (ai.fired) {

			StartCoroutine (FiredCoroutine ());

			check = false;

		}

		if (check && ai.CheckIfDroppedInRoom ()) { // Check if AI is exiting a room that was dropped into.

			// This local hides the currentRoom field; the field is not set here.
			Room currentRoom = ai.CheckDroppedRoom ();

			if (currentRoom != null) {

				if (check && currentRoom.type == Room.RoomType.StaffRoom) {

					StartCoroutine (GetComponent<AI_StaffRoom> ().RestAtStaffRoom (currentRoom, true));

					check = false;

				}

				// A workshop or training room the worker was dropped into is used only while
				// tiredness is under the policy tolerance. A staff room is used regardless.
				if (check && currentRoom.type == Room.RoomType.Workshop && ai.tiredness < Global.policy.maidenTolerance) {

					StartCoroutine (GetComponent<AI_Workshop> ().ResearchOven (currentRoom, true));

					check = false;

				}

				if (check && ai.tiredness < Global.policy.maidenTolerance && currentRoom.type == Room.RoomType.StaffTrainingRoom && staff.trainForPerk) {

					StartCoroutine (GetComponent<AI_StaffRoom> ().TrainAtTrainingRoom (currentRoom, true));

					check = false;

				}

			}

		}

		if (check && ai.CheckIfInsideRoom ()) { // AI is inside a room. Most likely toilet.

			StartCoroutine (nav.ExitRoom (false));

			check = false;

		}

		// At or above tolerance the worker rests if any couch is listed. With none, the message
		// center is asked for a staff room and the worker roams.
		if (check && ai.tiredness >= Global.policy.maidenTolerance) { // Go rest.

			Global.bubble.AddThoughtBubble (ai.headRef, Bubble.ExpType.StaffRest_need, 3.0f, 6.0f);

			if (Global.deskDirector.sr_Couch.Count > 0) {

				StartCoroutine (GetComponent<AI_StaffRoom> ().RestAtStaffRoom (null, false));

				check = false;

			} else if (Global.deskDirector.sr_Couch.Count == 0) {

				Global.messageCenter.WantStaffRoom ();

				ai.aState = "Too tired to work";

				StartCoroutine (nav.FreeRoam (false, true, false));

				check = false;

			}

		}

		if (check && staff.trainForPerk && Global.deskDirector.st_Cubicle.Count > 0) { // Go train.

			StartCoroutine (GetComponent<AI_StaffRoom> ().TrainAtTrainingRoom (null, false));

			check = false;

		}

		if (check && staff.p_table && Global.deskDirector.io_table.Count > 0) { // Go clean Table.

			if (ai.tiredness < Global.policy.maidenTolerance) {

				// If no table is available the result is null, check stays true, and the next job
				// types are tried.
				Item iTable = Global.deskDirector.FindNearestAvailableItem (Global.deskDirector.io_table);

				if (iTable != null) {

					StartCoroutine (JobCleanTable (iTable));

					check = false;

				}

			} else if (ai.tiredness >= Global.policy.maidenTolerance) {

				ai.aState = "Too tired to work";

				StartCoroutine (nav.FreeRoam (false, true, false));

				check = false;

			}

		}

		if (check && staff.p_table && Global.foodOrderQueue.orderQueue.Count > 0) { // Go take order and serve food.

			if (ai.tiredness < Global.policy.maidenTolerance) {

				// The order queue is searched as a list of Items, and the chosen one's Table is
				// passed to the job.
				Item deskItem = Global.deskDirector.FindNearestAvailableItem (Global.foodOrderQueue.orderQueue);

				if (deskItem != null) {

					StartCoroutine (JobTakeOrder (deskItem.GetComponent<Table> ()));

					check = false;

				}

			} else if (ai.tiredness >= Global.policy.maidenTolerance) {

				ai.aState = "Too tired to work";

				StartCoroutine (nav.FreeRoam (false, true, false));

				check = false;

			}

		}

		if (check && staff.p_cook && Global.foodOrderQueue.deliveryQueue.Count > 0) { // Go deliver food.

			if (ai.tiredness < Global.policy.maidenTolerance) {

				// A null result leaves check true, and the checks carry on to research or
				// wandering.
				Food food = Global.foodOrderQueue.GetNextDeliveryQueue ();

				if (food != null) {

					StartCoroutine (JobDeliverFood (food));

					check = false;

				}

			} else if (ai.tiredness >= Global.policy.maidenTolerance) {

				ai.aState = "Too tired to work";

				StartCoroutine (nav.FreeRoam (false, true, false));

				check = false;

			}

		}

		if (check && staff.p_research && Global.deskDirector.rw_oven.Count > 0) { // Go research.

			if (ai.tiredness < Global.policy.maidenTolerance) {

				StartCoroutine (GetComponent<AI_Workshop> ().ResearchOven (null, false));

				check = false;

			} else if (ai.tiredness >= Global.policy.maidenTolerance) {

				ai.aState = "Too tired to research";

				StartCoroutine (nav.FreeRoam (false, true, false));

				check = false;

			}

		}

		// Reached only when nothing above applied, for example no permitted job has pending work.
		if (check) { // Aimlessly wander the tavern.

			StartCoroutine (nav.FreeRoam (true, true, false));

			check = false;

		}

	}

	/// <summary>
	/// Claims the table and walks to its nearer serve point. The cloth grows in, the worker wipes
	/// and the plates are destroyed. Then the cloth shrinks away and the table returns to
	/// io_tableAvail before the claim is released.
	/// </summary>
	public IEnumerator JobCleanTable (Item _iTable) {

		currentTable = _iTable;
		cleaning = true;
		_iTable.Add (ai);
		
		yield return null;
		
		ai.aState = "Moving to a table that needs cleaning.";
		
		Transform targetSP = FindNearestServePoint (_iTable.GetComponent<Table> ());
		
		yield return StartCoroutine (nav.MoveToFixedDestination (targetSP, true, false, true));

		// nav.suc is disabled and root motion is turned on for the wipe; both are restored after
		// the cloth shrinks away.
		ai.nav.suc.enabled = false;
		ai.anim.applyRootMotion = true;

		// Grows at 1.2 per second, about 0.83 s, then snaps to full size because the loop stops
		// short of 1.
		for (float i = 0.0f; i < 1.0f; i += Time.deltaTime * 1.2f) {

			cloth.localScale = Vector3.one * i;

			yield return null;

		}

		cloth.localScale = Vector3.one;
		
		ai.aState = "Wiping a table clean.";
		
		ai.anim.SetBool ("CleanTable", true);
		
		yield return new WaitForSeconds (1.2f);
		
		Table _t = _iTable.GetComponent<Table> ();
		
		// Plate slots 0 and 1 are removed at 1.2 s and 2.2 s into the wipe; an empty slot is
		// skipped.
		if (_t.plate[0] != null) {
			
			Destroy (_t.plate[0].gameObject);
			
		}
		
		yield return new WaitForSeconds (1.0f);
		
		if (_t.plate[1] != null) {
			
			Destroy (_t.plate[1].gameObject);
			
		}
		
		yield return new WaitForSeconds (2.0f);
		
		ai.anim.SetBool ("CleanTable", false);

		ai.tiredness += 2.0f;

		ai.happiness -= 0.3f;
		
		staff.AddExp (1.0f);
		
		yield return new WaitForSeconds (2.0f);

		// Shrinks at 2 per second, about 0.5 s, then snaps to zero scale.
		for (float i = 1.0f; i > 0.0f; i -= Time.deltaTime * 2.0f) {

			cloth.localScale = Vector3.one * i;

			yield return null;

		}

		cloth.localScale = Vector3.zero;
		
		ai.nav.suc.enabled = true;
		ai.anim.applyRootMotion = false;
		
		yield return null;
		
		Global.deskDirector.io_tableAvail.Add (_iTable);
		
		_t.postedMaiden = null;
		
		yield return null;
		
		_iTable.Remove (ai);
		
		cleaning = false;
		
		currentTable = null;
		
		Decide ();
		
	}

	/// <summary>
	/// Claims the table, walks to a serve point and tells the dominant seat's diner the worker has
	/// arrived. It then waits, for as long as needed, for Ordered or OrderFail before releasing the
	/// table and applying tiredness, happiness and experience.
	/// </summary>
	public IEnumerator JobTakeOrder (Table _table) {

		takingOrder = true;
		currentOrderTable = _table.GetComponent<Item> ();
		_table.GetComponent<Item> ().Add (ai);

		yield return null;

		ai.aState = "Moving to a table to take order.";

		_table.takingOrderMaiden = ai;

		Transform targetSP = FindNearestServePoint (_table);
		
		yield return StartCoroutine (nav.MoveToFixedDestination (targetSP, true, false, true));
		
		ai.aState = "Taking orders.";
		
		_table.posted[_table.dominant].GetComponent<AI_Dine> ().MaidenHere (ai);
		
		doneWithTable = false;

		while (!doneWithTable) {

			yield return null;

		}

		_table.GetComponent<Item> ().Remove (ai);

		ai.tiredness += 2.0f;

		ai.happiness -= 0.3f;

		staff.AddExp (1.0f);

		yield return new WaitForSeconds (1.0f);

		takingOrder = false;

		currentOrderTable = null;
		
		Decide ();
		
	}

	/// <summary>
	/// Delivery runs only if the food has a table that is not relocating; otherwise it goes
	/// straight to Decide. The food is cooked at the nearest prep spot, carried out through the
	/// room's door, and set on the table's dominant dish point. Then the diner is notified if still
	/// seated.
	/// </summary>
	public IEnumerator JobDeliverFood (Food _food) {

		currentKitchen = null;

		delivering = true;

		if (_food.table != null) {

			if (!_food.table.relocating) {

				_food.table.GetComponent<Item> ().Add (ai);

				currentFood = _food;

				yield return null;

				// With no free prep spot the food goes back onto the delivery queue (see the else
				// branch below).
				RoomInt kitchen = Global.deskDirector.FindNearestAvailableRoomInt (Global.deskDirector.kr_PrepTable, transform);

				if (kitchen != null) {

					currentKitchen = kitchen;

					Room cRoom = kitchen.furniture.root;

					cRoom.AddAI (ai);

					ai.aState = "Moving to Kitchen";

					yield return StartCoroutine (nav.MoveToFixedDestination (kitchen.standPoint, true, false, true));

					ai.aState = "Preparing food.";

					yield return new WaitForSeconds (0.5f);

					if (fxSpeaker.isPlaying) {

						fxSpeaker.Stop ();

					}

					fxSpeaker.clip = cookingSound;
					fxSpeaker.Play ();

					SyleTor.EnableEmission (kitchen.fx, true);

					yield return null;

					// The dish prefab is picked by indexing recipeObj with the food's type. It
					// stays hidden through the 4 s of cooking and is shown when cooking ends.
					sRec = Instantiate (Global.research.recipeObj[_food.type], kitchen.sitPoint.position, kitchen.sitPoint.rotation) as GameObject;

					currentDish = sRec;
					
					sRec.GetComponent<MeshRenderer> ().enabled = false;

					yield return new WaitForSeconds (4.0f);

					if (fxSpeaker.isPlaying) {

						fxSpeaker.Stop ();

					}

					fxSpeaker.Stop ();

					sRec.GetComponent<MeshRenderer> ().enabled = true;

					SyleTor.EnableEmission (kitchen.fx, false);

					ai.tiredness += 1.0f;

					ai.happiness -= 0.3f;

					staff.AddExp (1.0f);

					// The Serve blend rises from 0 to 1 over about 0.5 s, then is set to exactly
					// 1.
					for (float i = 0.0f; i < 1.0f; i += Time.deltaTime * 2.0f) {

						ai.anim.SetFloat ("Serve", i);

						yield return null;

					}

					ai.anim.SetFloat ("Serve", 1.0f);

					yield return null;

					// MaintainDish keeps the dish at the right hand until MoveDishToTable clears
					// mDish.
					StartCoroutine ("MaintainDish", sRec.transform);

					yield return new WaitForSeconds (1.0f);

					// The prep spot is returned before leaving the kitchen, and currentKitchen is
					// cleared so a later pick-up does not return it twice.
					Global.deskDirector.AddFurnitureRoomInt (kitchen, false);

					currentKitchen = null;

					// The exit target follows the global path checker mode. ExitPointLargeRadius
					// uses the same exit point as ExitPoint, but with the third move flag set. Any
					// other mode skips the exit move.
					switch (Global.pathChecker.rem) {
					case PathChecker.RoomExitMethod.ExitPoint:
						
						yield return StartCoroutine (nav.MoveToFixedDestination (cRoom.door.exitPoint, false, false, true));
						
						break;
						
					case PathChecker.RoomExitMethod.ExitPointLargeRadius:
						
						yield return StartCoroutine (nav.MoveToFixedDestination (cRoom.door.exitPoint, false, true, true));
						
						break;
						
					case PathChecker.RoomExitMethod.ExitExitPoint:
						
						yield return StartCoroutine (nav.MoveToFixedDestination (cRoom.door.exitExitPoint, false, false, true));
						
						break;
						
					}
					
					cRoom.RemoveAI (ai);
					
					yield return null;

					ai.aState = "Delivering food.";

					Transform sp = FindNearestServePoint (_food.table);

					yield return StartCoroutine (nav.MoveToFixedDestination (sp, true, false, true));

					// dropNow is reset before the trigger, so MoveDishToTable waits for an
					// OnDropDish that comes after this drop.
					dropNow = false;

					ai.anim.SetTrigger ("DropDish");

					ai.anim.SetFloat ("Serve", 1.0f);

					yield return null;

					// The dish fills the plate slot of the table's dominant seat, which
					// JobCleanTable later destroys.
					_food.table.plate[_food.table.dominant] = sRec.GetComponent<FoodPlate> ();

					StartCoroutine (MoveDishToTable (_food.table, sRec.transform));

					// The Serve blend falls from 1 to 0 over about 1 s while the dish moves on its
					// own coroutine.
					for (float i = 1.0f; i > 0.0f; i -= Time.deltaTime) {

						ai.anim.SetFloat ("Serve", i);

						yield return null;

					}

					ai.anim.SetFloat ("Serve", 0.0f);

					currentDish = null;
					
					yield return null;

					// Serving only happens if a guest is still posted at the dominant seat;
					// experience here is 1.3 rather than 1.0.
					if (_food.table.posted[_food.table.dominant] != null) {

						ai.aState = "Serving food.";

						ai.tiredness += 1.0f;
						
						ai.happiness -= 0.3f;
						
						staff.AddExp (1.3f);

						_food.table.posted[_food.table.dominant].GetComponent<AI_Dine> ().MaidenHereWithFood (ai);

						yield return new WaitForSeconds (3.0f);

						yield return null;

					}

					_food.table.servingMaiden = null;

				} else {

					Global.foodOrderQueue.deliveryQueue.Add (_food);

				}

				currentFood = null;

				_food.table.GetComponent<Item> ().Remove (ai);

			}

		}
		
		delivering = false;
		
		Decide ();
		
	}

	/// <summary>
	/// The table argument is not read; the call only ends the wait in JobTakeOrder.
	/// </summary>
	public void OrderFail (Table _table) {

		doneWithTable = true;

	}

	public void OnDropDish () {

		dropNow = true;

	}

	/// <summary>
	/// Waits for dropNow, then clears mDish so MaintainDish stops, and detaches the dish. It first
	/// moves the dish vertically to the dish point's height over about 0.33 s. Then it slides it to
	/// the dish point over about 1 s and snaps it there.
	/// </summary>
	public IEnumerator MoveDishToTable (Table _t, Transform _d) {

		while (!dropNow) {

			yield return null;

		}

		mDish = false;

		_d.SetParent (null);

		Vector3 sPos = _d.position;

		Vector3 ePos = _d.position;
		ePos.y = _t.dishPoint[_t.dominant].position.y;

		for (float i = 0.0f; i < 1.0f; i += Time.deltaTime * 3.0f) {

			_d.position = Vector3.Lerp (sPos, ePos, i);

			yield return null;

		}

		sPos = _d.position;
		ePos = _t.dishPoint[_t.dominant].position;

		for (float i = 0.0f; i < 1.0f; i += Time.deltaTime) {

			_d.position = Vector3.Lerp (sPos, ePos, i);

			yield return null;

		}

		_d.position = ePos;

	}

	/// <summary>
	/// Parents the dish to the worker and blends it to the right hand over about 0.5 s, then tracks
	/// the hand every frame while mDish is true. Each frame the local x is zeroed and local z is
	/// pushed 0.1 forward from the hand position.
	/// </summary>
	public IEnumerator MaintainDish (Transform _t) {

		mDish = true;

		Vector3 sPos = _t.transform.position;
		Vector3 ePos = rightHandRef.position;

		_t.transform.SetParent (transform);

		for (float i = 0.0f; i < 1.0f; i += Time.deltaTime * 2.0f) {

			_t.transform.position = Vector3.Lerp (sPos, ePos, i);

			Vector3 adj = _t.localPosition;
			adj.x = 0.0f;
			adj.z += 0.1f;
			_t.localPosition = adj;

			yield return null;

		}

		while (mDish) {

			_t.position = rightHandRef.position;

			Vector3 adj = _t.localPosition;
			adj.x = 0.0f;
			adj.z += 0.1f;
			_t.localPosition = adj;

			yield return null;

		}

	}

	/// <summary>
	/// After about 1.5 s the worker leaves the tavern; Decide takes no other branch while fired is
	/// set.
	/// </summary>
	public IEnumerator FiredCoroutine () {

		yield return null;

		yield return new WaitForSeconds (1.5f);

		yield return null;

		yield return StartCoroutine (nav.LeaveTavern (false));

	}

	/// <summary>
	/// Returns the closer of the two serve points. A tie goes to servePoint[1]: with d1 = 2 and d2
	/// = 2, d1 &lt; d2 is false.
	/// </summary>
	private Transform FindNearestServePoint (Table _t) {

		Transform target = null;
		
		float d1 = Vector3.Distance (transform.position, _t.servePoint[0].position);
		float d2 = Vector3.Distance (transform.position, _t.servePoint[1].position);
		
		if (d1 < d2) {
			
			target = _t.servePoint[0];
			
		} else {
			
			target = _t.servePoint[1];
			
		}
		
		return target;

	}

	/// <summary>
	/// Called once the diner has ordered; it ends the wait loop in JobTakeOrder.
	/// </summary>
	public void Ordered () {

		doneWithTable = true;

	}

}
