/*
 * Asset holding five integer goal values, all zero until set.
 */
using UnityEngine;

public class CompetitionData : ScriptableObject
{
    public int goalMonth;
    public int goalTavernOfTheYear;
    public int goalFinance;
    public int goalGuest;
    public int goalSalary;
}
