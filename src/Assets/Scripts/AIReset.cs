/*
 * Rebuilds AI characters by swapping each one for a fresh instance of its prefab and carrying its
 * state across. Reset only queues a character. LateUpdate runs after every Update, passes each
 * live queued entry to ResetLate and then empties the queue. ResetLate branches on the
 * controller's type (guest, staff, enemy or champion): it deactivates the old object, instantiates
 * the matching prefab at the same position and rotation, and copies data through TransferData and
 * TransferStaffData. It then swaps the new instance into the matching Global list and restarts its
 * decision-making. ResetByPickUp does the staff rebuild at once and leaves the new instance held
 * by a pick-up.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIReset : MonoBehaviour
{
	/// <summary>
	/// Characters waiting to be rebuilt. Reset fills it and LateUpdate empties it each frame;
	/// duplicates are not filtered, so a character added twice in one frame reaches ResetLate
	/// twice.
	/// </summary>
	public List<AIController> aiList = new List<AIController>();

	private void Awake()
	{
		Global.aiReset = this;
	}

	private void LateUpdate()
	{
		if (aiList.Count > 0)
		{
			for (int i = 0; i < aiList.Count; i++)
			{
				// Unity's overloaded == makes a destroyed object compare equal to null, so entries
				// destroyed after being queued are skipped here.
				if (aiList[i] != null)
				{
					ResetLate(aiList[i]);
				}
			}
			aiList.Clear();
		}
	}

	/// <summary>
	/// Only defers the work, so callers can ask for a reset in the middle of their own Update
	/// without the object vanishing under them.
	/// </summary>
	public void Reset(AIController ai)
	{
		aiList.Add(ai);
	}

	/// <summary>
	/// The type checks below are separate ifs rather than else-ifs, but each one compares the same
	/// type field, so only one branch runs.
	/// </summary>
	public void ResetLate(AIController ai)
	{
		if (ai == null)
		{
			Debug.Log("Error: Resetting AI is null");
		}
		else if (ai != null)
		{
			ai.gameObject.SetActive(false);
			if (ai.type == AIController.Type.Guest)
			{
				AI_guest oldGuest = ai.GetComponent<AI_guest>();
				oldGuest.gameObject.SetActive(false);
				// The old controller leaves guestList before anything else; the new one is added
				// only after its data is copied.
				Global.guest.guestList.Remove(ai);
				GameObject guestObject = Object.Instantiate(Global.guest.guestObj[oldGuest.guestRef], ai.transform.position, ai.transform.rotation);
				// The replacement gets the old renderer's material, so a guest whose material was
				// changed keeps the same look.
				guestObject.GetComponent<AI_guest>().r.sharedMaterial = oldGuest.r.sharedMaterial;
				AIController newGuestAI = guestObject.GetComponent<AIController>();
				TransferData(newGuestAI, ai);
				// For mages and wizards, ForceRetrieve is called on FXI, which belongs to the old
				// AI_Study component.
				if (oldGuest.aiClass == AI_guest.AIClass.mage || oldGuest.aiClass == AI_guest.AIClass.wizard)
				{
					AI_Study study = ai.GetComponent<AI_Study>();
					if (study.FXI != null)
					{
						study.FXI.ForceRetrieve();
					}
				}
				// Bards carry contract terms and performance timing on two components, so both
				// AI_Maestro and AI_guest fields are copied.
				if (oldGuest.aiClass == AI_guest.AIClass.bard)
				{
					AI_Maestro newMaestro = newGuestAI.GetComponent<AI_Maestro>();
					AI_Maestro oldMaestro = ai.GetComponent<AI_Maestro>();
					newMaestro.mName = oldMaestro.mName;
					newMaestro.contract = oldMaestro.contract;
					newMaestro.contractAmount = oldMaestro.contractAmount;
					newMaestro.contractCommenceTime = oldMaestro.contractCommenceTime;
					newMaestro.contracted = oldMaestro.contracted;
					newMaestro.contractMonth = oldMaestro.contractMonth;
					newMaestro.expenseAmount = oldMaestro.expenseAmount;
					newMaestro.remaining = oldMaestro.remaining;
					AI_guest newBard = guestObject.GetComponent<AI_guest>();
					newBard.canBeContracted = oldGuest.canBeContracted;
					newBard.maestroBeginTime = oldGuest.maestroBeginTime;
					newBard.maestroDuration = oldGuest.maestroDuration;
					newBard.havePerformed = oldGuest.havePerformed;
				}
				Global.guest.guestList.Add(newGuestAI);
				// The bag record is handed over according to its state. OnGuest: the activeBaggage
				// entry owned by the old controller is given the new owner, its shelf is cleared
				// and a bag of the same type is spawned on the new guest. Stored or
				// StoredWithoutShelf: only the owner and link are moved. PickedUp: SpawnBaggage is
				// called with no record search. In both loops, break stops after the first match,
				// so at most one bag moves.
				if (oldGuest.aiBaggage != null)
				{
					AI_guest newGuest = newGuestAI.GetComponent<AI_guest>();
					if (oldGuest.aiBaggage.state == BaggageClass.StoredState.OnGuest)
					{
						foreach (BaggageClass baggage in Global.baggageController.activeBaggage)
						{
							if (baggage._owner == ai)
							{
								baggage._owner = newGuestAI;
								newGuest.aiBaggage = baggage;
								baggage.shelf = null;
								newGuest.SpawnBaggage(oldGuest.aiBaggage.type, false);
								break;
							}
						}
					}
					if (oldGuest.aiBaggage.state == BaggageClass.StoredState.Stored || oldGuest.aiBaggage.state == BaggageClass.StoredState.StoredWithoutShelf)
					{
						foreach (BaggageClass baggage in Global.baggageController.storedBaggage)
						{
							if (baggage._owner == ai)
							{
								baggage._owner = newGuestAI;
								newGuest.aiBaggage = baggage;
								break;
							}
						}
					}
					if (oldGuest.aiBaggage.state == BaggageClass.StoredState.PickedUp)
					{
						newGuest.SpawnBaggage(oldGuest.aiBaggage.type, false);
					}
				}
				// The flee flag is carried over by hand because TransferData does not copy it;
				// fleeing guests resume with Flee instead of Decide.
				if (!ai.flee)
				{
					guestObject.GetComponent<AI_guest>().Decide();
				}
				else if (ai.flee)
				{
					newGuestAI.flee = true;
					guestObject.GetComponent<AI_guest>().Flee();
				}
				// The navigation target object is destroyed together with the old character.
				if (ai.GetComponent<Navigate>().vectorTarget != null)
				{
					Object.Destroy(ai.GetComponent<Navigate>().vectorTarget.gameObject);
				}
				Object.Destroy(ai.gameObject);
			}
			if (ai.type == AIController.Type.Staff)
			{
				ai.gameObject.SetActive(false);
				AI_staff oldStaff = ai.GetComponent<AI_staff>();
				Global.staff.staffList.Remove(ai);
				GameObject staffObject = Object.Instantiate(Global.staff.staffObj[oldStaff.staffRef], ai.transform.position, ai.transform.rotation);
				// The new staff instance gets the "Existed" animator flag set to true.
				staffObject.GetComponent<Animator>().SetBool("Existed", value: true);
				AIController newStaffAI = staffObject.GetComponent<AIController>();
				TransferData(newStaffAI, ai);
				AI_staff newStaff = staffObject.GetComponent<AI_staff>();
				// TransferStaffData also copies the fired flag, which the staffList check below
				// depends on.
				TransferStaffData(newStaff, oldStaff, newStaffAI, ai);
				// A staffRef of 0 means the character has an AI_maiden component; its state is
				// handled here and again below, where the current food goes back into the delivery
				// queue and the dish object is destroyed.
				if (newStaff.staffRef == 0)
				{
					ai.GetComponent<AI_maiden>().OnForceReset();
				}
				// Fired staff are rebuilt but not put back into staffList.
				if (!newStaffAI.fired)
				{
					Global.staff.staffList.Add(newStaffAI);
				}
				// The quick panel is repointed so that it does not keep the destroyed controller.
				if (Global.aiQuickPanel.currentStaff == ai)
				{
					Global.aiQuickPanel.currentStaff = newStaffAI;
				}
				// Speed is recomputed only after TransferStaffData has copied the perks; called
				// earlier, it would read the prefab's default perks.
				newStaffAI.SetSpeedBasedOnPerk();
				// SendMessage calls Decide on whichever component of the new object defines it.
				staffObject.SendMessage("Decide");
				if (oldStaff.staffRef == 0)
				{
					if (oldStaff.GetComponent<AI_maiden>().currentFood != null)
					{
						Global.foodOrderQueue.deliveryQueue.Add(oldStaff.GetComponent<AI_maiden>().currentFood);
					}
					if (oldStaff.GetComponent<AI_maiden>().currentDish != null)
					{
						Object.Destroy(oldStaff.GetComponent<AI_maiden>().currentDish);
					}
				}
				if (ai.GetComponent<Navigate>().vectorTarget != null)
				{
					Object.Destroy(ai.GetComponent<Navigate>().vectorTarget.gameObject);
				}
				Object.Destroy(ai.gameObject);
			}
			// Enemies carry no state across. The new instance, taken from enemyRef, replaces the
			// old one in enemyList and starts through StartForReset.
			if (ai.type == AIController.Type.Enemy)
			{
				AI_Enemy oldEnemy = ai.GetComponent<AI_Enemy>();
				ai.gameObject.SetActive(false);
				GameObject enemyObject = Object.Instantiate(Global.enemyManager.enemyObj[oldEnemy.enemyRef], ai.transform.position, ai.transform.rotation);
				if (Global.enemyManager.enemyList.Contains(oldEnemy))
				{
					Global.enemyManager.enemyList.Remove(oldEnemy);
				}
				AI_Enemy newEnemy = enemyObject.GetComponent<AI_Enemy>();
				Global.enemyManager.enemyList.Add(newEnemy);
				newEnemy.StartForReset();
			}
			if (ai.type == AIController.Type.Champion)
			{
				AI_Champion oldChampion = ai.GetComponent<AI_Champion>();
				ai.gameObject.SetActive(false);
				// The champion prefab is picked by casting champType to an array index.
				GameObject championObject = Object.Instantiate(Global.championManager.championObj[(int)oldChampion.cp.champType], ai.transform.position, ai.transform.rotation);
				AI_Champion newChampion = championObject.GetComponent<AI_Champion>();
				championObject.GetComponent<AIController>().aName = ai.aName;
				newChampion.hp = oldChampion.hp;
				newChampion.hpMax = oldChampion.hpMax;
				newChampion.mp = oldChampion.mp;
				newChampion.mpMax = oldChampion.mpMax;
				newChampion.ap = oldChampion.ap;
				newChampion.dp = oldChampion.dp;
				// Both champions share the same cp object, and its ap field is repointed at the
				// new champion.
				newChampion.cp = oldChampion.cp;
				oldChampion.cp.ap = newChampion;
				// Copies over the old array's length, so the new champion's skills array must be
				// at least as long.
				for (int i = 0; i < oldChampion.skills.Length; i++)
				{
					newChampion.skills[i] = oldChampion.skills[i];
				}
				// The room, bed and stay flag carry over only when the room exists and is not
				// relocating; otherwise the new champion keeps the prefab defaults.
				if (oldChampion.champRoom != null && !oldChampion.champRoom.relocating)
				{
					newChampion.champRoom = oldChampion.champRoom;
					newChampion.roomBed = oldChampion.roomBed;
					newChampion.stayedInRoom = oldChampion.stayedInRoom;
				}
				// The ib link moves only if it points back at the old controller, so a link
				// already handed to another character is left alone.
				if (ai.ib != null && ai.ib.aic != null && ai.ib.aic == ai)
				{
					championObject.GetComponent<AIController>().ib = ai.ib;
					ai.ib.aic = championObject.GetComponent<AIController>();
				}
				if (Global.championManager.championList.Contains(oldChampion))
				{
					// Replacing by index keeps the champion's position in championList.
					int index = Global.championManager.championList.IndexOf(oldChampion);
					Global.championManager.championList[index] = newChampion;
				}
				newChampion.Decide();
				Object.Destroy(ai.gameObject);
			}
		}
	}

	/// <summary>
	/// Staff-only rebuild that runs immediately instead of waiting for LateUpdate. It copies a
	/// smaller set of controller fields than TransferData, adds history straight to the list rather
	/// than through AddHistory, re-adds to staffList whatever the fired flag is, and ends with the
	/// new instance inside PickUp, with firstPickUp cleared beforehand.
	/// </summary>
	public void ResetByPickUp(AIController ai)
	{
		ai.gameObject.SetActive(false);
		AI_staff component = ai.GetComponent<AI_staff>();
		Global.staff.staffList.Remove(ai);
		GameObject gameObject = Object.Instantiate(Global.staff.staffObj[component.staffRef], ai.transform.position, ai.transform.rotation);
		gameObject.GetComponent<Animator>().SetBool("Existed", value: true);
		AIController component2 = gameObject.GetComponent<AIController>();
		component2.aName = ai.aName;
		component2.aAbility = ai.aAbility;
		component2.aInfo = ai.aInfo;
		component2.aPotential = ai.aPotential;
		component2.aWage = ai.aWage;
		component2.happiness = ai.happiness;
		component2.tiredness = ai.tiredness;
		for (int i = 0; i < ai.history.Count; i++)
		{
			component2.history.Add(ai.history[i]);
		}
		AI_staff component3 = gameObject.GetComponent<AI_staff>();
		TransferStaffData(component3, component, component2, ai);
		Global.staff.staffList.Add(component2);
		component2.firstPickUp = false;
		component2.PickUp();
		if (ai.GetComponent<Navigate>().vectorTarget != null)
		{
			Object.Destroy(ai.GetComponent<Navigate>().vectorTarget.gameObject);
		}
		Object.Destroy(ai.gameObject);
	}

	/// <summary>
	/// Copies needs, moods, identity and spending from ai to aic. A guest that both wants a room
	/// and already has one booked arrives with wantsRoom false: wantsRoom true and bookedRoom true
	/// give false and true.
	/// </summary>
	private void TransferData(AIController aic, AIController ai)
	{
		aic.wantsRoom = ai.wantsRoom;
		aic.bookedRoom = ai.bookedRoom;
		aic.wantsSharedRoom = ai.wantsSharedRoom;
		if (aic.wantsRoom && aic.bookedRoom)
		{
			aic.wantsRoom = false;
		}
		aic.wantsBuy = ai.wantsBuy;
		aic.wantsDrink = ai.wantsDrink;
		aic.wantsFight = ai.wantsFight;
		aic.wantsFood = ai.wantsFood;
		aic.wantsGamble = ai.wantsGamble;
		aic.wantsRestroom = ai.wantsRestroom;
		aic.wantsSell = ai.wantsSell;
		aic.wantsSpa = ai.wantsSpa;
		aic.wantsStudy = ai.wantsStudy;
		aic.wantsRange = ai.wantsRange;
		aic.wantsWorkout = ai.wantsWorkout;
		aic.happiness = ai.happiness;
		aic.tiredness = ai.tiredness;
		aic.bladder = ai.bladder;
		aic.patience = ai.patience;
		aic.fireBlessed = ai.fireBlessed;
		aic.musicBlessed = ai.musicBlessed;
		aic.totalMusicHappiness = ai.totalMusicHappiness;
		aic.totalGoldSpent = ai.totalGoldSpent;
		aic.aName = ai.aName;
		aic.aAbility = ai.aAbility;
		aic.aInfo = ai.aInfo;
		aic.aPotential = ai.aPotential;
		aic.aWage = ai.aWage;
		for (int i = 0; i < ai.history.Count; i++)
		{
			aic.AddHistory(ai.history[i]);
		}
		// worldPositionStays false keeps the coupon's local offset, so it sits in the new right
		// hand the same way it sat in the old one.
		if (ai.couponInHand != null)
		{
			aic.couponInHand = ai.couponInHand;
			ai.couponInHand.transform.SetParent(aic.rHandRef, worldPositionStays: false);
		}
	}

	/// <summary>
	/// Copies staff progress, perks, raise state and portrait indices from ais to s, plus the fired
	/// flag onto the new controller.
	/// </summary>
	private void TransferStaffData(AI_staff s, AI_staff ais, AIController aic, AIController ai)
	{
		aic.fired = ai.fired;
		s.level = ais.level;
		s.exp = ais.exp;
		s.haveAreaToCover = ais.haveAreaToCover;
		s.coverArea = ais.coverArea;
		s.coverAreaRef = ais.coverAreaRef;
		s.p_bartend = ais.p_bartend;
		s.p_improveMead = ais.p_improveMead;
		s.p_gdServe = ais.p_gdServe;
		s.p_clean = ais.p_clean;
		s.p_repair = ais.p_repair;
		s.p_water = ais.p_water;
		s.p_table = ais.p_table;
		s.p_cook = ais.p_cook;
		s.p_research = ais.p_research;
		s.p_reception = ais.p_reception;
		s.p_shop = ais.p_shop;
		s.p_info = ais.p_info;
		s.requestedForRaise = ais.requestedForRaise;
		s.receivedRaise = ais.receivedRaise;
		s.raiseAmount = ais.raiseAmount;
		// Coroutines stop when their object is deactivated, so a pending raise mail is repointed
		// at the new controller and MonthWaitCo is restarted on the new component with the copied
		// remaining time.
		if (ais.requestedForRaise && ais.myMail != null)
		{
			s.myMail = ais.myMail;
			s.myMail.targetAI = aic;
			s.remainingTime = ais.remainingTime;
			s.StartCoroutine("MonthWaitCo");
		}
		// Loops over the new perks array's length, so the old array must be at least as long.
		for (int i = 0; i < s.perks.Length; i++)
		{
			s.perks[i] = ais.perks[i];
		}
		s.trainForPerk = ais.trainForPerk;
		s.perkToTrain = ais.perkToTrain;
		s.trainingRemaining = ais.trainingRemaining;
		s.baseImg = ais.baseImg;
		s.eyeImg = ais.eyeImg;
		s.bodyImg = ais.bodyImg;
		s.isMale = ais.isMale;
		s.mouthImg = ais.mouthImg;
		s.hairImg = ais.hairImg;
		s.browImg = ais.browImg;
		s.fAddImg = ais.fAddImg;
		s.accImg = ais.accImg;
		s.noseImg = ais.noseImg;
	}
}
