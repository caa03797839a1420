/*
 * Holds an integer that the player steps up or down with buttons, clamped to a range, and shows it
 * as text with an optional thousands comma and a suffix. Inc and Dec change the value, then notify
 * either the policy or the quick panel depending on isQuick. Every value change ends in UpdateNow,
 * which redraws the text and, for the win-probability box, also tells the gambling controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClickBox : MonoBehaviour
{
    string comma = ",";

    public bool isQuick;

    public int currentValue;
    public Text showText;
    public string addString = "G";
    public bool addComma;
    public int stepValue = 1;
    public int fastStepValue = 10;

    public int minVal;
    public int maxVal;

    public Text descText;

    public bool isGamblingWinProb;

    public void SetValue(int _incoming)
    {
        currentValue = _incoming;

        UpdateNow();
    }

    /// <summary>
    /// Copies another box's limits, steps, comma setting and description so this box mirrors it;
    /// the incoming value itself is not clamped here.
    /// </summary>
    public void SetValueForQuick(int _incoming, ClickBox _cb)
    {
        currentValue = _incoming;

        addComma = _cb.addComma;
        stepValue = _cb.stepValue;
        fastStepValue = _cb.fastStepValue;
        minVal = _cb.minVal;
        maxVal = _cb.maxVal;

        descText.text = _cb.descText.text;

        UpdateNow();
    }

    void UpdateNow()
    {
        string duTemp = currentValue.ToString();

        // Only one comma is inserted, before the last three digits, so 12500 with suffix G shows
        // as 12,500G.
        if (addComma && duTemp.Length > 3)
        {
            duTemp = duTemp.Insert(duTemp.Length - 3, comma);
        }

        showText.text = duTemp + addString;

        if (isGamblingWinProb)
        {
            Global.gamblingController.ChangedWinProb();
        }
    }

    public void Inc()
    {
        // Holding left Shift uses fastStepValue, so with the defaults a click moves by 10 instead
        // of 1.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            currentValue = currentValue + fastStepValue;
        }
        else
        {
            currentValue = currentValue + stepValue;
        }

        currentValue = Mathf.Clamp(currentValue, minVal, maxVal);

        if (!isQuick)
        {
            Global.policy.SetClickboxChange();
        }
        else if (isQuick)
        {
            Global.quickPanelController.ClickBoxChanged();
        }

        UpdateNow();
    }
    public void Dec()
    {
        if (Input.GetKey(KeyCode.LeftShift))
        {
            currentValue = currentValue - fastStepValue;
        }
        else
        {
            currentValue = currentValue - stepValue;
        }

        currentValue = Mathf.Clamp(currentValue, minVal, maxVal);

        if (!isQuick)
        {
            Global.policy.SetClickboxChange();
        }
        else if (isQuick)
        {
            Global.quickPanelController.ClickBoxChanged();
        }

        UpdateNow();
    }
}
