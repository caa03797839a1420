/*
 * Runs a researcher staff member's shifts at a research oven or a research barrel as coroutines.
 * Both follow the same shape: reserve a RoomInt from Global.deskDirector, walk to it, start the
 * device, then repeat work cycles at random work points until tiredness reaches a policy tolerance
 * or the staff member is fired. Each cycle adds 0.2 experience and one point of tiredness.
 * Afterwards the device is stopped, the interactable released, the character leaves through the
 * room door by the current exit method, and "Decide" is sent.
 */
using System.Collections;
using UnityEngine;

public class AI_Workshop : MonoBehaviour
{
	public bool isResearcher;
	public AnimationCurve rAbility;
	private AIController ai;
	private Navigate nav;
	private AI_staff staff;
	[HideInInspector]
	public RoomInt currentInteractable;
	[HideInInspector]
	public ResearchBarrel currentRB;
	[HideInInspector]
	public ResearchOven currentRO;
	[HideInInspector]
	public ResearchBarrel perpetualRB;
	[HideInInspector]
	public ResearchOven perpetualRO;

	private void Awake()
	{
		ai = GetComponent<AIController>();
		nav = GetComponent<Navigate>();
		staff = GetComponent<AI_staff>();
	}

	/// <summary>
	/// With _inRoom false the nearest oven anywhere is reserved and _r becomes its room; with
	/// _inRoom true a free oven is looked up inside _r.
	/// </summary>
	public IEnumerator ResearchOven(Room _r, bool _inRoom)
	{
		currentInteractable = null;
		if (!_inRoom)
		{
			if (Global.deskDirector.rw_oven.Count > 0)
			{
				currentInteractable = Global.deskDirector.FindNearestAvailableRoomInt(Global.deskDirector.rw_oven, base.transform);
				currentInteractable.posted = ai;
				_r = currentInteractable.GetComponent<Furniture>().root;
			}
		}
		if (_inRoom)
		{
			currentInteractable = Global.deskDirector.FindAvailableRoomIntInRoom(_r, Global.deskDirector.rw_oven);
		}
		// With no oven found the coroutine only sends "Decide".
		if ((bool)currentInteractable)
		{
			ai.aState = "Moving to research oven.";
			_r.AddAI(ai);
			yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.standPoint, _findAdjustedPoint: true, _waitCompletion: false, _faceInteract: true));
			yield return new WaitForSeconds(1f);
			ResearchOven ro = currentInteractable.GetComponent<ResearchOven>();
			// The oven records its operator separately from the RoomInt reservation.
			ro.posted = ai;
			ro.Operate();
			ai.ShowExpression(FXPivot.Particle.research);
			ai.aState = "Researching recipes.";
			// Tiredness rises by 1 per cycle, so from 0 with a tolerance of 10 the loop runs 10
			// cycles and adds 2.0 experience; firing ends it after the current cycle.
			while (ai.tiredness < Global.policy.maidenTolerance && !ai.fired)
			{
				yield return new WaitForSeconds(1f);
				// Random.Range with ints excludes the maximum, so any workPoint index can be
				// chosen.
				int rand = Random.Range(0, ro.workPoint.Length);
				yield return StartCoroutine(nav.MoveToFixedDestination(ro.workPoint[rand], _findAdjustedPoint: true, _waitCompletion: false, _faceInteract: true));
				ai.anim.SetBool("ResearchOven", true);
				yield return new WaitForSeconds(3f);
				ai.anim.SetBool("ResearchOven", false);
				staff.AddExp(0.2f);
				ai.tiredness++;
				yield return null;
			}
			ai.StopExpression(FXPivot.Particle.research);
			ro.StopOven();
			// The reservation is released before the walk out, so another researcher can claim the
			// oven meanwhile.
			currentInteractable.Leave();
			currentInteractable = null;
			ai.aState = "Leaving research workshop.";
			// Both ExitPoint methods walk to the door's exitPoint, differing only in waiting for
			// completion; ExitExitPoint uses exitExitPoint instead.
			switch (Global.pathChecker.rem)
			{
			case PathChecker.RoomExitMethod.ExitPoint:
				yield return StartCoroutine(nav.MoveToFixedDestination(_r.door.exitPoint, _findAdjustedPoint: false, _waitCompletion: false, _faceInteract: true));
				break;
			case PathChecker.RoomExitMethod.ExitPointLargeRadius:
				yield return StartCoroutine(nav.MoveToFixedDestination(_r.door.exitPoint, _findAdjustedPoint: false, _waitCompletion: true, _faceInteract: true));
				break;
			case PathChecker.RoomExitMethod.ExitExitPoint:
				yield return StartCoroutine(nav.MoveToFixedDestination(_r.door.exitExitPoint, _findAdjustedPoint: false, _waitCompletion: false, _faceInteract: true));
				break;
			}
			_r.RemoveAI(ai);
		}
		SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Same flow as ResearchOven, but with barrels, bartenderTolerance as the limit and a 6-second
	/// work animation.
	/// </summary>
	public IEnumerator ResearchBarrel(Room _r = null, bool _inRoom = false)
	{
		currentInteractable = null;
		if (!_inRoom)
		{
			if (Global.deskDirector.rw_barrel.Count > 0)
			{
				currentInteractable = Global.deskDirector.FindNearestAvailableRoomInt(Global.deskDirector.rw_barrel, base.transform);
				currentInteractable.posted = ai;
				_r = currentInteractable.GetComponent<Furniture>().root;
			}
		}
		if (_inRoom)
		{
			currentInteractable = Global.deskDirector.FindAvailableRoomIntInRoom(_r, Global.deskDirector.rw_barrel);
		}
		if ((bool)currentInteractable)
		{
			ai.aState = "Moving to research barrel.";
			_r.AddAI(ai);
			yield return StartCoroutine(nav.MoveToFixedDestination(currentInteractable.standPoint, _findAdjustedPoint: true, _waitCompletion: false, _faceInteract: true));
			yield return new WaitForSeconds(1f);
			ResearchBarrel rb = currentInteractable.GetComponent<ResearchBarrel>();
			rb.posted = ai;
			rb.Operate();
			ai.ShowExpression(FXPivot.Particle.research);
			ai.aState = "Working on improving mead quality.";
			while (ai.tiredness < Global.policy.bartenderTolerance && !ai.fired)
			{
				yield return new WaitForSeconds(1f);
				int rand = Random.Range(0, rb.workPoint.Length);
				yield return StartCoroutine(nav.MoveToFixedDestination(rb.workPoint[rand], _findAdjustedPoint: true, _waitCompletion: false, _faceInteract: true));
				// Picks one of three animation variants (0 to 2); the one-frame yield separates
				// setting the variant from starting the animation.
				int randAnim = Random.Range(0, 3);
				ai.anim.SetInteger("ResearchAnim", randAnim);
				yield return null;
				ai.anim.SetBool("ResearchBarrel", true);
				yield return new WaitForSeconds(6f);
				ai.anim.SetBool("ResearchBarrel", false);
				staff.AddExp(0.2f);
				ai.tiredness++;
				yield return null;
			}
			ai.StopExpression(FXPivot.Particle.research);
			rb.StopBarrel();
			// Unlike the oven path, the barrel's own operator field is cleared here as well.
			rb.posted = null;
			currentInteractable.Leave();
			currentInteractable = null;
			ai.aState = "Leaving research workshop.";
			switch (Global.pathChecker.rem)
			{
			case PathChecker.RoomExitMethod.ExitPoint:
				yield return StartCoroutine(nav.MoveToFixedDestination(_r.door.exitPoint, _findAdjustedPoint: false, _waitCompletion: false, _faceInteract: true));
				break;
			case PathChecker.RoomExitMethod.ExitPointLargeRadius:
				yield return StartCoroutine(nav.MoveToFixedDestination(_r.door.exitPoint, _findAdjustedPoint: false, _waitCompletion: true, _faceInteract: true));
				break;
			case PathChecker.RoomExitMethod.ExitExitPoint:
				yield return StartCoroutine(nav.MoveToFixedDestination(_r.door.exitExitPoint, _findAdjustedPoint: false, _waitCompletion: false, _faceInteract: true));
				break;
			}
			// Leaves the room's occupant list only after reaching the exit.
			_r.RemoveAI(ai);
		}
		SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
	}
}
