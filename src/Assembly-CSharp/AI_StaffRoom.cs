/*
 * Runs a staff member's visits to a staff-room couch and to a training cubicle as Unity
 * coroutines. Each visit reserves a RoomInt from Global.deskDirector (the nearest one anywhere, or
 * a free one inside a given room), walks there through Navigate, plays a timed routine, then
 * releases the interactable and sends "Decide" so the character picks its next action. Resting
 * drains tiredness and applies a policy-based happiness change, while training counts down
 * trainingRemaining and grants the chosen perk. OnPickedUp aborts whatever coroutine is running
 * and frees the couch reservation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AI_StaffRoom : MonoBehaviour
{
	private AIController ai;
	private Navigate nav;
	[HideInInspector]
	public RoomInt currentInteractable;
	[HideInInspector]
	public Room currentStaffRoom;
	[HideInInspector]
	public RoomInt currentTrainingInteractable;
	[HideInInspector]
	public Room currentTrainingRoom;

	/// <summary>
	/// Base tiredness drained per second, added to the couch's own recoveryAdd.
	/// </summary>
	private float recoverySpeed = 2f;

	private void Awake()
	{
		ai = GetComponent<AIController>();
		nav = GetComponent<Navigate>();
	}

	/// <summary>
	/// StopAllCoroutines halts every coroutine started on this component, so a rest cut short never
	/// reaches its own Leave call and the reservation is released here instead.
	/// </summary>
	public void OnPickedUp()
	{
		StopAllCoroutines();
		CleanUpRelated();
	}

	private void CleanUpRelated()
	{
		if (currentInteractable != null)
		{
			currentInteractable.posted = null;
		}
		ai.StopExpression(FXPivot.Particle.heal);
	}

	/// <summary>
	/// With _inRoom false the nearest couch anywhere is reserved and _tsr is replaced by that
	/// couch's room; with _inRoom true a free couch is looked up inside _tsr.
	/// </summary>
	public IEnumerator RestAtStaffRoom(Room _tsr = null, bool _inRoom = false)
	{
		currentInteractable = null;
		if (!_inRoom)
		{
			if (Global.deskDirector.sr_Couch.Count > 0)
			{
				currentInteractable = Global.deskDirector.FindNearestAvailableRoomInt(Global.deskDirector.sr_Couch, base.transform);
				currentInteractable.posted = ai;
				_tsr = currentInteractable.GetComponent<Furniture>().root;
			}
		}
		if (_inRoom)
		{
			currentInteractable = Global.deskDirector.FindAvailableRoomIntInRoom(_tsr, Global.deskDirector.sr_Couch);
		}
		// If no couch was found nothing is reserved and the character just re-decides.
		if ((bool)currentInteractable)
		{
			_tsr.AddAI(ai);
			currentStaffRoom = _tsr;
			ai.aState = "Moving to a couch.";
			yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.standPoint, _findAdjustedPoint: true, _waitCompletion: false, _faceInteract: true));
			ai.anim.SetBool("Sit", true);
			yield return new WaitForSeconds(1f);
			AI_staff staff = GetComponent<AI_staff>();
			// staffRef picks which policy tolerance applies; any other value leaves num at 0.
			float num = 0f;
			switch (staff.staffRef)
			{
			case 0:
				num = Global.policy.maidenTolerance;
				break;
			case 1:
				num = Global.policy.bartenderTolerance;
				break;
			case 2:
				num = Global.policy.handymanTolerance;
				break;
			case 3:
				num = Global.policy.receptionistTolerance;
				break;
			}
			// The curve maps the tolerance setting to a happiness change, scaled by difficulty:
			// e.g. a curve result of 5 with a buff of 1.2 gives 6, and -4 with a penalty of 1.5
			// gives -6; exactly 0 is left unscaled.
			num = Global.staff.toleranceBaseCurve.Evaluate(num);
			if (num > 0f)
			{
				num *= Global.difficulty.toleranceBuff[Global.currentDifficulty];
			}
			else if (num < 0f)
			{
				num *= Global.difficulty.tolerancePenalty[Global.currentDifficulty];
			}
			History history = new History();
			history.refNum = 7;
			history.type = History.Type.GeneralStaffResponse;
			history.info = new string[1]
			{
				num.ToString("F0")
			};
			// Non-negative changes record history entry 7 and negative ones entry 8, with the
			// rounded value as its text.
			if (num >= 0f)
			{
				history.refNum = 7;
			}
			else if (num < 0f)
			{
				history.refNum = 8;
			}
			ai.AddHistory(history);
			ai.AddHappiness(num);
			yield return new WaitForSeconds(1f);
			ai.aState = "Resting at a couch.";
			// Start of rest, used below to enforce a minimum rest time.
			float time = Time.timeSinceLevelLoad;
			ai.ShowExpression(FXPivot.Particle.heal);
			// Tiredness falls by (recoverySpeed + recoveryAdd) per second: from 30 with
			// recoveryAdd 1 it takes 10 seconds. A fired character's tiredness is zeroed so the
			// loop ends on the next check.
			while (ai.tiredness > 0f)
			{
				ai.tiredness -= Time.deltaTime * (recoverySpeed + currentInteractable.recoveryAdd);
				if (ai.fired)
				{
					ai.tiredness = 0f;
				}
				yield return null;
			}
			ai.tiredness = 0f;
			ai.StopExpression(FXPivot.Particle.heal);
			// Rest lasts at least 20 seconds from its start: after the 10-second drain above the
			// character sits 10 more; fired characters skip this wait.
			if (!ai.fired && Time.timeSinceLevelLoad - time < 20f)
			{
				float num2 = Time.timeSinceLevelLoad - time;
				yield return new WaitForSeconds(20f - num2);
			}
			// The 3 seconds let the stand-up animation play before the couch is released.
			ai.anim.SetBool("Sit", false);
			yield return new WaitForSeconds(3f);
			ai.aState = "Leaving staff room.";
			currentInteractable.Leave();
			currentInteractable = null;
			currentStaffRoom = null;
			SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Same drain loop as in RestAtStaffRoom, with the heal effect around it; it relies on
	/// currentInteractable being set.
	/// </summary>
	private IEnumerator Recover()
	{
		ai.ShowExpression(FXPivot.Particle.heal);
		while (ai.tiredness > 0f)
		{
			ai.tiredness -= Time.deltaTime * (recoverySpeed + currentInteractable.recoveryAdd);
			if (ai.fired)
			{
				ai.tiredness = 0f;
			}
			yield return null;
		}
		ai.StopExpression(FXPivot.Particle.heal);
	}

	/// <summary>
	/// Reserves a cubicle the same way RestAtStaffRoom reserves a couch.
	/// </summary>
	public IEnumerator TrainAtTrainingRoom(Room _tsr, bool _inRoom)
	{
		currentTrainingInteractable = null;
		if (!_inRoom)
		{
			if (Global.deskDirector.st_Cubicle.Count > 0)
			{
				currentTrainingInteractable = Global.deskDirector.FindNearestAvailableRoomInt(Global.deskDirector.st_Cubicle, base.transform);
				currentTrainingInteractable.posted = ai;
				_tsr = currentTrainingInteractable.GetComponent<Furniture>().root;
			}
		}
		if (_inRoom)
		{
			currentTrainingInteractable = Global.deskDirector.FindAvailableRoomIntInRoom(_tsr, Global.deskDirector.st_Cubicle);
		}
		if ((bool)currentTrainingInteractable)
		{
			_tsr.AddAI(ai);
			currentTrainingRoom = _tsr;
			ai.aState = "Moving to training room.";
			yield return StartCoroutine(nav.MoveToFixedDestination(currentTrainingInteractable.entryPoint, _findAdjustedPoint: true, _waitCompletion: false, _faceInteract: true));
			// The nav.suc component is off and root motion on while the character slides onto the
			// seat; both are restored just before leaving.
			ai.nav.suc.enabled = false;
			ai.anim.applyRootMotion = true;
			ai.anim.SetBool("SitAtStudy", true);
			yield return new WaitForSeconds(1f);
			yield return StartCoroutine(nav.LerpTo(currentTrainingInteractable.sitPoint.position, currentTrainingInteractable.sitPoint.rotation, 1f));
			AI_staff staff = GetComponent<AI_staff>();
			QuickMsg msg = new QuickMsg();
			msg.textContent = ai.aName + "(" + Global.staff.staffText[staff.staffRef] + ") is training: " + Global.staff.staffPerkData.perkString[staff.perkToTrain] + "(" + Global.staff.staffPerkData.perks[staff.perkToTrain].trainTime.ToString("F0") + "s)";
			msg.colorRef = 1;
			Global.quickMsgController.AddMsg(msg);
			ai.aState = "Training...";
			currentTrainingInteractable.GetComponent<TrainingCubicle>().SetDecal(staff.perkToTrain);
			float time = Time.timeSinceLevelLoad;
			// Counts down one unit per real second, checking for firing after each tick.
			while (staff.trainingRemaining > 0f)
			{
				yield return new WaitForSeconds(1f);
				staff.trainingRemaining -= 1f;
				if (ai.fired)
				{
					// Firing ends the coroutine here, so no perk is granted and none of the steps
					// below run.
					yield break;
				}
			}
			// e.g. trainingRemaining 12.5 reaches -0.5 after 13 ticks and passes this check.
			if (staff.trainingRemaining <= 0f)
			{
				staff.perks[staff.perkToTrain] = true;
				staff.trainForPerk = false;
				if (Global.aiQuickPanel.currentStaff == ai)
				{
					Global.aiQuickPanel.TrainingCompleteUpdateFromAIS();
				}
				QuickMsg msg3 = new QuickMsg();
				msg3.textContent = ai.aName + "(" + Global.staff.staffText[staff.staffRef] + ") learned new perk: " + Global.staff.staffPerkData.perkString[staff.perkToTrain];
				msg3.colorRef = 1;
				Global.quickMsgController.AddMsg(msg3);
			}
			// Same 20-second minimum as resting, measured from the start of training.
			if (!ai.fired && Time.timeSinceLevelLoad - time < 20f)
			{
				float num = Time.timeSinceLevelLoad - time;
				yield return new WaitForSeconds(20f - num);
			}
			currentTrainingInteractable.GetComponent<TrainingCubicle>().HideDecal();
			ai.anim.SetBool("SitAtStudy", false);
			yield return new WaitForSeconds(3f);
			ai.anim.applyRootMotion = false;
			ai.nav.suc.enabled = true;
			ai.aState = "Leaving training room.";
			currentTrainingInteractable.Leave();
			currentTrainingInteractable = null;
			currentTrainingRoom = null;
		}
		// Runs on both paths, including when no cubicle was found.
		ai.SetSpeedBasedOnPerk();
		SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Picks a random unreserved RoomInt among the room's furniture and reserves it, yielding one
	/// frame before and after.
	/// </summary>
	public IEnumerator FindInteractable(Room _current)
	{
		List<RoomInt> list = new List<RoomInt>();
		for (int i = 0; i < _current.roomFurniture.Count; i++)
		{
			RoomInt component = _current.roomFurniture[i].GetComponent<RoomInt>();
			if (component != null && !component.posted)
			{
				list.Add(component);
			}
		}
		// Random.Range with ints excludes the maximum, so the index is 0 to Count-1.
		int index = UnityEngine.Random.Range(0, list.Count);
		yield return null;
		currentInteractable = list[index];
		currentInteractable.posted = ai;
		list.Clear();
		yield return null;
	}

	/// <summary>
	/// True when at least one furniture piece in the room has an unreserved RoomInt.
	/// </summary>
	private bool HaveInteractable(Room _current)
	{
		bool result = false;
		int num = 0;
		for (int i = 0; i < _current.roomFurniture.Count; i++)
		{
			RoomInt component = _current.roomFurniture[i].GetComponent<RoomInt>();
			if (component != null && !component.posted)
			{
				num++;
			}
		}
		if (num > 0)
		{
			result = true;
		}
		return result;
	}
}
