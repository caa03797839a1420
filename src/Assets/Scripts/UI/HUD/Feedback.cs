/*
 * Tracks guest counts and reputation averages for an optional readout. When showFeedback is off
 * the panel is made transparent, but the counters keep updating.
 */
using UnityEngine;
using UnityEngine.UI;

public class Feedback : MonoBehaviour
{
    public bool showFeedback;
    public Text outputText;

    public int guestAtTavern;
    public int totalGuestSoFar;

    public int guestWithPositive;
    public float averagePos;
    public float totalPosRep;

    public int guestWithNegative;
    public float averageNeg;
    public float totalNegRep;

    public int helperQueue;
    public int priorityHelperQueue;

    void Awake()
    {
        Global.feedback = this;
        if (!showFeedback)
        {
            GetComponent<CanvasGroup>().alpha = 0f;
        }
        if (showFeedback) { Refresh(); }
    }
    /// <summary>
    /// Prints eight values, one per line, with the averages shown to one decimal place; the
    /// reputation totals are not printed.
    /// </summary>
    public void Refresh()
    {
        outputText.text =   guestAtTavern.ToString()+
                            "\n"+
                            totalGuestSoFar.ToString()+
                            "\n"+
                            guestWithPositive.ToString()+
                            "\n"+
                            averagePos.ToString("F1")+
                            "\n"+
                            guestWithNegative.ToString()+
                            "\n"+
                            averageNeg.ToString("F1")+
                            "\n"+
                            helperQueue.ToString()+
                            "\n"+
                            priorityHelperQueue.ToString();
    }
    public void AddGuest()
    {
        guestAtTavern++;
        if (showFeedback) { Refresh(); }

    }
    /// <summary>
    /// A reputation of exactly 0 counts as positive. The averages are running: positives 2 and 4
    /// give averagePos 3, and negatives -1 and -3 give averageNeg -2. Unlike AddGuest, this method
    /// refreshes the text even when showFeedback is off.
    /// </summary>
    public void LeaveGuest(float _rep)
    {
        guestAtTavern--;
        totalGuestSoFar++;
        if(_rep >= 0)
        {
            guestWithPositive++;
            totalPosRep += _rep;
            averagePos = totalPosRep / guestWithPositive;

        }
        else if (_rep < 0)
        {
            guestWithNegative++;
            totalNegRep += _rep;
            averageNeg = totalNegRep / guestWithNegative;
        }
        Refresh();
    }
}
