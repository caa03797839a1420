/*
 * Plain data record for one inbox message: its kind, read and trashed flags, display strings, and
 * payload fields that only some kinds use, such as the target staff member, emergency, scam index
 * or enemy profile. The row and panel scripts read these fields to show and act on the mail.
 */
using System;
using UnityEngine;

public class Mail
{
	/// <summary>
	/// Values count up from None = 0, so each trailing number is that member's integer value.
	/// </summary>
	public enum Type
	{
        None,
        StaffRaise,         // 1
        AgentOffer,         // 2
        VIPVisit,           // 3
        EndOfRound,         // 4
        Letter,             // 5
        StatusReport,       // 6
        Emergency,          // 7
        Magazine,           // 8
        StraightScam,       // 9
        ProbailityScam,     // 10
        Invasion,           // 11
        RewardScam,         // 12
        InspectionResults,  // 13
        Recipe,             // 14
    }

	public Mail.Type type;

	public bool haveRead;

	public bool haveBeenTrashed;

	public string fromString;

	public string titleString;

	public string dateString;

	public string mainString;

	public string secondaryString;

	public string yesString;

	public string noString;

	public int intAmount;

	public float floatAmount;

	public AIController targetAI;

	public Room targetRoom;

	public Emergency emergency;

	public int scam;

	public int magazine;

	public int magVol;

	public int rLetterType;

	public int rRecipe;

	public int rLevel;

	public Sprite img;

	public EnemyProfile ep;
}
