/*
 * Runs one guest's visit to a gambling den as a coroutine. It reserves the nearest free slot
 * machine or smoking couch, walks the guest to the den door and charges the entry fee if the guest
 * accepts it. A guest who finishes a slot machine session then looks for a free gambling table and
 * plays rounds while a dealer is posted and happiness stays above 1.0. Each payment adds gold
 * through Global.money and also adds to the guest's totalGoldSpent and the month's gamblingDen
 * tally. Refusing any price releases the furniture, clears wantsGamble and leads the guest out.
 * All paths end by calling Decide to choose the guest's next action.
 */
using UnityEngine;
using System.Collections;

public class AI_Gamble : MonoBehaviour
{

	AIController ai;
	Navigate nav;
	[HideInInspector]
	public RoomInt currentInteractable;

	void Awake ()
	{
		ai = GetComponent<AIController> ();
		nav = GetComponent<Navigate> ();
	}
	
	public IEnumerator VisitGamblingDen ()
	{
		// Waits one frame before searching for free furniture.
		yield return null;
		currentInteractable = Global.deskDirector.FindNearestAvailableRoomInt (Global.deskDirector.gd_GamblingBox, transform);

		// When no slot machine or couch is free, the visit is skipped and control goes straight to
		// the final Decide call.
		if (currentInteractable != null) {
			
			Room cRoom = currentInteractable.furniture.root;
			cRoom.AddAI (ai); // RESERVED, so don't move to strange destinations!
			Global.aiQueue.HaveGamblingDen (ai);

			// Move outside
			ai.aState = "Moving to gambling den.";
			yield return StartCoroutine (nav.MoveToFixedDestination (cRoom.door.exitPoint, false, false, true));

			// Only the entry fee is checked here; each piece of furniture asks for its own price
			// after the guest reaches it.
			bool stay = ai.EvaluatePrice (WaitLeaveController.WaitType.gamblingDen, Global.policy.gamblingDenFee);
			if (stay) {
				
				Global.money.AddGold (Global.policy.gamblingDenFee, transform.position);
				ai.totalGoldSpent += Global.policy.gamblingDenFee;
				Global.policy.thisMonth.gamblingDen += Global.policy.gamblingDenFee;

				// Go to furniture
				yield return StartCoroutine (nav.MoveToFixedDestination (currentInteractable.standPoint, true, false, true));

				// found stops a second furniture branch from running. A refused branch sets
				// currentInteractable to null, and found being true keeps the couch branch's
				// CompareTag from running on that null value.
				bool found = false;
				bool wantToPlayTable = false;

				if (!found && currentInteractable.CompareTag ("GamblingBox")) {
					
					found = true;
					bool stayAtInt = ai.EvaluateRoomIntPrice (WaitLeaveController.WaitType.gamblingDen, Global.policy.gamblingDenFee, PricingChart.RIType.gd_slotMachine, Global.policy.gamblingDenJackPot);

					if (stayAtInt) {

						ai.aState = "Gambling...";
						// The integer Random.Range leaves out its upper bound, so the guest pulls
						// 30 to 69 times.
						int numToTry = Random.Range (30, 70);
						for (int k = 0; k < numToTry; ++k) {

							// Play gambling box
							ai.anim.SetTrigger ("GD_Pull");
							currentInteractable.GetComponent<gdBox> ().Play ();
							yield return new WaitForSeconds (1.0f);

							// Each pull charges gamblingDenJackPot, one second after the lever
							// animation starts.
							Global.money.AddGold (Global.policy.gamblingDenJackPot, transform.position);
                            ai.totalGoldSpent += Global.policy.gamblingDenJackPot;
							Global.policy.thisMonth.gamblingDen += Global.policy.gamblingDenJackPot;

							yield return new WaitForSeconds (7.0f);

							// The result is read only after the 7-second wait, so each pull lasts
							// at least 8 seconds before its outcome plays.
							bool jackPot = Global.gamblingController.CheckIfWon ();
							if (jackPot) {

								Global.buffController.StartJackpotBuff ();

								Global.gamblingController.SpawnCoinSpit (currentInteractable);

								yield return new WaitForSeconds (1.0f);

								// A win takes 1000 gold from the player's money and from the
								// month's gamblingDen tally. The guest's totalGoldSpent stays the
								// same.
								Global.money.AddGold (-1000, transform.position);
                                Global.policy.thisMonth.gamblingDen -= 1000;


								if (GetComponent<AI_guest> ().CheckLastBubble ()) {
									// If no other messages, show "Jackpot!"
									Global.bubble.AddThoughtBubble (ai.headRef, Bubble.ExpType.Jackpot_need, 1.0f, 3.0f);
								}

								ai.AddHappiness (Global.levelHappiness.data.gamblingDenSlotHappinessWin);

								// rand is 0, 1 or 2 and picks one of the three happy triggers.
								int rand = Random.Range (0, 3);
								if (rand == 0) {
									ai.anim.SetTrigger ("GD_Happy_1");
								} else if (rand == 1) {
									ai.anim.SetTrigger ("GD_Happy_2");
								} else if (rand == 2) {
									ai.anim.SetTrigger ("GD_Happy_3");
								}

								yield return new WaitForSeconds (12.0f);

							} else if (!jackPot) {

								// The happiness loss is skipped while buff 7 is mid-thread.
								if (!Global.buffController.buffs[7].midThread)
									ai.AddHappiness (-Global.levelHappiness.data.gamblingDenSlotHappinessLoss);

								if (GetComponent<AI_guest> ().CheckLastBubble ()) {
									// If no other messages, show "OOOH!"
									Global.bubble.AddThoughtBubble (ai.headRef, Bubble.ExpType.NoWin, 0f, 2.0f);
								}

								// Adding the fixed 2-second wait below, a lost pull waits 6, 4 or
								// 5 seconds after the result, depending on the angry animation
								// chosen.
								int rand = Random.Range (0, 3);
								if (rand == 0) {
									ai.anim.SetTrigger ("GD_Angry_1");
									yield return new WaitForSeconds (4.0f);
								} else if (rand == 1) {
									ai.anim.SetTrigger ("GD_Angry_2");
									yield return new WaitForSeconds (2.0f);
								} else if (rand == 2) {
									ai.anim.SetTrigger ("GD_Angry_3");
									yield return new WaitForSeconds (3.0f);
								}

								yield return new WaitForSeconds (2.0f);
							}

						}
						
						// Only a guest who finished the full run of pulls goes on to look for a
						// table. Couch users and guests who refused a price do not.
						wantToPlayTable = true;

					} else if (!stayAtInt) {

						ai.aState = "Gambling Den's slot machine is too expensive.";
						if (GetComponent<AI_guest> ().CheckLastBubble ()) {
							// If no other messages, show "This is too expensive!"
							Global.bubble.AddThoughtBubble (ai.headRef, Bubble.ExpType.Angry, 1.0f, 3.0f);
						}
						ai.wantsGamble = false;

						// Refusing returns the machine to the director's pool and clears its
						// posted field, so another guest can take it.
						Global.deskDirector.AddFurnitureRoomInt (currentInteractable, false);
						ai.AddTooExpensiveHistory ("slot machine", Global.policy.gamblingDenJackPot);
						currentInteractable.posted = null;
						currentInteractable = null;

					}

				}

				if (!found && currentInteractable.CompareTag ("SmokingCouch")) {

					found = true;
					bool stayAtInt = ai.EvaluateRoomIntPrice (WaitLeaveController.WaitType.gamblingDen, Global.policy.gamblingDenFee, PricingChart.RIType.gd_smokingCouch, Global.policy.gamblingDenSmokingCouch);

					if (stayAtInt) {

						Global.money.AddGold (Global.policy.gamblingDenSmokingCouch, transform.position);
                        ai.totalGoldSpent += Global.policy.gamblingDenSmokingCouch;
						Global.policy.thisMonth.gamblingDen += Global.policy.gamblingDenSmokingCouch;

						ai.aState = "Sitting on smoking couch";
                        ai.anim.SetBool("Sit", true);
						yield return new WaitForSeconds (1.0f);
						ai.anim.SetInteger ("SitPose", 4);
						ai.aState = "Seated on smoking couch";

						yield return new WaitForSeconds (2.0f);

						Transform pipe = currentInteractable.GetComponent<GamblingDenCouch> ().pipeObj.transform;
						pipe.gameObject.SetActive (true);
						currentInteractable.GetComponent<GamblingDenCouch> ().pipeLight.enabled = true;
						SyleTor.EnableEmission (currentInteractable.GetComponent<GamblingDenCouch> ().pipeSmoke, true);

						// Each of the 7 puffs takes about 13.85 seconds. The light ramps from 0 to
						// 5 over 5 seconds, holds for 2 seconds, falls back at 1.3 times speed
						// (about 3.85 seconds), then waits 3 seconds before 10 smoke particles are
						// emitted.
						for (int k = 0; k < 7; ++k) {

							float t = 0.0f;
							while (t < 5.0f) {
								currentInteractable.GetComponent<GamblingDenCouch> ().pipeLight.intensity = t;
								yield return null;
								t += Time.deltaTime;
							}

							yield return new WaitForSeconds (2.0f);

							t = 5.0f;
							while (t > 0.0f) {
								currentInteractable.GetComponent<GamblingDenCouch> ().pipeLight.intensity = t;
								yield return null;
								t -= Time.deltaTime * 1.3f;
							}

							yield return new WaitForSeconds (3.0f);

							// Create smoke particle
							currentInteractable.GetComponent<GamblingDenCouch> ().exhaleSmoke.Emit (10);

						}

						// Finish smoking
						currentInteractable.GetComponent<GamblingDenCouch> ().pipeLight.enabled = false;
						SyleTor.EnableEmission (currentInteractable.GetComponent<GamblingDenCouch> ().pipeSmoke, false);
						pipe.gameObject.SetActive (false);

						// The couch costs happiness once, after all puffs are done, rather than
						// per puff.
						ai.AddHappiness (-Global.levelHappiness.data.gamblingDenSmokeHappinessLoss);
                        ai.anim.SetBool("Sit", false);

						yield return new WaitForSeconds (2.0f);

					} else if (!stayAtInt) {

						ai.aState = "Gambling Den's smoking couch is too expensive.";
						ai.AddTooExpensiveHistory ("smoking couch", Global.policy.gamblingDenSmokingCouch);
						if (GetComponent<AI_guest> ().CheckLastBubble ()) {
							// If no other messages, show "This is too expensive!"
							Global.bubble.AddThoughtBubble (ai.headRef, Bubble.ExpType.Angry, 1.0f, 3.0f);
						}
						ai.wantsGamble = false;

						Global.deskDirector.AddFurnitureRoomInt (currentInteractable, false);
						currentInteractable.posted = null;
						currentInteractable = null;

					}

				}

				// Runs only when the guest played the box or couch. The refusal branches have
				// already released their furniture and set it to null.
				if (currentInteractable != null) { // If not finished playing box or couch
					Global.deskDirector.AddFurnitureRoomInt (currentInteractable, false);
					currentInteractable.posted = null;
					currentInteractable = null;
				}

				currentInteractable = null;

				// Finished playing box or couch
				if (wantToPlayTable) {
					// A missing free table leaves currentInteractable null, so the guest goes
					// straight to the exit.
					currentInteractable = Global.deskDirector.FindNearestAvailableRoomInt (Global.deskDirector.gd_GamblingTable, transform);
				}

				if (currentInteractable != null) {
					
					currentInteractable.current = null; // Unreserve roomInt, since RoomInt cannot be RESERVED while AI is still playing
					// cRoom now points at the table's room, so the exit walk and RemoveAI below
					// use that room's door.
					cRoom = currentInteractable.furniture.root;
					cRoom.AddAI (ai);

					// Go to furniture
					if (currentInteractable.CompareTag ("GamblingTable")) {

						yield return StartCoroutine (nav.MoveToFixedDestination (currentInteractable.standPoint, true, false, true));

						// Play
						bool stayAtInt = ai.EvaluateRoomIntPrice (WaitLeaveController.WaitType.gamblingDen, Global.policy.gamblingDenFee, PricingChart.RIType.gd_table, Global.policy.gamblingDenDealerShare);
						if (stayAtInt) {

							ai.aState = "Buying in";

							// Brings cards up
							currentInteractable.obj.localPosition = new Vector3 (currentInteractable.obj.localPosition.x, 0.75f, currentInteractable.obj.localPosition.z);

							// Reserve
							currentInteractable.current = ai;

							yield return new WaitForSeconds (3.0f);

							ai.aState = "Gambling...";

							// The same three checks run again after each round, so play stops
							// after the round in which the table loses its root, the dealer leaves
							// or happiness falls to 1.0 or below.
							bool keepPlaying = true;
							if (currentInteractable.rootRoomInt == null) { // Gambling table got removed while AI was approaching
								keepPlaying = false;
							} else if (currentInteractable.rootRoomInt != null) {  // Gambling table exists
								if (currentInteractable.rootRoomInt.posted == null) { // Dealer AI is not around
									keepPlaying = false;
								}
								if (ai.happiness <= 1.0f) { // This AI's happiness dropped below Happy
									keepPlaying = false;
								}
							}

							while (keepPlaying) {

								yield return new WaitForSeconds (5.0f);
								// The guest is snapped back to the stand point at the start of
								// each round.
								transform.position = currentInteractable.standPoint.position;
								transform.rotation = currentInteractable.standPoint.rotation;
								ai.anim.SetTrigger ("Door");


								// Gambling table type - Moves deck of card up and down
								currentInteractable.obj.localPosition = new Vector3 (currentInteractable.obj.localPosition.x,
                                                                                    0.75f - Random.Range(0.05f, 0.2f),
                                                                                    currentInteractable.obj.localPosition.z);
								// Each round the deck lands between 0.55 and 0.70, which is inside
								// the clamp range.
								float yPos = currentInteractable.obj.localPosition.y;
								yPos = Mathf.Clamp (yPos, 0.30f, 0.75f);
								currentInteractable.obj.localPosition = new Vector3 (currentInteractable.obj.localPosition.x, yPos, currentInteractable.obj.localPosition.z);

								yield return new WaitForSeconds (1.0f);

								// Add gold to the dealer
								if (currentInteractable.rootRoomInt != null && currentInteractable.rootRoomInt.posted != null) { // Create gold 

									// Dealer perk 12 is checked after perk 11 and overwrites it.
									// With a share of 5, a good dealer gives 15, a great dealer
									// gives 25, and a dealer with both perks also gives 25.
									float mult = Global.policy.gamblingDenDealerShare;

									AI_staff dAi = currentInteractable.rootRoomInt.posted.GetComponent<AI_staff> ();
									if (dAi != null) {
										if (dAi.perks [11]) {
											mult = Global.policy.gamblingDenDealerShare + 10;
										} // Good dealer (+10g)
										if (dAi.perks [12]) {
											mult = Global.policy.gamblingDenDealerShare + 20;
										} // Great dealer (+20g)
									}

									// Float Random.Range includes both ends. For example, mult 15
									// times a roll of 4.2 gives 63 gold for the round.
									int amt = (int)(mult * Random.Range (3f, 6f));
									Global.money.AddGold (amt, transform.position);
                                    ai.totalGoldSpent += amt;
									Global.policy.thisMonth.gamblingDen += amt;

								}

								// The loss per round is scaled by the dealer share. A base loss of
								// 0.1 with a share of 5 costs 0.5 happiness, unless buff 7 is
								// mid-thread.
								if (!Global.buffController.buffs [7].midThread)
									ai.AddHappiness (-(Global.levelHappiness.data.gamblingDenTableHappinessLoss * Global.policy.gamblingDenDealerShare));

								if (currentInteractable.rootRoomInt == null) { // Gambling table got removed while AI was approaching
									keepPlaying = false;
								} else if (currentInteractable.rootRoomInt != null) {  // Gambling table exists
									if (currentInteractable.rootRoomInt.posted == null) { // Dealer AI is not around
										keepPlaying = false;
									}
									if (ai.happiness <= 1.0f) { // This AI's happiness dropped below Happy
										keepPlaying = false;
									}
								}

							}

							// Returns the table to the pool, drops the reservation and lowers the
							// deck to its resting height of 0.30.
							Global.deskDirector.AddFurnitureRoomInt (currentInteractable, false);
							currentInteractable.current = null;
							currentInteractable.obj.localPosition = new Vector3 (currentInteractable.obj.localPosition.x, 0.30f, currentInteractable.obj.localPosition.z);

							yield return new WaitForSeconds (1.0f);


						} else if (!stayAtInt) {

							ai.aState = "Gambling Den's table is too expensive.";
							// Refusing the table also costs happiness. Refusing the fee, slot
							// machine or couch only records the price.
							ai.AddHappiness (-Global.levelHappiness.data.tooExpensiveLoss);

							if (GetComponent<AI_guest> ().CheckLastBubble ()) {
								// If no other messages, show "This is too expensive!"
								Global.bubble.AddThoughtBubble (ai.headRef, Bubble.ExpType.Angry, 1.0f, 3.0f);
							}

							ai.wantsGamble = false;

							Global.deskDirector.AddFurnitureRoomInt (currentInteractable, false);
							currentInteractable.current = null;
							currentInteractable.posted = null;
							currentInteractable = null;
						}

					}
				}

					// Exit building
					switch (Global.pathChecker.rem) {
                            // The walk target depends on the global exit method. A value outside
                            // these three cases skips the walk but still removes the guest from
                            // the room.
                            case PathChecker.RoomExitMethod.ExitPoint:
                                yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, false, true));
                                break;
                            case PathChecker.RoomExitMethod.ExitPointLargeRadius:
                                yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true, true));
                                break;
                            case PathChecker.RoomExitMethod.ExitExitPoint:
                                yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint, false, false, true));
                                break;
                    }
					
					cRoom.RemoveAI (ai);
			} else if (!stay) {
				// The guest refused the entry fee at the door, so the reserved furniture is
				// released without being used.
				ai.aState = "Gambling den is too expensive.";
				ai.AddTooExpensiveHistory ("gambling den", Global.policy.gamblingDenFee);
				if (GetComponent<AI_guest> ().CheckLastBubble ()) { // If no other messages, show "This is too expensive!"
					Global.bubble.AddThoughtBubble (ai.headRef, Bubble.ExpType.Angry, 1.0f, 3.0f);
				}
				ai.wantsGamble = false;

				Global.deskDirector.AddFurnitureRoomInt (currentInteractable, false);
				currentInteractable.posted = null;
				currentInteractable = null;

                switch (Global.pathChecker.rem) {
                        case PathChecker.RoomExitMethod.ExitPoint:
                            yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, false, true));
                            break;
                        case PathChecker.RoomExitMethod.ExitPointLargeRadius:
                            yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true, true));
                            break;
                        case PathChecker.RoomExitMethod.ExitExitPoint:
                            yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint, false, false, true));
                            break;
                    }
                cRoom.RemoveAI (ai);
				// The two free-roam runs happen one after the other before Decide is called.
				yield return StartCoroutine (nav.FreeRoam (false, false, true));
				yield return StartCoroutine (nav.FreeRoam (false, false, true));
			}

		}

		// SendMessage reaches any component on this object with a Decide method.
		// DontRequireReceiver means nothing fails if there is none.
		ai.wantsGamble = false;
		SendMessage ("Decide", SendMessageOptions.DontRequireReceiver);
	}

}
