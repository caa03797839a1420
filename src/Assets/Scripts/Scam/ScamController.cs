/*
 * Holds the scam events set up in the inspector and turns each one into a delayed mail the first
 * time its trigger number comes up. LoadGameStart copies the done flags from the current save data
 * onto the list. CheckForScam is then called with a number and activates every scam not yet done
 * whose eventDelay equals that number. The scam's index in scamList goes with the mail, so the
 * mail can refer back to it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Scam
{
    /// <summary>
    /// spam sends a plain scam mail, reward sends one with yes and no answers, and probability only
    /// logs a message.
    /// </summary>
    public enum Type { spam, probability, reward }

    public bool scamDone;

    public Type scamType;
    public string fromString;
    public string titleString;
    public string mainString;
    public string buttonString;

    // Probability
    public int eventProbability;
    public int eventMoney;
    public int winMoney;
    public int eventDelay;
    public int expiration;
    public string winString;
    public string loseString;
    public int resultDelay;

    public int reputationCost;
    public int reputationReward;
    public int goldCost;
    public int goldReward;

    // Reward
    public string yesString;
    public string noString;
    public string yesMessage;
    public string noMessage;
}

public class ScamController : MonoBehaviour
{
    public bool scamListDirty;
    public List<Scam> scamList = new List<Scam>();

    private void Awake()
    {
        Global.scamController = this;
    }
    /// <summary>
    /// Copies only as many flags as the saved array holds; if the save has 3 flags and the list has
    /// 5 scams, scams 3 and 4 keep their current value.
    /// </summary>
    public void LoadGameStart()
    {
        for (int i = 0; i < scamList.Count; i++)
        {
            if (Global.currentSaveData.scamDone.Length > i)
            {
                scamList[i].scamDone = Global.currentSaveData.scamDone[i];
            }
        }
    }
    /// <summary>
    /// Several scams that share the same eventDelay all fire on the same call.
    /// </summary>
    public void CheckForScam(int _refNum) // SlowUpdate
    {
        int count = 0;
        foreach (Scam s in scamList)
        {
            if (s.eventDelay == _refNum && !s.scamDone)
            {
                ActivateScam(s, count);
            }
            // count tracks the position in scamList and is passed along as the mail's scam index.
            count++;
        }
    }
    private void ActivateScam(Scam s, int _count)
    {
        // Marked done before the mail is built, so a later call with the same number does not send
        // it again.
        s.scamDone = true;

        if (s.scamType == Scam.Type.spam)
        {
            Mail mail = new Mail();
            mail.type = Mail.Type.StraightScam;
            mail.titleString = s.titleString;
            mail.fromString = s.fromString;
            mail.mainString = s.mainString;

            mail.dateString = Global.date._exactDate.tipText;
            mail.scam = _count;
            mail.secondaryString = s.buttonString;
            // The mail is held back for a random float delay between 30 and the length of a month.
            Global.mailController.AddMailDelayed(mail, Random.Range(30f, Global.date.monthDuration));
        }

        if (s.scamType == Scam.Type.probability)
        {
            // Not in use
            Debug.Log("Probability spam: " + s.titleString);
        }

        if (s.scamType == Scam.Type.reward)
        {
            Mail mail = new Mail();
            mail.type = Mail.Type.RewardScam;
            mail.titleString = s.titleString;
            mail.fromString = s.fromString;
            mail.mainString = s.mainString;

            mail.dateString = Global.date._exactDate.tipText;
            mail.scam = _count;
            mail.yesString = s.yesString;
            mail.noString = s.noString;
            // Reward scams can arrive sooner, with a delay that starts at 10 instead of 30.
            Global.mailController.AddMailDelayed(mail, Random.Range(10f, Global.date.monthDuration));
        }
    }
}
