/*
 * Runs a guest's table visit as one coroutine: claim the nearest free table and one of its two
 * seats, sit, decide whether the food fee is acceptable, then queue for a maiden. The coroutine
 * pauses on the waiting and waitingForFood flags, which only MaidenHere and MaidenHereWithFood
 * clear; those calls also supply the maiden used for ordering, the tip perk and the failure
 * message. Afterwards it charges gold, adds happiness and history, hands the table back to the
 * desk director's pool and asks the guest to Decide again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class AI_Dine : MonoBehaviour {

	AIController ai;
	Navigate nav;
	Look look;
	[HideInInspector]
	public Table cTable;
	public AudioClip eatingSound;

	[HideInInspector]
	public AIController maiden;

	bool waiting = false;
	bool waitingForFood =false;

	int fChoice = -1;
	/// <summary>
	/// When not -1 this recipe index replaces the random choice from the guest's recipe list.
	/// </summary>
	public int overrideFoodChoice = -1;

	void Awake()
	{
		ai = GetComponent<AIController>();
		nav=GetComponent<Navigate>();
		look=GetComponent<Look>();
	}

	/// <summary>
	/// If no table is available it only logs, then clears wantsFood and calls Decide like the other
	/// paths.
	/// </summary>
	public IEnumerator VisitTable()
	{

		yield return null;
		Item tableItem = Global.deskDirector.FindNearestAvailableItem(Global.deskDirector.io_tableAvail);
		
		if (tableItem != null)
		{
			tableItem.Add(ai);
			Table table = tableItem.GetComponent<Table>();
			Global.aiQueue.HaveTable(ai);
		
			// Chooses seat 0 or 1; dominant records the seat so the plate and the posted slot can
			// be found later.
			int rand = Random.Range(0,2);
			table.posted[rand] = ai;
			table.dominant = rand;

			ai.aState="Moving to table for dining.";
			yield return StartCoroutine(nav.MoveToFixedDestination(table.standPoint[(int)rand], true,false,true));

			yield return null;
			ai.nav.suc.Resume();
			ai.anim.applyRootMotion=true;
			yield return null;
			ai.anim.SetBool("SitAtStudy", true);

			yield return new WaitForSeconds(1);

			yield return StartCoroutine(nav.LerpTo(table.sitPoint[(int)rand].position, table.sitPoint[(int)rand].rotation, 1));
			
			yield return new WaitForSeconds(1);

			// A refusal skips the order queue: the table goes straight back into the pool and the
			// guest roams twice.
			bool stay = ai.EvaluatePrice(WaitLeaveController.WaitType.kitchen, Global.policy.foodFee);

			if (stay)
			{
				ai.aState="Waiting for a maiden to take his order.";
				Global.foodOrderQueue.orderQueue.Add(tableItem);
				waiting = true;
				// Spins until a maiden calls MaidenHere, which also sets maiden, used by the
				// ordering steps below.
				while (waiting)
				{
					yield return null;
				}

				ai.aState="Ordering food.";
				StartCoroutine(look.LookAtTarget(maiden.headRef));
				yield return new WaitForSeconds(3);

				int foodChoice = 0;
				if (overrideFoodChoice != -1)
				{
					foodChoice = overrideFoodChoice;
				}else if (overrideFoodChoice == -1)
				{
					foodChoice = Global.guest.recipeArr[Random.Range(0, Global.guest.recipeArr.Length)];
				}

				//look for traded
				bool haveRecipe = false;
				bool consumeTraded = false;

				// A known recipe (level above 0) is always served; otherwise one traded portion is
				// consumed if any is in stock.
				if (Global.research.recipes[foodChoice].level > 0)
				{
					haveRecipe = true;
				}

				if (!haveRecipe)
				{
					if (Global.research.tradedAvail[foodChoice] > 0)
					{
						haveRecipe = true;
						consumeTraded = true;
					}
				}

				if (haveRecipe)
				{
					Global.bubble.AddBubble(foodChoice, transform, 30);
					if (consumeTraded)
					{
						Global.research.tradedAvail[foodChoice]--;
					}

					yield return new WaitForSeconds(3.5f);
					maiden.GetComponent<AI_maiden>().Ordered();
					ai.aState = "Ordered " + Global.research.recipes[foodChoice].rName;
					fChoice = foodChoice;

					StartCoroutine(look.StopLookAtTarget());

					Food food = new Food();
					food.orderer = this;
					food.table = table;
					food.type = foodChoice;
					Global.foodOrderQueue.deliveryQueue.Add(food);
					waitingForFood = true;
					while (waitingForFood)
					{
						yield return null;
					}

					StartCoroutine(look.LookAtTarget(maiden.headRef));

					bool payTip = false;
					if (maiden != null && maiden.ais.perks[4])
					{
						payTip = true;
					}
					yield return new WaitForSeconds(1);
					StartCoroutine(look.StopLookAtTarget());

					maiden = null;

					ai.aState = "Eating.";
					ai.anim.SetBool("Eat", true);
					yield return new WaitForSeconds(1);
					GetComponent<AudioSource>().PlayOneShot(eatingSound);
					yield return new WaitForSeconds(4);
					GetComponent<AudioSource>().PlayOneShot(eatingSound);
					yield return new WaitForSeconds(4);

					table.plate[table.dominant].StartCoroutine("EatCo");
					yield return new WaitForSeconds(2);
					ai.anim.SetBool("Eat", false);

					// Higher recipe levels add half the fee per level above 1, plus the recipe's
					// addCharge. Example: level 3, fee 20, addCharge 5 gives 20 + 5 = 25 extra, so
					// 45 gold, or 22 with the half-price discount after integer division.
					int additionalCharge = (int)((Global.research.recipes[fChoice].level - 1) * Global.policy.foodFee / 2f) + Global.research.recipes[fChoice].addCharge;

					if (!ai.cad.discountHalfPrice)
					{
						Global.money.AddGold(Global.policy.foodFee + additionalCharge, transform.position);
						ai.totalGoldSpent += Global.policy.foodFee + additionalCharge;
						Global.policy.thisMonth.food += Global.policy.foodFee;
					}else if (ai.cad.discountHalfPrice)
					{
						int reducedPrice = (Global.policy.foodFee + additionalCharge)/2;
						Global.money.AddGold(reducedPrice, transform.position);
						Global.policy.thisMonth.food += reducedPrice;
						ai.totalGoldSpent+= reducedPrice;
					}

					ai.AddHappiness(Global.levelHappiness.data.tableEatHappinessMultiplier *
						Global.research.recipes[foodChoice].level);
					ai.AddGuestPatience(Global.levelHappiness.data.tableEatPatience);
					yield return new WaitForSeconds(.5f);

					if (payTip)
					{
						// The tip is 5 gold plus 10% of the base fee, truncated: a fee of 20 gives
						// a tip of 7.
						int tip = (int)(Global.policy.foodFee * 0.1f);
						Global.money.AddTipGold(5 + tip, transform.position);
						Global.policy.thisMonth.food += 5 + tip;
						ai.totalGoldSpent += 5 + tip;
					}

					History hist = new History();
					hist.refNum = Global.research.recipes[foodChoice].level;
					hist.type = History.Type.FoodResponse;
					hist.info = new string[2];
					hist.info[0] = Global.research.recipes[foodChoice].rName;
					hist.info[1] = "+" + (Global.levelHappiness.data.tableEatHappinessMultiplier *
						Global.research.recipes[foodChoice].level).ToString();
					ai.AddHistory(hist);
					yield return new WaitForSeconds(.5f);

				}else if (Global.research.recipes[foodChoice].level == 0)
				{

					Global.bubble.AddBubble(foodChoice, transform, 30);
					yield return new WaitForSeconds(4f);
					Global.bubble.AddBubble(foodChoice, maiden.transform, 30, true);
					yield return new WaitForSeconds(3.5f);


					maiden.GetComponent<AI_maiden>().OrderFail(table);
					ai.aState="Wanted to eat " + Global.research.recipes[foodChoice].rName + " which is not available.";

					StartCoroutine(look.StopLookAtTarget());

					ai.AddHappiness(-Global.levelHappiness.data.foodNotAvailable);

					History hist = new History();
					hist.refNum = 0;
					hist.type = History.Type.FoodResponse;
					hist.info = new string[2];
					hist.info[0] = Global.research.recipes[foodChoice].rName;
					hist.info[1] = (-Global.levelHappiness.data.foodNotAvailable).ToString("F0");
					ai.AddHistory(hist);
				}


				ai.anim.SetBool("SitAtStudy", false);
				ai.aState="Leaving table.";
				yield return new WaitForSeconds(3.5f);
				ai.anim.applyRootMotion=false;
				ai.nav.suc.enabled = true;
				yield return null;

				table.posted[table.dominant] = null;
				//Rejoin Shuffle Queue
				tableItem.Use();
				tableItem.Damage();
				if (tableItem.hp > 0 && tableItem.itemState == Item.State.Active)
				{
					Global.deskDirector.io_table.Add(tableItem);
				}

				tableItem.Remove(ai);

			}else if (!stay)
			{
				ai.aState="Food is too expensive.";
				ai.anim.SetBool("SitAtStudy", false);
				yield return new WaitForSeconds(3.5f);
				ai.anim.applyRootMotion=false;
				ai.nav.suc.enabled = true;
				yield return null;
				
				
				table.posted[table.dominant] = null;
				//Rejoin Shuffle Queue
				Global.deskDirector.io_table.Add(tableItem);
				tableItem.Remove(ai);
				tableItem.Use();
				ai.AddTooExpensiveHistory("food", Global.policy.foodFee);
				if (GetComponent<AI_guest>().CheckLastBubble())
				{
					Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Angry, 1, 3);
				}
				yield return StartCoroutine(nav.FreeRoam(false,false,true));
				yield return StartCoroutine(nav.FreeRoam(false,false,true));
			}

		}else if (tableItem ==null){
			Debug.Log("Table Hey", gameObject);
		}

		ai.wantsFood=false;
		SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Stops every coroutine on this component, including a VisitTable paused on one of its waiting
	/// flags.
	/// </summary>
	public void ReOrder()
	{
		StopAllCoroutines();
	}

	public void MaidenHere(AIController _maiden)
	{
		waiting =false;
		maiden = _maiden;
	}

	public void MaidenHereWithFood(AIController _maiden)
	{

		waitingForFood = false;
		maiden = _maiden;
	}

	/// <summary>
	/// Sets the flag and yields until MaidenHere clears it; WaitForFood works the same way with
	/// MaidenHereWithFood.
	/// </summary>
	public IEnumerator Wait()
	{
		waiting=true;
		yield return null;
		while(waiting)
		{
			yield return null;
			yield return null;
		}
	}

	public IEnumerator WaitForFood()
	{
		waitingForFood=true;
		yield return null;
		while(waitingForFood)
		{
			yield return null;
			yield return null;
		}
	}
}
