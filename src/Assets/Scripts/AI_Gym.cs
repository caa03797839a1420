/*
 * Runs a guest's visit to a gym as a coroutine. VisitGym reserves the nearest free gym item and
 * walks the guest to the room door. It then decides whether the entry fee is worth paying and, if
 * so, runs one workout chosen by the item's tag: bench press, exercise mat or training dummy. The
 * workout charges an item price, adds happiness and history, and ends by leaving the room. A
 * rejected price instead hands the item back to the desk director, walks the guest out and sets it
 * roaming. BenchPressCo runs beside the bench-press workout and shares the drop and
 * benchPressCoDone flags with it. SwordCo blends the weapon between its holders.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AI_Gym : MonoBehaviour
{

	/// <summary>
	/// Sibling components cached in Awake; the coroutines here dereference both without checks.
	/// </summary>
	private AIController ai;
	private Navigate nav;
	private Room currentRoom;
	/// <summary>
	/// The reserved gym item. VisitGym sets and clears it, and BenchPressCo and TurnDummyArms both
	/// read it, so it is shared state across these coroutines.
	/// </summary>
	private RoomInt currentInteractable;
	/// <summary>
	/// Written true by VisitGym to end BenchPressCo's hold loop; BenchPressCo resets it to false
	/// when it starts.
	/// </summary>
	private bool drop;
	/// <summary>
	/// During the bench press the barbell is held at the midpoint of these two hand transforms.
	/// </summary>
	public Transform leftHand;
	public Transform rightHand;

	private void Awake()
	{
		ai = GetComponent<AIController>();
		nav = GetComponent<Navigate>();
	}

	public IEnumerator VisitGym()
	{
		yield return null;
		// When no matching item is free this returns null, everything below is skipped and the
		// guest goes straight to Decide.
		currentInteractable = Global.deskDirector.FindNearestAvailableRoomInt(Global.deskDirector.wg_Gear, transform);
		if(currentInteractable != null)
		{
			Room cRoom = currentInteractable.furniture.root;
			// The guest is registered with the room before walking there, and each exit route
			// below calls RemoveAI on this same room.
			cRoom.AddAI(ai);
			Global.aiQueue.HaveGym(ai);
			ai.aState = "Moving to gymnasium";
			
			yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint));
			// A coupon's freeGym flag overrides a rejected entry fee. The same override is applied
			// again to each item price, and every charge below is skipped while it is set.
			bool stay = ai.EvaluatePrice(WaitLeaveController.WaitType.gym, Global.policy.gymFee);
			if(ai.cad.freeGym)
			{
				stay = true;
			}
			if(stay)
			{
				//pay gold
				if(!ai.cad.freeGym)
                {
					// The entry fee is charged once at the door. Each item adds its own price only
					// after the workout finishes, and both amounts go into this month's gym total.
					Global.money.AddGold(Global.policy.gymFee, transform.position);
					ai.totalGoldSpent += Global.policy.gymFee;
					Global.policy.thisMonth.gym += Global.policy.gymFee;
				}
				ai.CheckShowCoupon(false);
				// Each tag branch clears actionToken first, so at most one branch runs. Because
				// actionToken is checked before CompareTag, a refusal branch that nulls
				// currentInteractable does not lead to a later tag check on null. If no tag
				// matches, no workout happens, but the coupon and workout wish are still cleared
				// below.
				bool actionToken = true;
				
                if (actionToken == true)
                {
						if (actionToken && currentInteractable.CompareTag("BenchPress"))
						{
							actionToken = false;
							// The decision receives both the entry fee already paid and the bench
							// press price.
							bool stayAtInt = ai.EvaluateRoomIntPrice(WaitLeaveController.WaitType.gym, Global.policy.gymFee, PricingChart.RIType.gym_benchPress, Global.policy.gymBenchPress);
							if (ai.cad.freeGym)
							{
								stayAtInt = true;
							}
							if (stayAtInt)
							{
                                ai.aState = "Moving to Bench Press";
                                yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.entryPoint, true));
                                ai.EnableRMotion();
                                ai.aState = "Working out";

                                ai.anim.SetBool("BenchPress", true);
                                // After 2.6 seconds of the lie-down animation the guest is snapped
                                // onto the bench's laydown point. One frame later the barbell
                                // coroutine starts in parallel; it is not awaited here.
                                yield return new WaitForSeconds(2.6f);
                                transform.position = currentInteractable.GetComponent<BenchPress>().laydownPoint.position;
                                transform.rotation = currentInteractable.GetComponent<BenchPress>().laydownPoint.rotation;
                                yield return null;
                                // StartCoroutine runs BenchPressCo up to its first yield right
                                // away, so drop and benchPressCoDone are both reset before this
                                // coroutine continues.
                                StartCoroutine("BenchPressCo");

                                yield return new WaitForSeconds(3f);
                                int i = 0;

                                // 32 repetitions at 4 seconds each give 128 seconds of lifting
                                // after the 3 second settle.
                                while (i < 32)
                                {
                                    ai.anim.SetTrigger("BenchPressDoIt");
                                    yield return new WaitForSeconds(4f);
                                    i++;
                                }
                                //gain happiness
                                ai.AddHappiness(Global.levelHappiness.data.gymBenchHappiness);
                                {
                                    History h = new History();
                                    h.refNum = 1;
                                    h.type = History.Type.GymResponse;
                                    h.info = new string[1];
                                    // F0 rounds to a whole number, so a happiness gain of 12.4 is
                                    // recorded as "+12".
                                    h.info[0] = "+" + Global.levelHappiness.data.gymBenchHappiness.ToString("F0");
                                    ai.AddHistory(h);

                                    ai.anim.SetBool("BenchPress", false);
                                if (!ai.cad.freeGym)
                                {
                                Global.money.AddGold(Global.policy.gymBenchPress, transform.position);
                                    ai.totalGoldSpent += Global.policy.gymBenchPress;
                                    Global.policy.thisMonth.gym += Global.policy.gymBenchPress;
                                }
                                    yield return new WaitForSeconds(0.2f);
                                }
                                // Ends BenchPressCo's hold loop so it eases the barbell back to
                                // its rest pose. The wait loop below keeps the guest on the bench
                                // until that finishes.
                                drop = true;
                                yield return new WaitForSeconds(2f);

                                GetComponent<AI_guest>().CheckPumpedHumor();

                                while (benchPressCoDone == false)
                                {
                                    yield return null;
                                }

                                yield return new WaitForSeconds(2f);

                                ai.DisableRMotion();

                                // This exit walks straight to the door's exit point without
                                // consulting the path checker, unlike the refusal routes.
                                yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.furniture.root.door.exitPoint));
                                cRoom.RemoveAI(ai);
                            }
                            else if(!stayAtInt)
							{
								ai.aState = "Gym's benchpress is too expensive.";
								if(GetComponent<AI_guest>().CheckLastBubble())
								{
									Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Angry, 1f, 3f);
								}
								// The item is handed back to the desk director and unposted before
								// currentInteractable is cleared. The final release at the end of
								// VisitGym is then skipped because the field is null.
								ai.wantsWorkout = false;
								Global.deskDirector.AddFurnitureRoomInt(currentInteractable, false);
								currentInteractable.posted = null;
								currentInteractable = null;
								ai.AddTooExpensiveHistory("bench press", Global.policy.gymBenchPress);
								// The path checker's current exit method chooses between the
								// door's exit point, the same point with a larger radius, or the
								// exitExitPoint.
								switch(Global.pathChecker.rem)
									{
										case PathChecker.RoomExitMethod.ExitPoint:
											yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint));
											break;
										case PathChecker.RoomExitMethod.ExitPointLargeRadius:
										yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true));
											break;
										case PathChecker.RoomExitMethod.ExitExitPoint:
											yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint));
											break;
									}
								cRoom.RemoveAI(ai);
								// Two consecutive roaming rounds run before control reaches the
								// final Decide message.
								yield return StartCoroutine(nav.FreeRoam(false, false, true));
								yield return StartCoroutine(nav.FreeRoam(false, false, true));
							}
						}

						if (actionToken && currentInteractable.CompareTag("ExerciseMat"))
						{
							actionToken = false;
							bool stayAtInt = ai.EvaluateRoomIntPrice(WaitLeaveController.WaitType.gym, Global.policy.gymFee, PricingChart.RIType.gym_exerciseMat, Global.policy.gymExerciseMat);
							if (ai.cad.freeGym)
							{
								stayAtInt = true;
							}
							if (stayAtInt)
							{
								ai.aState = "Moving to Exercise Mat";
								yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.entryPoint));
								yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.standPoint, true));

								// The int overload of Random.Range excludes the upper bound, so
								// exerciseType is 0, 1 or 2 with equal chance.
								int exerciseType = Random.Range(0, 3);

								//0 pushup

								if (exerciseType == 0)
								{
									// Only the push-up calls EnableRMotion and DisableRMotion;
									// sit-ups and jumping jacks run on the animator bool alone.
									ai.EnableRMotion();
									ai.anim.SetBool("PushUp", true);
									yield return new WaitForSeconds(4f);
									ai.aState = "Working out";
									int i = 0;

									// 60 waits of 3 seconds give 180 seconds of exercise, framed
									// by 4 second waits. All three mat exercises last equally
									// long.
									while (i < 60)
									{
										ai.anim.SetTrigger("PushUpDoIt");
										yield return new WaitForSeconds(3f);
										i++;
									}
									ai.anim.SetBool("PushUp", false);
									if (!ai.cad.freeGym)
									{
									Global.money.AddGold(Global.policy.gymExerciseMat, transform.position);
                                    ai.totalGoldSpent += Global.policy.gymExerciseMat;
                                    Global.policy.thisMonth.gym += Global.policy.gymExerciseMat;
									}
                                    yield return new WaitForSeconds(4f);

									ai.DisableRMotion();
								}



								//1 situp

								if (exerciseType == 1)
								{
									ai.anim.SetBool("SitUp", true);
									yield return new WaitForSeconds(4f);
									ai.aState = "Working out";

									int i = 0;

									// No trigger fires per repetition here, so the loop only times
									// the sit-up animation.
									while (i < 60)
									{
										yield return new WaitForSeconds(3f);
										i++;
									}
									ai.anim.SetBool("SitUp", false);
									if (!ai.cad.freeGym)
									{
									Global.money.AddGold(Global.policy.gymExerciseMat, transform.position);
                                    ai.totalGoldSpent += Global.policy.gymExerciseMat;
                                    Global.policy.thisMonth.gym += Global.policy.gymExerciseMat;
									}
                                    yield return new WaitForSeconds(4f);
								}

								//2 jumping jacks

								if (exerciseType == 2)
								{
									ai.anim.SetBool("JumpingJack", true);
									yield return new WaitForSeconds(4f);
									ai.aState = "Working out";

									int i = 0;

									while (i < 60)
									{
										yield return new WaitForSeconds(3f);
										i++;
									}
									ai.anim.SetBool("JumpingJack", false);
									if (!ai.cad.freeGym)
									{
									Global.money.AddGold(Global.policy.gymExerciseMat, transform.position);
                                    ai.totalGoldSpent += Global.policy.gymExerciseMat;
                                    Global.policy.thisMonth.gym += Global.policy.gymExerciseMat;
									}
                                    yield return new WaitForSeconds(4f);

								}

								//gain happiness
								ai.AddHappiness(Global.levelHappiness.data.gymMatHappiness);
								{
									History h = new History();
									h.refNum = 2;
									h.type = History.Type.GymResponse;
									h.info = new string[1];
									h.info[0] = "+" + Global.levelHappiness.data.gymMatHappiness.ToString("F0");
									ai.AddHistory(h);
								}

								GetComponent<AI_guest>().CheckPumpedHumor();

								yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.furniture.root.door.exitPoint));
								cRoom.RemoveAI(ai);
							}
                            else if (!stayAtInt)
							{
								ai.aState = "Gym's exercise mat is too expensive.";
								if(GetComponent<AI_guest>().CheckLastBubble())
								{
									Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Angry, 1f, 3f);
								}
								ai.wantsWorkout = false;
								Global.deskDirector.AddFurnitureRoomInt(currentInteractable, false);
								currentInteractable.posted = null;
								currentInteractable = null;
								ai.AddTooExpensiveHistory("exercise mat", Global.policy.gymExerciseMat);
								switch(Global.pathChecker.rem)
									{
										case PathChecker.RoomExitMethod.ExitPoint:
											yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint));
											break;
										case PathChecker.RoomExitMethod.ExitPointLargeRadius:
										yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true));
											break;
										case PathChecker.RoomExitMethod.ExitExitPoint:
											yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint));
											break;
									}
								cRoom.RemoveAI(ai);
								yield return StartCoroutine(nav.FreeRoam(false, false, true));
								yield return StartCoroutine(nav.FreeRoam(false, false, true));
							}
						}

						if (actionToken && currentInteractable.CompareTag("TrainingDummy"))
						{
							actionToken = false;
							bool stayAtInt = ai.EvaluateRoomIntPrice(WaitLeaveController.WaitType.gym, Global.policy.gymFee, PricingChart.RIType.gym_trainingDummy, Global.policy.gymTrainingDummy);
							if (ai.cad.freeGym)
							{
								stayAtInt = true;
							}
							if (stayAtInt)
							{
								ai.aState = "Moving to Training Dummy";
								yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.entryPoint, true));
								ai.EnableRMotion();
								// Only warriors and barbarians have a dummy routine. Any other
								// class skips both blocks, gaining no happiness and paying nothing
								// for the dummy, but it still walks out.
								AI_guest.AIClass aClass = GetComponent<AI_guest>().aiClass;

								if (aClass == AI_guest.AIClass.warrior)
								{
									ai.anim.SetBool("Sword", true);
									yield return new WaitForSeconds(4f);
									int i = 0;

									while (i < 30)
									{
										// Picks one of three poses, 0 to 2, for each of the 30
										// swings, which come 4 seconds apart.
										int rand = Random.Range(0, 3);
										ai.anim.SetInteger("SwordPose", rand);
										ai.anim.SetTrigger("SwordSwing");
										yield return new WaitForSeconds(4f);
										i++;
									}
									ai.anim.SetBool("Sword", false);
									//gain happiness
									ai.AddHappiness(Global.levelHappiness.data.gymDummyHappiness);
									{
										History h = new History();
										h.refNum = 0;
										h.type = History.Type.GymResponse;
										h.info = new string[1];
										h.info[0] = "+" + Global.levelHappiness.data.gymDummyHappiness.ToString("F0");
										ai.AddHistory(h);
									}
									if (!ai.cad.freeGym)
									{
									Global.money.AddGold(Global.policy.gymTrainingDummy, transform.position);
                                    ai.totalGoldSpent += Global.policy.gymTrainingDummy;
                                    Global.policy.thisMonth.gym += Global.policy.gymTrainingDummy;
									}
                                    yield return new WaitForSeconds(4f);
								}

								if (aClass == AI_guest.AIClass.barbarian)
								{
									ai.anim.SetBool("Axe", true);
									yield return new WaitForSeconds(4f);
									int i = 0;

									while (i < 30)
									{
										int rand = Random.Range(0, 3);
										ai.anim.SetInteger("AxePose", rand);
										ai.anim.SetTrigger("AxeSwing");
										yield return new WaitForSeconds(4f);
										i++;
									}
									ai.anim.SetBool("Axe", false);
									//gain happiness
									ai.AddHappiness(Global.levelHappiness.data.gymDummyHappiness);
										{
											History h = new History();
											h.refNum = 0;
											h.type = History.Type.GymResponse;
											h.info = new string[1];
											h.info[0] = "+" + Global.levelHappiness.data.gymDummyHappiness.ToString("F0");
											ai.AddHistory(h);
										if (!ai.cad.freeGym)
										{
										Global.money.AddGold(Global.policy.gymTrainingDummy, transform.position);
                                        ai.totalGoldSpent += Global.policy.gymTrainingDummy;
                                        Global.policy.thisMonth.gym += Global.policy.gymTrainingDummy;
										}
                                        yield return new WaitForSeconds(4f);
									}
								}
								// These run whether or not a class block ran.
								ai.DisableRMotion();
								GetComponent<AI_guest>().CheckPumpedHumor();
								switch(Global.pathChecker.rem)
								{
										case PathChecker.RoomExitMethod.ExitPoint:
											yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint));
											break;
										case PathChecker.RoomExitMethod.ExitPointLargeRadius:
										yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true));
											break;
										case PathChecker.RoomExitMethod.ExitExitPoint:
											yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint));
											break;
								}
								cRoom.RemoveAI(ai);
							}
                            else if (!stayAtInt)
							{
								ai.aState = "Gym's training dummy is too expensive.";
								if(GetComponent<AI_guest>().CheckLastBubble())
								{
									Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Angry, 1f, 3f);
								}
								ai.wantsWorkout = false;
								Global.deskDirector.AddFurnitureRoomInt(currentInteractable, false);
								currentInteractable.posted = null;
								currentInteractable = null;
								ai.AddTooExpensiveHistory("training dummy", Global.policy.gymTrainingDummy);
								switch(Global.pathChecker.rem)
									{
										case PathChecker.RoomExitMethod.ExitPoint:
											yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint));
											break;
										case PathChecker.RoomExitMethod.ExitPointLargeRadius:
										yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true));
											break;
										case PathChecker.RoomExitMethod.ExitExitPoint:
											yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint));
											break;
									}
								cRoom.RemoveAI(ai);
								yield return StartCoroutine(nav.FreeRoam(false, false, true));
								yield return StartCoroutine(nav.FreeRoam(false, false, true));
							}
						}

					// The flag is passed by ref so DeleteCouponObj can change the coupon field
					// itself.
					ai.DeleteCouponObj(ref ai.cad.freeGym);
					ai.wantsWorkout = false;
				}
            }
			else if(!stay)
			{
				ai.aState = "Gym is too expensive.";
				ai.AddTooExpensiveHistory("gym", Global.policy.gymFee);
				if(GetComponent<AI_guest>().CheckLastBubble())
				{
					Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Angry, 1f, 3f);
				}
				ai.wantsWorkout = false;
				Global.deskDirector.AddFurnitureRoomInt(currentInteractable, false);
				currentInteractable.posted = null;
				currentInteractable = null;
				switch(Global.pathChecker.rem)
					{
						case PathChecker.RoomExitMethod.ExitPoint:
							yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint));
							break;
						case PathChecker.RoomExitMethod.ExitPointLargeRadius:
							yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitPoint, false, true));
							break;
						case PathChecker.RoomExitMethod.ExitExitPoint:
							yield return StartCoroutine(nav.MoveToFixedDestination(cRoom.door.exitExitPoint));
							break;
					}
				cRoom.RemoveAI(ai);
				yield return StartCoroutine(nav.FreeRoam(false, false, true));
				yield return StartCoroutine(nav.FreeRoam(false, false, true));
			}
		}
		
		// After a completed workout the item is still held here, so this returns it to the desk
		// director; refusal routes have already cleared it.
		if(currentInteractable != null) 
		{
			currentInteractable.posted = null;
			Global.deskDirector.AddFurnitureRoomInt(currentInteractable, false);
		}
		currentInteractable = null;
		// DontRequireReceiver stops SendMessage from raising an error when no component on this
		// object has a Decide method.
		SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
	}

	private bool benchPressCoDone;
	/// <summary>
	/// Moves the barbell from its rest pose into the hands and keeps it there until drop is set. It
	/// then eases the bar back and reports completion through benchPressCoDone.
	/// </summary>
	public IEnumerator BenchPressCo()
    {
		drop = false;
		benchPressCoDone = false;
		Transform w = currentInteractable.obj;
		//grab

		for (float i = 0f; i < 1f;)
		{
			// The target follows the moving hands each frame, raised by 0.1 units. i grows by six
			// times the frame time, so the grab takes about a sixth of a second, about ten frames
			// at 60 fps.
			Vector3 mp = MidPoint(leftHand.position, rightHand.position) + new Vector3(0f, 0.1f, 0f);
			w.position = Vector3.Lerp(currentInteractable.objDefault.position, mp, i);
			yield return null;
			i += Time.deltaTime * 6f;
		}

        while (drop == false)
        {
			// While held, the bar's position tracks the hands but its rotation stays at the rest
			// rotation.
			Vector3 mp = MidPoint(leftHand.position, rightHand.position) + new Vector3(0f, 0.1f, 0f);
			w.position = mp;
			w.rotation = currentInteractable.objDefault.rotation;
			yield return null;
        }

		//drop
		Vector3 nowPos = w.position;
		Quaternion nowRot = w.rotation;

		for (float i = 0f; i < 1f;)
		{
			w.position = Vector3.Lerp(nowPos, currentInteractable.objDefault.position, i);
			w.rotation = Quaternion.Lerp(nowRot, currentInteractable.objDefault.rotation, i);
			yield return null;
			i += Time.deltaTime * 5f;
		}
		w.position = currentInteractable.objDefault.position;
		w.rotation = currentInteractable.objDefault.rotation;
		// VisitGym polls this flag before the guest stands up.
		benchPressCoDone = true;
	}

	public void DrawSword()
	{
		// The bool goes through the string overload of StartCoroutine and arrives as SwordCo's
		// _draw argument.
		StartCoroutine("SwordCo", true);
	}

	public void SheathSword()
	{
		StartCoroutine("SwordCo", false);
	}

	/// <summary>
	/// Does nothing while no item is held. Otherwise it turns the dummy by _ref, plays a random
	/// weapon sound on the item's speaker and shows a hit effect at the right-hand reference.
	/// Random.Range(0, Length) excludes Length, so the index stays in range.
	/// </summary>
	public void TurnDummyArms(int _ref)
	{
		if (currentInteractable != null)
		{
			currentInteractable.GetComponent<TrainingDummy>().Turn(_ref);
			int s = Random.Range(0, GetComponent<Action_Weapon>().weaponSound.Length);
			currentInteractable.speaker.PlayOneShot(GetComponent<Action_Weapon>().weaponSound[s]);
			Global.humour.ShowHitFX(ai.rHandRef.position);
		}
	}

	/// <summary>
	/// Both branches make the same move toward a different holder: weaponTrans when drawing,
	/// weaponDefault when sheathing.
	/// </summary>
	public IEnumerator SwordCo(bool _draw)
	{
		if (_draw)
		{
			Transform sword = GetComponent<Action_Weapon>().weaponObj;
			Transform target = GetComponent<Action_Weapon>().weaponTrans;
			// Unparenting first stops the old holder from moving the weapon while it blends in
			// world space. After about 0.2 seconds the weapon is parented to the target and
			// snapped exactly onto it.
			sword.SetParent(null);
			Vector3 startPos = sword.position;
			Quaternion startRot = sword.rotation;

			for (float i = 0f; i < 1f;)
			{
				sword.position = Vector3.Lerp(startPos, target.position, i);
				sword.rotation = Quaternion.Lerp(startRot, target.rotation, i);
				yield return null;
				i += Time.deltaTime * 5f;
			}
			sword.SetParent(target);
			sword.position = target.position;
			sword.rotation = target.rotation;
		}
		else if (!_draw)
		{
			Transform sword = GetComponent<Action_Weapon>().weaponObj;
			Transform target = GetComponent<Action_Weapon>().weaponDefault;
			sword.SetParent(null);
			Vector3 startPos = sword.position;
			Quaternion startRot = sword.rotation;

			for (float i = 0f; i < 1f;)
			{
				sword.position = Vector3.Lerp(startPos, target.position, i);
				sword.rotation = Quaternion.Lerp(startRot, target.rotation, i);
				yield return null;
				i += Time.deltaTime * 5f;
			}
			sword.SetParent(target);
			sword.position = target.position;
			sword.rotation = target.rotation;
		}
	}

	//extras
	private Vector3 MidPoint(Vector3 _a, Vector3 _b)
	{
		// Computes a + (b - a) / 2; for a = (0,0,0) and b = (2,4,0) the result is (1,2,0).
		Vector3 _mid = _b - _a;
		_mid = _mid / 2f;
		_mid = _a + _mid;
		return _mid;
	}
}
