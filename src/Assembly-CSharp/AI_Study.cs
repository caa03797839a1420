/*
 * Drives a guest's paid visit to the arcane study as one coroutine. The guest reserves the nearest
 * free desk, walks to the room door and is charged an entry fee, then a desk fee after thirty
 * seconds of study, then a runestage fee if a free runestage exists. A free-study coupon overrides
 * every price check and skips every charge. Each fee is added to the gold total, the guest's
 * totalGoldSpent and the month's study income. Refusing either price releases the desk, records a
 * too-expensive history, walks out and free-roams twice, and every path ends by sending "Decide".
 */
using System.Collections;
using UnityEngine;

public class AI_Study : MonoBehaviour
{
	private AIController ai;
	private Navigate nav;
	[HideInInspector]
	public RoomInt currentInteractable;
	public GameObject floatFXObj;
	[HideInInspector]
	public FXInterface FXI;

	private void Awake()
	{
		ai = GetComponent<AIController>();
		nav = GetComponent<Navigate>();
	}

	public IEnumerator VisitStudy()
	{
		// Waits one frame before looking for a desk.
		yield return null;
		currentInteractable = Global.deskDirector.FindNearestAvailableRoomInt(Global.deskDirector.as_Desk, base.transform);
		// With no free desk the coroutine skips straight to sending "Decide".
		if ((bool)currentInteractable)
		{
			Room root = currentInteractable.furniture.root;
			root.AddAI(ai);
			currentInteractable.posted = ai;
			Global.aiQueue.HaveStudy(ai);
			ai.aState = "Moving to arcane study";
			yield return StartCoroutine(nav.MoveToFixedDestination(root.door.exitPoint, _findAdjustedPoint: false, _waitCompletion: false, _faceInteract: true));
			// The entry fee is judged at the door, before the guest reaches the desk.
			bool _p = ai.EvaluatePrice(WaitLeaveController.WaitType.study, Global.policy.studyFee);
			if (ai.cad.freeStudy)
			{
				_p = true;
			}
			if (_p)
			{
				// Coupon holders pass without paying; e.g. fees of 5 entry, 3 desk and 4 stage add
				// 12 to totalGoldSpent and to the month's study income.
				if (!ai.cad.freeStudy)
				{
					Global.money.AddGold(Global.policy.studyFee, base.transform.position);
					ai.totalGoldSpent += Global.policy.studyFee;
					Global.policy.thisMonth.study += Global.policy.studyFee;
				}
				yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.entryPoint, _findAdjustedPoint: true, _waitCompletion: false, _faceInteract: true));
				// A second price check for the desk itself, made once the guest stands at its
				// entry point.
				bool stayAtInt = ai.EvaluateRoomIntPrice(WaitLeaveController.WaitType.study, Global.policy.studyFee, PricingChart.RIType.study_desk, Global.policy.studyDesk);
				if (ai.cad.freeStudy)
				{
					stayAtInt = true;
				}
				if (stayAtInt)
				{
					// The nav.suc component is off and root motion on while seated; both are
					// restored after the 3-second stand-up wait.
					ai.nav.suc.enabled = false;
					ai.anim.applyRootMotion = true;
					ai.CheckShowCoupon(false);
					ai.anim.SetBool("SitAtStudy", true);
					yield return new WaitForSeconds(1f);
					ai.aState = "Moving to study desk.";
					yield return StartCoroutine(nav.LerpTo(currentInteractable.sitPoint.position, currentInteractable.sitPoint.rotation, 1f));
					currentInteractable.obj.gameObject.SetActive(true);
					currentInteractable.obj.parent.GetComponent<Animator>().enabled = true;
					ai.aState = "Studying magic.";
					// Fixed study time; wantsStudy is cleared only after it.
					yield return new WaitForSeconds(30f);
					ai.wantsStudy = false;
					currentInteractable.obj.gameObject.SetActive(false);
					currentInteractable.obj.parent.GetComponent<Animator>().enabled = false;
					ai.anim.SetBool("SitAtStudy", false);
					ai.AddHappiness(Global.levelHappiness.data.studyDeskHappiness);
					if (!ai.cad.freeStudy)
					{
						Global.money.AddGold(Global.policy.studyDesk, base.transform.position);
						ai.totalGoldSpent += Global.policy.studyDesk;
						Global.policy.thisMonth.study += Global.policy.studyDesk;
					}
					yield return new WaitForSeconds(3f);
					ai.anim.applyRootMotion = false;
					ai.nav.suc.enabled = true;
					// The desk is handed back to the director and unreserved before the runestage
					// search, so the two are never held together.
					Global.deskDirector.AddFurnitureRoomInt(currentInteractable, false);
					currentInteractable.posted = null;
					currentInteractable = null;
					yield return null;
					// The runestage part is optional: if none is free the guest skips to the
					// history entry and leaves.
					currentInteractable = Global.deskDirector.FindNearestAvailableRoomInt(Global.deskDirector.as_RuneStage, base.transform);
					bool _visitedRunestage = false;
					if ((bool)currentInteractable)
					{
						ai.aState = "Moving to runestage.";
						yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.entryPoint, _findAdjustedPoint: true, _waitCompletion: false, _faceInteract: true));
						yield return StartCoroutine(nav.MoveHeightAware(currentInteractable.standPoint, false));
						ai.aState = "Training magic.";
						yield return new WaitForSeconds(1f);
						ai.anim.SetBool("Magic", true);
						Action_Magic am = GetComponent<Action_Magic>();
						// Six casting rounds of about 6 seconds each, plus any effect time.
						for (int i = 0; i < 6; i++)
						{
							// Random.Range(0, 4) picks pose 0 to 3.
							int rand = Random.Range(0, 4);
							am.magicBase.TurnOn();
							ai.anim.SetInteger("MagicPose", rand);
							ai.speaker.PlayOneShot(am.magicSound[0]);
							yield return new WaitForSeconds(2f);
							ai.anim.SetTrigger("UseMagic");
							am.magicBase.TurnOff();
							yield return new WaitForSeconds(2f);
							// Range(0, 5) gives 0 in one case of five, so about one round in five
							// spawns an effect.
							int spawnFX = Random.Range(0, 5);
							if (spawnFX == 0)
							{
								GameObject fx = Global.humour.RequestFX();
								fx.transform.position = currentInteractable.transform.position;
								fx.transform.rotation = base.transform.rotation;
								FXI = fx.GetComponent<FXInterface>();
								// One frame passes so the pooled effect is in place before its
								// type is read.
								yield return null;
								if (FXI.type == 0)
								{
									SwordDropFX fxSD = fx.GetComponent<SwordDropFX>();
									fxSD.DropSwordNow();
									yield return new WaitForSeconds(4f);
									fxSD.EndNow();
									// Each branch waits until the effect's state returns to 0
									// before the effect goes back to the pool.
									while (fxSD.state != 0)
									{
										yield return null;
									}
								}
								if (FXI.type == FXInterface.FxType.Morph)
								{
									MorphFX fxMorph = fx.GetComponent<MorphFX>();
									fxMorph.MorphNow();
									// The guest's mesh is hidden for the morph's full duration and
									// shown again before the effect is ended.
									ai.mesh.SetActive(false);
									yield return new WaitForSeconds(fxMorph.duration);
									fxMorph.EndNow();
									ai.mesh.SetActive(true);
									while (fxMorph.state != 0)
									{
										yield return null;
									}
								}
								if (FXI.type == FXInterface.FxType.Dragon)
								{
									SummonFX fxSummon = fx.GetComponent<SummonFX>();
									fxSummon.SummonNow();
									yield return new WaitForSeconds(2f);
									while (fxSummon.state != 0)
									{
										yield return null;
									}
								}
								// Returns the effect to the pool and drops the references so the
								// next round starts clean.
								Global.humour.ReturnToAvailable(fx);
								FXI = null;
								fx = null;
							}
							yield return new WaitForSeconds(2f);
						}
						ai.anim.SetBool("Magic", false);
						yield return new WaitForSeconds(1f);
						// Steps back down to the runestage entry point before the stage is
						// released.
						yield return StartCoroutine(nav.MoveHeightAware(currentInteractable.entryPoint, true));
						Global.deskDirector.AddFurnitureRoomInt(currentInteractable, false);
						currentInteractable.posted = null;
						currentInteractable = null;
						ai.AddHappiness(Global.levelHappiness.data.studyStageHappiness);
						if (!ai.cad.freeStudy)
						{
							Global.money.AddGold(Global.policy.studyStage, base.transform.position);
							ai.totalGoldSpent += Global.policy.studyStage;
							Global.policy.thisMonth.study += Global.policy.studyStage;
						}
						// Blends WizardFly from 0 to 1 over about one second of frames, then pins
						// it at exactly 1.
						for (float w = 0f; w < 1f; w += Time.deltaTime)
						{
							ai.anim.SetFloat("WizardFly", w);
							yield return null;
						}
						ai.anim.SetFloat("WizardFly", 1f);
						floatFXObj.SetActive(true);
						_visitedRunestage = true;
						yield return null;
					}
					History history = new History();
					// Entry 1 shows the combined desk and stage happiness, entry 0 the desk
					// happiness alone; e.g. 10 and 5 give "+15" or "+5".
					if (_visitedRunestage)
					{
						history.refNum = 1;
						history.info = new string[1]
						{
							"+" + (Global.levelHappiness.data.studyStageHappiness + Global.levelHappiness.data.studyDeskHappiness).ToString("F0")
						};
					}
					else if (!_visitedRunestage)
					{
						history.refNum = 0;
						history.info = new string[1]
						{
							"+" + Global.levelHappiness.data.studyDeskHappiness.ToString("F0")
						};
					}
					history.type = History.Type.StudyResponse;
					ai.AddHistory(history);
					// Global.pathChecker.rem chooses the way out: both ExitPoint variants target
					// the door's exitPoint and differ only in waiting for completion, while
					// ExitExitPoint targets exitExitPoint.
					switch (Global.pathChecker.rem)
					{
					case PathChecker.RoomExitMethod.ExitPoint:
						yield return StartCoroutine(nav.MoveToFixedDestination(root.door.exitPoint, _findAdjustedPoint: false, _waitCompletion: false, _faceInteract: true));
						break;
					case PathChecker.RoomExitMethod.ExitPointLargeRadius:
						yield return StartCoroutine(nav.MoveToFixedDestination(root.door.exitPoint, _findAdjustedPoint: false, _waitCompletion: true, _faceInteract: true));
						break;
					case PathChecker.RoomExitMethod.ExitExitPoint:
						yield return StartCoroutine(nav.MoveToFixedDestination(root.door.exitExitPoint, _findAdjustedPoint: false, _waitCompletion: false, _faceInteract: true));
						break;
					}
					// The guest leaves the room's occupant list only after reaching the exit.
					root.RemoveAI(ai);
				}
				else if (!stayAtInt)
				{
					ai.wantsStudy = false;
					ai.aState = "Arcane study's desk is too expensive";
					if (GetComponent<AI_guest>().CheckLastBubble())
					{
						Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Angry, 1f, 3f);
					}
					Global.deskDirector.AddFurnitureRoomInt(currentInteractable, false);
					currentInteractable.posted = null;
					currentInteractable = null;
					ai.AddTooExpensiveHistory("study desk", Global.policy.studyDesk);
					switch (Global.pathChecker.rem)
					{
					case PathChecker.RoomExitMethod.ExitPoint:
						yield return StartCoroutine(nav.MoveToFixedDestination(root.door.exitPoint, _findAdjustedPoint: false, _waitCompletion: false, _faceInteract: true));
						break;
					case PathChecker.RoomExitMethod.ExitPointLargeRadius:
						yield return StartCoroutine(nav.MoveToFixedDestination(root.door.exitPoint, _findAdjustedPoint: false, _waitCompletion: true, _faceInteract: true));
						break;
					case PathChecker.RoomExitMethod.ExitExitPoint:
						yield return StartCoroutine(nav.MoveToFixedDestination(root.door.exitExitPoint, _findAdjustedPoint: false, _waitCompletion: false, _faceInteract: true));
						break;
					}
					root.RemoveAI(ai);
					// Two free-roam legs in a row move the guest away from the study.
					yield return StartCoroutine(nav.FreeRoam(_goAfterWork: false, _goAfterTrain: false, _bypassChecks: true));
					yield return StartCoroutine(nav.FreeRoam(_goAfterWork: false, _goAfterTrain: false, _bypassChecks: true));
				}
				// The coupon is consumed after either desk outcome, but only once the entry check
				// has passed.
				ai.DeleteCouponObj(ref ai.cad.freeStudy);
			}
			else if (!_p)
			{
				ai.aState = "Arcane study is too expensive.";
				ai.AddTooExpensiveHistory("arcane study", Global.policy.studyFee);
				if (GetComponent<AI_guest>().CheckLastBubble())
				{
					Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Angry, 1f, 3f);
				}
				ai.wantsStudy = false;
				Global.deskDirector.AddFurnitureRoomInt(currentInteractable, false);
				currentInteractable.posted = null;
				currentInteractable = null;
				switch (Global.pathChecker.rem)
				{
				case PathChecker.RoomExitMethod.ExitPoint:
					yield return StartCoroutine(nav.MoveToFixedDestination(root.door.exitPoint, _findAdjustedPoint: false, _waitCompletion: false, _faceInteract: true));
					break;
				case PathChecker.RoomExitMethod.ExitPointLargeRadius:
					yield return StartCoroutine(nav.MoveToFixedDestination(root.door.exitPoint, _findAdjustedPoint: false, _waitCompletion: true, _faceInteract: true));
					break;
				case PathChecker.RoomExitMethod.ExitExitPoint:
					yield return StartCoroutine(nav.MoveToFixedDestination(root.door.exitExitPoint, _findAdjustedPoint: false, _waitCompletion: false, _faceInteract: true));
					break;
				}
				root.RemoveAI(ai);
				yield return StartCoroutine(nav.FreeRoam(_goAfterWork: false, _goAfterTrain: false, _bypassChecks: true));
				yield return StartCoroutine(nav.FreeRoam(_goAfterWork: false, _goAfterTrain: false, _bypassChecks: true));
			}
		}
		SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
	}
}
