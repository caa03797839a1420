/*
 * Turns game state into advisor messages sent through Global.helper, with either AddMsg or
 * AddPriorityMsg. Awake registers the instance as Global.messageCenter. GameStart launches
 * MsgChecker, which waits for the tutorial to end and then cycles forever through the staff,
 * money, reputation and queue checks, one after another. Most checks compare a stored timestamp
 * with Time.timeSinceLevelLoad, so the same advice is not repeated within its window. Most of the
 * other public methods send one message as soon as they are called, built from text set in the
 * Inspector.
 */
using UnityEngine;
using System.Collections;

public class MessageCenter : MonoBehaviour
{
    /// <summary>
    /// Message texts are filled in through the Inspector. competitionInTheArea is used as a format
    /// string, so a {0} in it receives the competing tavern's name.
    /// </summary>
    public string competitionInTheArea;

    [HeaderAttribute("Employment")]
    public string bartender;
    public string moreBartender;
    public string lessBartender;
    public string receptionist;
    public string moreReceptionist;
    public string lessReceptionist;
    public string handyman;
    public string moreHandyman;
    public string lessHandyman;

    [HeaderAttribute("Buy Items")]
    public string receptionDesk;

    [HeaderAttribute("Build Rooms")]
    public string guestRoom;
    public string restRoom;
    public string staffRoom;
    public string study;
    public string gym;

    [HeaderAttribute("Queue")]
    public string tableQ;
    public string barQ;
    public string restroomQ;
    public string studyQ;
    public string gymQ;
    public string spaQ;
    public string guestroomQ;
    public string receptionQ;

    [HeaderAttribute("Gerneral")]
    public string tavernOpen;
    public string lowMoney;
    public string criticalMoney;
    public string lowReputation;
    public string remindReputation;
    public string halfwayReputation;
    public string maxReputation;

    [HeaderAttribute("Misc")]
    public string warningNoTavernNameFirst;
    public string warningNoTavernName;
    public string noClockInfo;
    public string clockPurchased;
    public string askTavernName;
    public string adviseTavernName;

    [HeaderAttribute("EarthQuake")]
    public string[] earthQuakeBefore;
    public string[] earthQuakeAfter;

    /// <summary>
    /// CheckQueue reads and writes the table, bar and restroom values: each holds the time of the
    /// last warning or of the last check that found the queue within its limit. They start at zero,
    /// so a long queue can be warned about once level time passes sixty seconds.
    /// </summary>
    [HideInInspector]
    public float lastTableQ;
    [HideInInspector]
    public float lastBarQ;
    [HideInInspector]
    public float lastRestroomQ;
    [HideInInspector]
    public float lastStudyQ;
    [HideInInspector]
    public float lastGymQ;
	[HideInInspector]
	public float lastSpaQ;
	[HideInInspector]
	public float lastQuestroomQ;
	[HideInInspector]
	public float lastReceptionQ;

    /// <summary>
    /// Each holds the time of the last message of its kind. They start far in the past so the first
    /// check or call can fire at once, and each one moves only when its message is actually sent.
    /// </summary>
    float goalLastChecked = -10000f;
    float moneyLastChecked = -10000f;
    float handymanLastChecked = -10000f;
    float receptionistLastChecked = -10000f;
    float lastStaffRoom = -10000f;
    float lastRestRoom = -10000f;

    /// <summary>
    /// Set once the matching reputation message has gone out, so each of those two messages appears
    /// at most once for this component.
    /// </summary>
    bool halfWayRepNotified = false;
    bool maxRepNotified = false;

    void Awake()
    {
        Global.messageCenter = this;
    }

    void GameStart()
    {
        // Started by name, so StopCoroutine can stop it with the same string.
        StartCoroutine("MsgChecker");
    }

    public void PurchasedClockMsg()
    {
        Global.helper.AddMsg(clockPurchased, 3);
    }
    public void NoClockMsg()
    {
        Global.helper.AddMsg(noClockInfo, 3);
    }

    public IEnumerator MsgChecker()
    {
        yield return new WaitForSeconds(2f);

        // Polls every frame until the tutorial is over, so no advice appears during it; the 2 and
        // 3 second waits around this space the first messages from level start.
        if (Global.tutorialController.midTutorial)
        {
            while (Global.tutorialController.midTutorial)
            {
                yield return null;
            }
        }

        yield return new WaitForSeconds(3f);

        while (true)
        {
            // Each check is awaited before the next one starts, so they never overlap; most of
            // them end with a five-second wait, which paces the endless loop.
            yield return StartCoroutine("CheckHandyman");
            yield return StartCoroutine("CheckReceptionist");
            yield return StartCoroutine("CheckMoney");
            yield return StartCoroutine("CheckGoal");
            yield return StartCoroutine("CheckQueue");
            yield return StartCoroutine("CheckResearch");
        }
    }

    public IEnumerator CheckResearch()
    {
        yield return null;
    }

    public IEnumerator CheckQueue()
    {
        // The three queue checks run on separate frames. For each one, the warning needs the queue
        // to stay over its limit: any check that finds the queue within the limit moves the
        // timestamp to now. So a message only appears after more than sixty seconds with no
        // reading within the limit, and after that at most once a minute.
        yield return null;

        //Tables
        if (Global.aiQueue.waitForTable)
        {
            int tableCount = Global.deskDirector.io_tableObj.Count;

            // Example: with 3 tables the warning needs more than 5 guests waiting.
            if (Global.aiQueue.tableQueue.Count > tableCount + 2)
            {
                if (Time.timeSinceLevelLoad - lastTableQ > 60f)
			    {
				    Global.helper.AddPriorityMsg(tableQ);
				    lastTableQ = Time.timeSinceLevelLoad;
			    }
            }
            else
            {
                lastTableQ = Time.timeSinceLevelLoad;
            }
        }

        //Bar
        yield return null;

        if (Global.aiQueue.waitForBar)
        {
            int barCount = Global.deskDirector.io_barObj.Count;

            // Allows three per bar plus two, so with 2 bars the warning needs more than 8 waiting.
            if (Global.aiQueue.barQueue.Count > barCount * 3 + 2)
            {
                if (Time.timeSinceLevelLoad - lastBarQ > 60f)
			    {
				    Global.helper.AddPriorityMsg(barQ);
				    lastBarQ = Time.timeSinceLevelLoad;
			    }
            }
            else
            {
                lastBarQ = Time.timeSinceLevelLoad;
            }
        }

        //Restroom
        yield return null;

        if (Global.aiQueue.waitForRestroom)
        {
            int toiletCount = Global.deskDirector.rr_ToiletObj.Count;

            // Allows two per toilet; with no toilets a single waiting NPC is already over the
            // limit.
            if (Global.aiQueue.restroomQueue.Count > toiletCount * 2)
            {
                if (Time.timeSinceLevelLoad - lastRestroomQ > 60f)
			    {
				    Global.helper.AddPriorityMsg(restroomQ);
				    lastRestroomQ = Time.timeSinceLevelLoad;
			    }
            }
            else
            {
                lastRestroomQ = Time.timeSinceLevelLoad;
            }
        }
    }

    public IEnumerator CheckGoal()
    {
        // All four reputation messages share one seventy-second gate. goalLastChecked only moves
        // when a message is sent, so when there is nothing to say the conditions are tested again
        // on the next pass.
        if (Time.timeSinceLevelLoad - goalLastChecked > 70f)
        {
            if (Global.tavern.reputation < 100f)
            {
                Global.helper.AddMsg(lowReputation, 3);
                goalLastChecked = Time.timeSinceLevelLoad;
            }

            // Example: a starting reputation of 500 gives 200, so the reminder goes out while
            // reputation is between 100 and 200.
            float xxx = (Global.currentLevel.levelStartingReputation - 100f) / 2f;

            if (Global.tavern.reputation > 100f && Global.tavern.reputation < xxx)
            {
                Global.helper.AddMsg(remindReputation, 3);
                goalLastChecked = Time.timeSinceLevelLoad;
            }

            // Midpoint between starting and winning reputation; a start of 200 and a win of 1000
            // give 600.
            float halfWay = ((Global.currentLevel.winReputation - Global.currentLevel.levelStartingReputation) / 2f + Global.currentLevel.levelStartingReputation);

            if (Global.tavern.reputation > halfWay && halfWayRepNotified == false)
            {
                halfWayRepNotified = true;
                Global.helper.AddMsg(halfwayReputation, 5);
                goalLastChecked = Time.timeSinceLevelLoad;
            }

            if (Global.tavern.reputation >= Global.currentLevel.winReputation && maxRepNotified == false)
            {
                maxRepNotified = true;
                Global.helper.AddMsg(maxReputation, 5);
                goalLastChecked = Time.timeSinceLevelLoad;
            }
        }

        yield return new WaitForSeconds(5f);
    }

    public IEnumerator CheckMoney()
    {
        // Example: 1000 gold sends criticalMoney and 3000 sends lowMoney; exactly 1500, or 4500
        // and above, sends neither, and the two tests can never both pass.
        if (Time.timeSinceLevelLoad - moneyLastChecked > 60f)
        {
            if (Global.money.gold > 1500 && Global.money.gold < 4500)
            {
                Global.helper.AddMsg(lowMoney, 4);
                moneyLastChecked = Time.timeSinceLevelLoad;
            }

            if (Global.money.gold < 1500)
            {
                Global.helper.AddMsg(criticalMoney, 4);
                moneyLastChecked = Time.timeSinceLevelLoad;
            }
        }

        yield return new WaitForSeconds(5f);
    }

    public IEnumerator CheckHandyman()
    {
        // Only runs when more than five dirt entries exist. The count skips null staff entries,
        // and the advice goes out only when no staff member has the Handyman tag.
        if (Time.timeSinceLevelLoad - handymanLastChecked > 80f && Global.dirt.dirts.Count > 5)
        {
            yield return null;
            int handyManCount = 0;
            foreach (AIController item in Global.staff.staffList)
            {
                if (item != null && item.CompareTag("Handyman"))
                {
                    handyManCount++;
                }
            }

            if (handyManCount == 0)
            {
                Global.helper.AddMsg(handyman, 1);
                handymanLastChecked = Time.timeSinceLevelLoad;
            }
        }

        yield return new WaitForSeconds(5f);
    }

    public IEnumerator CheckReceptionist()
    {
        // Checked at most every ninety seconds. Each branch that sends advice ends with yield
        // break, so at most one message goes out per call and the trailing five-second wait is
        // skipped.
        if (Time.timeSinceLevelLoad - receptionistLastChecked > 90f)
        {
            //You need receptiondesk
            if (Global.deskDirector.io_receptionDeskObj.Count == 0)
            {
                yield return null;

                // A reception desk is only suggested once a guest room exists.
                Room rm = Global.objectNavigation.FindRoom(Room.RoomType.GuestRoom);
                if (rm != null)
                {
                    Global.helper.AddMsg(receptionDesk, 1);
                    receptionistLastChecked = Time.timeSinceLevelLoad;
                    yield break;
                }

                yield return null;
            }

            //You need receptionist
            if (Global.deskDirector.io_receptionDeskObj.Count > 0)
            {
                yield return null;
                int receptionistCount = 0;
                foreach (AIController item in Global.staff.staffList)
                {
                    if (item.CompareTag("Receptionist"))
                    {
                        receptionistCount++;
                    }
                }

                if (receptionistCount == 0)
                {
                    Global.helper.AddMsg(receptionist, 1);
                    receptionistLastChecked = Time.timeSinceLevelLoad;
                    yield break;
                }

                // With 2 desks: no receptionists asks for one, 1 asks for more, 2 or 3 sends
                // nothing, and 4 or more asks for fewer.
                if (receptionistCount > Global.deskDirector.io_receptionDeskObj.Count + 1)
                {
                    Global.helper.AddMsg(lessReceptionist, 1);
                    receptionistLastChecked = Time.timeSinceLevelLoad;
                    yield break;
                }

                if (receptionistCount < Global.deskDirector.io_receptionDeskObj.Count)
                {
                    Global.helper.AddMsg(moreReceptionist, 1);
                    receptionistLastChecked = Time.timeSinceLevelLoad;
                    yield break;
                }


            }

            yield return null;
        }

        yield return new WaitForSeconds(5f);
    }

    public void MonthlyUpdate(string _month)
    {
        // With a total wage of 0 the wage sentence is left out. Otherwise, for example, March with
        // 250 gold reads It's March now. Total staff wage was 250 gold for last month.
        int wage = Global.staff.TotalWage();
        if (wage == 0)
        {
            Global.helper.AddPriorityMsg(string.Format("It's {0} now.", _month));
        }

        else
        {
            Global.helper.AddPriorityMsg(string.Format("It's {0} now. Total staff wage was {1} gold for last month", _month, wage));
        }

    }


    public void TavernOpen()
    {
        // Joins each active win condition into one sentence. With all three flags set, the XOR is
        // false and the AND adds a comma, giving reputation, tavern value and gold. With only
        // reputation and gold, the XOR adds and between them.
        string wow = "Remember that you need to get ";
        if (Global.currentLevel.isWinReputation)
        {
            wow = wow + Global.currentLevel.winReputation + " reputation";
            if (Global.currentLevel.isWinValue ^ Global.currentLevel.isWinMoney) wow += " and ";
            if (Global.currentLevel.isWinValue && Global.currentLevel.isWinMoney) wow += ", ";
        }
        if (Global.currentLevel.isWinValue)
        {
            wow = wow + Global.currentLevel.winValue + " tavern value";
            if (Global.currentLevel.isWinMoney) wow += " and ";
        }
        if (Global.currentLevel.isWinMoney)
        {
            wow = wow + Global.currentLevel.winMoney + " gold";
        }

        wow += ".";
        Global.helper.AddPriorityMsg(tavernOpen + " " + wow);

        // The naming advice follows the goals only while no tavern name is set.
        if (string.IsNullOrEmpty(Global.tavern.tavernName))
        {
            Global.helper.AddPriorityMsg(adviseTavernName);
        }
    }

    public void WantStaffRoom()
    {
        // Sent at most once every eighty seconds; the starting value of -10000 lets the first call
        // through.
        if ((Time.timeSinceLevelLoad - lastStaffRoom) > 80f)
        {
			Global.helper.AddPriorityMsg(staffRoom);
            lastStaffRoom = Time.timeSinceLevelLoad;
        }
    }

    public void WantRestRooms()
    {
        // Same eighty-second limit, timed separately from the staff room message.
        if ((Time.timeSinceLevelLoad - lastRestRoom) > 80f)
        {
            Global.helper.AddPriorityMsg(restRoom);
            lastRestRoom = Time.timeSinceLevelLoad;
        }
    }

    public void WantGuestRoom()
    {
    }

    public void WantStudy()
    {

    }

    public void WantGym()
    {

    }

    public void ComplainBench()
    {

    }


    public void ComplainWait()
    {

    }

    public void WarningLeaving()
    {

    }

    public void InfoCompetitionOpen(string _tavernName)
    {
        Global.helper.AddPriorityMsg(string.Format(competitionInTheArea, _tavernName));
    }

    public void NiceName()
    {
        string name = "Our tavern, " + Global.tavern.tavernName + " is going to be awesome";
        Global.helper.AddPriorityMsg(name);
    }

    public void AskToSetTavernName()
    {
        Global.helper.AddMsg(askTavernName, 3);
    }

    public void AgentEnteredBuilding()
    {
        // Both agent messages use the level's lordName as the subject.
        string text = string.Format("{0} just entered the building.", Global.currentLevel.lordName);
        Global.helper.AddPriorityMsg(text);
    }

    public void AgentLeftBuilding()
	{
		string text = string.Format("{0} left the building.", Global.currentLevel.lordName);
        Global.helper.AddPriorityMsg(text);
	}
}
