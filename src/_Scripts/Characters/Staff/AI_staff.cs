/*
 * Holds a staff member's appearance, perks, duty flags, level, and wage-raise state. AddExp scales
 * gained experience by difficulty and raises the level up to 5, adding ability from potential on
 * each level-up. EvaluateWageMonthly compares the wage with the role's curve for current ability,
 * changes happiness, and may call AskForRaise. AskForRaise sends a mail and starts MonthWaitCo,
 * which fires the staff member when time runs out unless ReceivedRaise stops it first. Fired
 * trashes any pending mail and undoes perk training.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AI_staff : MonoBehaviour
{
    [Header("Avatar Details")]
    public int baseImg;
    public int eyeImg;
    public int bodyImg;
    public bool isMale;
    public int mouthImg;
    public int hairImg;
    public int browImg;
    public int fAddImg;
    public int accImg;
    public int noseImg;

    public int level = 1;
    /// <summary>
    /// Thirty-two perk flags; GetPerkCount counts the ones set to true.
    /// </summary>
    public bool[] perks = new bool[32];
    public bool forceAskForRaise;
    /// <summary>
    /// Indexes staffText and picks the wage curve, where 0 to 3 each have a curve.
    /// </summary>
    [HideInInspector] public int staffRef;

    private AIController ai;

    public float exp;

    public bool trainForPerk;
    public int perkToTrain;
    public float trainingRemaining;

    #region P_RefBool
    public bool p_table = true;
    public bool p_cook = true;
    public bool p_research = true;
    public bool p_bartend = true;
    public bool p_gdServe = true;
    public bool p_improveMead = true;
    public bool p_clean = true;
    public bool p_repair = true;
    public bool p_water = true;
    public bool p_reception = true;
    public bool p_shop = true;
    public bool p_info = true;
    #endregion

    [HideInInspector] public float lastRaise;
    [HideInInspector] public bool requestedForRaise;
    [HideInInspector] public bool receivedRaise;
    /// <summary>
    /// myMail, requestedForRaise, receivedRaise, raiseAmount, and remainingTime describe one
    /// pending raise request at a time; requestedForRaise blocks new requests until ReceivedRaise
    /// clears it.
    /// </summary>
    [HideInInspector] public Mail myMail;
    [HideInInspector] public int raiseAmount;
    [HideInInspector] public float remainingTime;

    #region AreaCover
    public bool haveAreaToCover;

    /// <summary>
    /// AddGrid and RemoveGrid change only coverArea; coverAreaRef is not touched here.
    /// </summary>
    public List<GridPanel> coverArea = new List<GridPanel>();
    public List<int> coverAreaRef = new List<int>();
    #endregion

    public int GetPerkCount()
    {
        int rt = 0;

        for (int i = 0; i < perks.Length; i++)
        {
            if (perks[i]) rt++;
        }

        return rt;
    }

    public void AddExp(float _xp)
    {
        // Only one level is gained per call, even if exp passes 200. For example, level 2 with 90
        // exp gaining 20 at rate 1 reaches level 3 with 10 exp, and at level 5 exp is pinned at
        // 100 and further gains are ignored.
        if (level < 5)
        {
            exp += _xp * Global.difficulty.staffLevelUpRate[Global.currentDifficulty];

            if (exp >= 100f)
            {
                level++;

                if (level < 5)
                {
                    exp = exp - 100f;
                }
                else if (level >= 5)
                {
                    exp = 100f;
                }

                //permanently increase skill
                float flo = ai.aAbility;
                // Each level-up adds 60 scaled by potential out of 500, so potential 250 adds 30.
                // The ability is clamped to 0 to 500, but aAddedAbility still takes the full
                // unclamped gain.
                float pinc = ai.aPotential / 500f * 60f;
                flo += pinc;
                flo = Mathf.Clamp(flo, 0, 500);
                ai.aAbility = (int)flo;
                ai.aAddedAbility += (int)pinc;

                ai.happiness = 99;

                ai.tiredness = 0f;

                Instantiate(Global.staff.levelUpFX, transform.position, Quaternion.identity, transform);

                QuickMsg q = new QuickMsg();
                q.colorRef = 1;
                // Skill is shown as ability halved, so 300 ability reads as 150.
                q.textContent = Global.staff.staffText[staffRef].ToLower() + " (" + ai.aName + ") is now Level " + level.ToString() + " | skill: " + (ai.aAbility / 2f).ToString("F0") + " +" + (ai.aAddedAbility / 2f).ToString("F0");
                Global.quickMsgController.AddMsg(q);

                History h = new History();
                h.refNum = 9;
                h.type = History.Type.GeneralStaffResponse;
                h.info = new string[1];
                h.info[0] = level.ToString("F0");
                ai.AddHistory(h);
            }
        }


    }

    private void Awake()
    {
        ai = GetComponent<AIController>();

        // Recorded once on Awake as the time since the level loaded.
        lastRaise = Time.timeSinceLevelLoad;
    }

    public void Fired()
    {
        // StopAllCoroutines also stops a running MonthWaitCo, so a dismissed staff member cannot
        // be fired a second time by the countdown.
        if (myMail != null)
        {
            StopAllCoroutines();
            Global.mailController.TrashMail(myMail);
        }

        if (trainForPerk)
        {
            remainingTime = 0f;
            trainForPerk = false;
            AI_StaffRoom staffRoom = GetComponent<AI_StaffRoom>();

            // The training room and the cubicle are released separately; fired is set and the
            // reset runs only when a cubicle is held.
            if (staffRoom.currentTrainingRoom != null)
            {
                staffRoom.currentTrainingRoom.RemoveAI(ai);
            }

            if (staffRoom.currentTrainingInteractable != null)
            {
                staffRoom.currentTrainingInteractable.GetComponent<TrainingCubicle>().HideDecal();
                Global.deskDirector.AddFurnitureRoomInt(staffRoom.currentTrainingInteractable, false);
                ai.fired = true;
                Global.aiReset.Reset(ai);
            }
        }
    }

    //evaluate every ending of month
    public void EvaluateWageMonthly()
    {
        if (!ai.fired)
        {
            float graphVal = 0;

            // graphVal is the wage minus the expected wage for this ability on the role's curve,
            // so a positive value means overpaid. Any staffRef other than 0 to 3 leaves it at 0.
            switch (staffRef)
            {
                case 0:
                    graphVal = ai.aWage - Global.levelHappiness.data.maidenCurve.Evaluate(ai.aAbility);
                    break;
                case 1:
                    graphVal = ai.aWage - Global.levelHappiness.data.bartenderCurve.Evaluate(ai.aAbility);
                    break;
                case 2:
                    graphVal = ai.aWage - Global.levelHappiness.data.handymanCurve.Evaluate(ai.aAbility);
                    break;
                case 3:
                    graphVal = ai.aWage - Global.levelHappiness.data.receptionistCurve.Evaluate(ai.aAbility);
                    break;
            }

            // Clamped so the happiness curve is read only between -50 and 50; for example, a wage
            // of 120 against an expected 100 gives +20.
            graphVal = Mathf.Clamp(graphVal, -50f, 50f);

            float loadHapp = Global.levelHappiness.data.wageDiffHappiness.Evaluate(graphVal);

            History h = new History();
            h.refNum = 7;
            h.type = History.Type.GeneralStaffResponse;
            h.info = new string[1];
            h.info[0] = loadHapp.ToString("F0");

            // refNum 7 marks a happiness gain or no change, and 8 marks a loss.
            if (loadHapp >= 0)
                h.refNum = 7;
            else if (loadHapp < 0)
                h.refNum = 8;

            ai.AddHistory(h);

            ai.AddHappiness(loadHapp);

            // A new request needs no pending one. A forced request always asks for 5 to 24, and
            // otherwise only staff with happiness below 30 ask. Overpaid staff ask for 5 to 24,
            // underpaid staff for 25 plus the shortfall scaled by a random point on
            // wageRaiseCurve, and a graphVal of exactly 0 asks nothing.
            if (!requestedForRaise)
            {
                if (!forceAskForRaise)
                {
                    if (ai.happiness < 30f)
                    {
                        if (graphVal > 0)
                        {
                            AskForRaise(UnityEngine.Random.Range(5, 25));
                        }
                        else if (graphVal < 0)
                        {
                            float loadFin = Global.levelHappiness.data.wageRaiseCurve.Evaluate(UnityEngine.Random.Range(0f, 1f));
                            // For example, graphVal -40 with a curve value of 0.5 asks for 25 + 20
                            // = 45.
                            AskForRaise(25 + (int)(Mathf.Abs(graphVal) * loadFin));
                        }
                    }
                }
                else if (forceAskForRaise)
                {
                    forceAskForRaise = false;
                    AskForRaise(UnityEngine.Random.Range(5, 25));
                }
            }
        }
    }

    public void AskForRaise(int _amount)
    {
        remainingTime = 0;

        //send an email to manager about the raising of wage
        Mail m = new Mail();
        m.type = Mail.Type.StaffRaise;
        // Title and body are picked independently at random from the mail controller's arrays.
        int rand = UnityEngine.Random.Range(0, Global.mailController.wageRaiseTitle.Length);
        m.titleString = Global.mailController.wageRaiseTitle[rand];
        m.dateString = Global.date._exactDate.tipText;
        m.fromString = ai.aName;
        rand = UnityEngine.Random.Range(0, Global.mailController.wageRaiseContent.Length);
        m.mainString = Global.mailController.wageRaiseContent[rand];
        m.intAmount = _amount;
        m.targetAI = ai;
        Global.mailController.AddMail(m);
        myMail = m;
        requestedForRaise = true;
        receivedRaise = false;

        raiseAmount = _amount;

        //set a time limit to fire, if in the time limit is refused raise, then fire
        remainingTime = Global.date.monthDuration;
        // Started by name so that ReceivedRaise can stop it with StopCoroutine using the same
        // string.
        StartCoroutine("MonthWaitCo");

        Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.StaffWantRaise_need, 1f, 8f);

        QuickMsg q = new QuickMsg();
        q.colorRef = 2;
        q.textContent = ai.aName + "(" + Global.staff.staffText[staffRef] + ") is requesting for a raise.";
        Global.quickMsgController.AddMsg(q);

        History h = new History();
        h.refNum = 0;
        h.type = History.Type.GeneralStaffResponse;
        h.info = new string[3];
        h.info[0] = _amount.ToString();
        h.info[1] = ai.aWage.ToString();
        // The history entry stores the raise, the current wage, and the wage after the raise, in
        // that order.
        h.info[2] = (ai.aWage + _amount).ToString();
        ai.AddHistory(h);
    }

    public IEnumerator MonthWaitCo()
    {
        // The countdown runs in 3-second steps, so a month of 100 s ends after 34 steps, about 102
        // s.
        while (remainingTime > 0)
        {
            yield return new WaitForSeconds(3);
            remainingTime -= 3;
        }

        //timesup
        if (!receivedRaise)
        {
            //fire staff after time is up.
            Global.staff.FireStaff(ai);
            Global.mailController.TrashMail(myMail);

            QuickMsg q = new QuickMsg();
            q.colorRef = 0;
            q.textContent = ai.aName + "(" + Global.staff.staffText[staffRef] + ") quit as the requested raise was not granted.";
            Global.quickMsgController.AddMsg(q);
        }
    }

    public void ReceivedRaise(int amount)
    {
        ai.aWage += amount;
        // A granted raise adds 35 to 50 happiness, then clears the request and stops the
        // countdown.
        ai.AddHappiness(35f + UnityEngine.Random.Range(0f, 15f));
        receivedRaise = true;
        requestedForRaise = false;
        StopCoroutine("MonthWaitCo");
    }

    #region AreaCover

    public void AddGrid(GridPanel _gp)
    {
        // Add allows the same panel twice, while Remove takes out only its first match.
        coverArea.Add(_gp);
    }

    public void RemoveGrid(GridPanel _gp)
    {
        coverArea.Remove(_gp);
    }

    #endregion
}
