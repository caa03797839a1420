/*
 * Holds a hired performer's contract. RequestProfile draws a name, a month count and a price, and
 * MakeContract pays that price and starts a timer of months times the month duration.
 * UpdateContract recomputes the time left from the date clock, and EndContract closes the contract
 * and redraws terms at a raised price for the next hiring.
 */
using UnityEngine;

public class AI_Maestro : MonoBehaviour {
	public string mName;
	public int contractMonth;
	public float remaining;
	public float contract;
	public float contractCommenceTime;
	public int contractAmount;

	public int expenseAmount;

	public Type type;
	public enum Type {Bard, Smith}

	public bool contracted;

	public void MakeContract () {
		GetComponent<AI_guest>().canBeContracted = false;
		contracted = true;
		contract = contractMonth * Global.date.monthDuration;
		remaining = contract;
		contractCommenceTime = Global.date.ReturnCommencedTime ();

		Global.money.AddGold(-contractAmount);
		Global.policy.thisMonth.masterContract += contractAmount;

		Global.aiReset.Reset (GetComponent<AIController> ());
	}

	public void EndContract () {
		contracted = false;
		remaining = 0f;
		expenseAmount = 0;

		contractMonth = UnityEngine.Random.Range (Global.currentLevel.bardContractMonthMin, Global.currentLevel.bardContractMonthMax);
		// The raise is 15% of a fresh price draw times the newly drawn month count; for example, a
		// draw of 100 over 3 months adds (int)(100 * 3 * 0.15) = 45 to the old amount.
		contractAmount += (int)(UnityEngine.Random.Range (Global.currentLevel.bardPriceMin, Global.currentLevel.bardPriceMax) * contractMonth * 0.15f); // 15% inflation
	}

	public void UpdateContract () {
		// Example: monthDuration 60 and contractMonth 2 give contract 120; commenced at 30 and now
		// at 100, remaining is 120 - 70 = 50.
		remaining = contract - (Global.date.ReturnCommencedTime () - contractCommenceTime);
		if (remaining <= 0) {
			EndContract ();
		}
	}

	public void RequestProfile () {
		mName = Global.maestroList.GetBardName ();
		contractMonth = UnityEngine.Random.Range (Global.currentLevel.bardContractMonthMin, Global.currentLevel.bardContractMonthMax);
		contractAmount = UnityEngine.Random.Range (Global.currentLevel.bardPriceMin, Global.currentLevel.bardPriceMax) * contractMonth;
	}
}
