/*
 * Holds one month's money figures as plain serializable floats: income categories, then expense
 * categories, then the gold balance at the month's start and end. Policy fills, totals and
 * displays these records.
 */
using UnityEngine;

[System.Serializable]
public class FinanceRecord
{
    public float accomodation;
    public float drink;
    public float restRoom;
    public float food;
    public float study;
    public float gym;
    public float range;
    public float spa;
    public float gamblingDen;
    public float itemShop;
    public float loan;
    public float refund;
    public float award;

    public float construction;
    public float furnitureConstruction;
    public float masterContract;
    public float staffWage;
    public float staffBonus;
    public float loanPayback;
    public float loanInterest;
    public float misc;

    public float moneyStarted;
    public float moneyEnded;

    public FinanceRecord()
    {

    }
}
