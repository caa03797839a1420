/*
 * Keeps a table of rival taverns next to the player's own and turns a schedule into monthly trade
 * offers. Entry 0 of compList is the player, copied from live game state by ApplyPlayerTavern,
 * while entries from 1 on are rivals that stay closed until OpenRandomCompetitor opens one.
 * Simulate then rebuilds each opened rival's stats from curves picked by its curveType, scaled by
 * the CompetitionData goals and jittered with noise. WorkTradeOffers starts a coroutine that
 * waits, builds offers for the current month, credits each to a random opened rival and replaces
 * currentTradeOffers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class Competition : MonoBehaviour
{
    [Header("[Comp Data] ==========================================================================")]
    public CompetitionData compData;
    public List<Comp> compList = new List<Comp>();

    [Header("[Trade Offers] ==========================================================================")]
    public List<TradeOfferSchedule> schedule = new List<TradeOfferSchedule>();
    public List<TradeOffer> currentTradeOffers = new List<TradeOffer>();

    private void Awake()
    {
        // Registering in Awake lets other scripts reach this instance through Global before any
        // Start runs.
        Global.competition = this;

        // Starts at 1 so the player's entry keeps its curve; the int Random.Range excludes its
        // upper bound, giving 0 to 3.
        for (int i = 1; i < compList.Count; i++)
        {
            compList[i].curveType = Random.Range(0, 4);
        }
    }

    public void OpenRandomCompetitor()
    {
        List<int> randomList = new List<int>();

        for (int i = 1; i < compList.Count; i++)
        {
            if (!compList[i].opened)
            {
                randomList.Add(i);
            }
        }

        // When every rival is already open nothing happens and no message is sent.
        if (randomList.Count > 0)
        {
            int randomInd = Random.Range(0, randomList.Count);

            OpenComp(randomList[randomInd]);

            Global.messageCenter.InfoCompetitionOpen(Global.competition.compList[randomList[randomInd]].nameOfComp);
        }
    }

    public void ApplyPlayerTavern()
    {
        // The flag is true when no name is set, in which case a default label is shown.
        bool isNameRight = string.IsNullOrEmpty(Global.tavern.tavernName);

        if (isNameRight)
        {
            compList[0].nameOfComp = "Your tavern";
        }
        else if (!isNameRight)
        {
            compList[0].nameOfComp = Global.tavern.tavernName;
        }

        compList[0].reputation = Global.tavern.reputation;
        compList[0].tavernValue = Global.tavern.tavernValue;
        // Finance is net of debt, e.g. 5000 gold with 2000 loan left gives 3000.
        compList[0].finance = Global.money.gold - Global.policy.remainingLoan;
        compList[0].staffSalary = Global.staff.TotalWage();
        compList[0].guestCount = Global.feedback.totalGuestSoFar;
    }

    public void Simulate()
    {
        ApplyPlayerTavern();

        //base
        float repDuring = Global.currentLevel.winReputation - Global.currentLevel.levelStartingReputation;

        //Normalize time
        float tDuring = (((((Global.date.year - 1) * 12f) + Global.date.month) * Global.date.monthDuration) + Global.date.timeOfMonth) / (compData.goalMonth * Global.date.monthDuration);
        // Progress through the goal period; e.g. year 1, month 3, monthDuration 60, timeOfMonth
        // 30, goalMonth 12 gives (3*60+30)/720 ≈ 0.29, and it stays at 1 once the goal time
        // passes.
        tDuring = Mathf.Clamp01(tDuring);

        for (int i = 1; i < compList.Count; i++)
        {
            // openOffset is divided by elapsed whole-month time; e.g. openOffset 120 at month 3
            // with monthDuration 60 gives 120/180 ≈ 0.67, so a tDuring of 0.29 clamps to 0 below.
            float localOffset = tDuring - (compList[i].openOffset / ((((Global.date.year - 1) * 12f) + Global.date.month) * Global.date.monthDuration));

            localOffset = Mathf.Clamp01(localOffset);

            if (compList[i].opened)
            {
                // Each stat is a base plus its curve at localOffset times a goal, plus noise;
                // closed rivals keep the values they already had.
                compList[i].reputation = Random.Range(-30f, 30f) + Global.currentLevel.levelStartingReputation + Global.tavern.repCurve[compList[i].curveType].Evaluate(localOffset) * repDuring;

                compList[i].tavernValue = Random.Range(-1000f, 1000f) + 12500f + Global.tavern.valCurve[compList[i].curveType].Evaluate(localOffset) * compData.goalTavernOfTheYear;

                // Integer Random.Range here yields -4000 to 3999.
                compList[i].finance = Random.Range(-4000, 4000) + Global.currentLevel.levelStartingGold + (int)(Global.tavern.finCurve[compList[i].curveType].Evaluate(localOffset) * compData.goalFinance);

                compList[i].guestCount = Random.Range(3, 120) + (int)(Global.tavern.guestCurve[compList[i].curveType].Evaluate(localOffset) * compData.goalGuest);

                compList[i].staffSalary = Random.Range(120, 420) + (int)(Global.tavern.salaryCurve[compList[i].curveType].Evaluate(localOffset) * compData.goalSalary);
            }
        }
    }

    void OpenComp(int _incoming)
    {
        compList[_incoming].opened = true;

        // Starting values for a newly opened rival, drawn near the level's starting reputation and
        // gold.
        compList[_incoming].tavernValue = Random.Range(12500f, 15000f);

        compList[_incoming].reputation = (Global.currentLevel.levelStartingReputation + Random.Range(0, 15));

        compList[_incoming].guestCount = Random.Range(0, 30);

        compList[_incoming].finance = Global.currentLevel.levelStartingGold + Random.Range(0, 1500);

        compList[_incoming].curveType = Random.Range(0, 4);

        // Absolute time stamp in the same units as the numerator of tDuring, saved so Simulate can
        // offset this rival's curve.
        compList[_incoming].openOffset = (((Global.date.year - 1) * 12f) + Global.date.month) * Global.date.monthDuration + Global.date.timeOfMonth;
    }

    public void ReadFromSaveData()
    {
        // Fixed to indices 1 to 8, so compList and both save arrays need at least nine entries.
        for (int i = 1; i < 9; i++)
        {
            compList[i].opened = Global.currentSaveData.compIsOpen[i];
            compList[i].openOffset = Global.currentSaveData.compOpenOffset[i];
        }
    }

    public void WorkTradeOffers()
    {
        // Started by name, so it can also be stopped with StopCoroutine by that name.
        StartCoroutine("TradeOfferCo");
    }

    public IEnumerator TradeOfferCo()
    {
        yield return new WaitForSeconds(20f);

        // Total wait is 20 to 40 seconds, then one more frame.
        yield return new WaitForSeconds(Random.Range(0f, 20f));

        yield return null;

        bool haveOffice = Global.officeController.IsAdminOfficeBuilt();

        if (haveOffice)
        {
            List<TradeOffer> newMonthOffers = new List<TradeOffer>();

            for (int i = 0; i < schedule.Count; i++)
            {
                // Any value 1 to 4 passes, so each matching schedule entry shows four times in
                // five.
                int show = Random.Range(0, 5);

                if (show > 0 && RightMonthToOfferTrade(schedule[i]))
                {
                    TradeOffer newOffer = new TradeOffer();

                    // Returns -1 when no rival is open, and such offers are dropped below.
                    newOffer.offererRef = FindAnyOpenCompetitor();

                    newOffer.recipe = schedule[i].recipe;

                    newOffer.amount = Random.Range(schedule[i].amountMin, schedule[i].amountMax);

                    // Price per unit varies first; e.g. pricePer 10, priceVariation 3, amount 5
                    // gives (10 + -3..2) * 5, so 35 to 60 gold.
                    newOffer.goldAmount = (schedule[i].pricePer + Random.Range(-schedule[i].priceVariation, schedule[i].priceVariation)) * newOffer.amount;

                    if(newOffer.offererRef > 0)
                    {
                        newMonthOffers.Add(newOffer);
                    }                    
                }

                // Spreads the schedule over frames, one entry each.
                yield return null;
            }

            // With an office the old offers are replaced even when no new ones came; without one
            // they are kept.
            currentTradeOffers.Clear();

            yield return null;

            foreach (var item in newMonthOffers)
            {
                currentTradeOffers.Add(item);
            }

            if (newMonthOffers.Count > 0)
            {
                QuickMsg newQM = new QuickMsg();
                newQM.colorRef = 5;
                newQM.textContent = newMonthOffers.Count.ToString() + " trade offers from nearby taverns arrived." /* When new offer comes in TEXT */;

                Global.quickMsgController.AddMsg(newQM);
            }
        }
        else if (!haveOffice)
        {
            QuickMsg newQM = new QuickMsg();
            newQM.colorRef = 5;
            newQM.textContent = "Neighboring taverns are interested in trading. Build an admin's office to accept trade offers.";

            Global.quickMsgController.AddMsg(newQM);
        }
    }

    bool RightMonthToOfferTrade(TradeOfferSchedule _incoming)
    {
        bool answer = false;

        if (_incoming.isRepeating)
        {
            if (Global.date.recordMonth > 0)
            {
                // C# remainder of a negative multiple is also 0, so earlier months a multiple of
                // repeatTime apart match too; a repeatTime of 0 throws DivideByZeroException.
                if ((Global.date.recordMonth - _incoming.appearTime) % _incoming.repeatTime == 0)
                {
                    answer = true;
                }

                if (Global.date.recordMonth == _incoming.appearTime)
                {
                    answer = true;
                }
            }
        }
        else if (!_incoming.isRepeating && Global.date.recordMonth == _incoming.appearTime)
        {
            answer = true;
        }

        return answer;
    }

    /// <summary>
    /// Picks a random opened rival index, never 0, or -1 if none is open.
    /// </summary>
    int FindAnyOpenCompetitor()
    {
        int ans = -1;

        List<int> temp = new List<int>();

        for (int i = 1; i < compList.Count; i++)
        {
            if (compList[i].opened)
            {
                temp.Add(i);
            }
        }

        if (temp.Count > 0)
        {
            ans = temp[Random.Range(0, temp.Count)];
        }

        return ans;
    }
}

[System.Serializable]
public class Comp
{
    public string nameOfComp;
    public float tavernValue;
    public float reputation;
    public int guestCount;
    public int staffSalary;
    public int finance;
    public bool opened;
    public int curveType;
    public bool playerTavern;
    public float openOffset;
}

[System.Serializable]
public class TradeOffer
{
    public enum TradeRecipe
    {
        Salad,  
        SausageEgg, 
        Chicken, 
        Pie, 
        RabbitStew, 
        Skewer, 
        Meat, 
        Boar
    }

    /// <summary>
    /// Index into Competition.compList of the rival making the offer.
    /// </summary>
    public int offererRef;

    public TradeRecipe recipe;
    public int amount;

    /// <summary>
    /// Total price for the whole amount, not per unit.
    /// </summary>
    public int goldAmount;
}

[System.Serializable]
public class TradeOfferSchedule
{
    public TradeOffer.TradeRecipe recipe;
    public int amountMin;
    public int amountMax;

    public int pricePer;
    public int priceVariation;

    public bool isRepeating;
    /// <summary>
    /// Compared with Global.date.recordMonth; repeatTime is the period in those months.
    /// </summary>
    public int appearTime;
    public int repeatTime;

}
