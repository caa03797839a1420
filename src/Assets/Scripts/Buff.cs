/*
 * Runs one timed buff icon that can stack: amount counts the queued cycles, and each cycle fills
 * the image over cycleTime seconds. StartBuff adds a cycle or restarts from one, and Thread or
 * ContinueThread runs a cycle, takes one off amount and calls ContinueBuff, which starts another
 * cycle or ends the buff. midThread tells BuffController which icons to lay out. Buffs marked
 * customBuff route start and continue through SendMessage to a sibling component that replaces
 * this logic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Buff : MonoBehaviour
{
    public CanvasGroup cg;
    public float cycleTime;
    public int amount;
    public Text amountText;
    public Image fill;

    public bool midThread;
    public bool resetsIfStartedMidThread;
    public bool customBuff;

    [Header("[Only for Admin Buffs] ============================================================")]
    public bool isAdminBuff;
    public OfficeController.GroupType groupType;

    public void StartBuff()
    {
        if (!customBuff)
        {
            if (!resetsIfStartedMidThread)
            {
                // Stacks: if a cycle is already running only the count goes up, and the running
                // Thread picks up the extra cycle through ContinueBuff.
                amount += 1;
            }
            else if (resetsIfStartedMidThread)
            {
                // Stops the running cycle before amount is set back to 1, which clears midThread
                // so the check below starts a fresh Thread.
                ForceEndBuff();
                amount = 1;
            }

            // The count label is only written from 2 up, so one cycle shows no number.
            if (amount > 1)
            {
                amountText.text = amount.ToString();
            }
            if (!midThread)
            {
                StartCoroutine("Thread");
            }
        }
        else if (customBuff)
        {
            // A method named StartCustomBuff must exist on a component of this GameObject, such as
            // BuffOutOfMoney.
            SendMessage("StartCustomBuff");
        }
    }

    public void ContinueBuff()
    {
        if (!customBuff)
        {
            // Chained after each cycle: with amount 2 one cycle leaves 1 and runs again, then 0
            // leads to EndBuff.
            if (amount > 0)
            {
                StartCoroutine("Thread");
            }
            else if (amount == 0)
            {
                EndBuff();
            }
        }
        else if (customBuff)
        {
            SendMessage("ContinueCustomBuff");
        }
    }

    /// <summary>
    /// Normal end: hides the icon, re-packs the bar and, for admin buffs only, tells the office
    /// controller which group's buff finished.
    /// </summary>
    public void EndBuff()
    {
        midThread = false;
        HideCG();
        Global.buffController.UpdatePosition();
        if (isAdminBuff)
        {
            Global.officeController.BuffEnded(groupType);
        }
    }

    /// <summary>
    /// Unlike EndBuff, this does not notify the office controller and keeps amount.
    /// </summary>
    public void ForceEndBuff()
    {
        midThread = false;
        HideCG();
        Global.buffController.UpdatePosition();
        StopAllCoroutines();
    }

    public void ForceEndAndClearBuff()
    {
        amount = 0;
        midThread = false;
        HideCG();
        Global.buffController.UpdatePosition();
        StopAllCoroutines();
    }

    /// <summary>
    /// _timeLeft is a fraction of cycleTime: with cycleTime 60 and 0.25, 15 seconds remain and the
    /// fill starts at 0.75. The coroutine runs to its first yield inside this call, so midThread is
    /// already true when the caller re-packs positions.
    /// </summary>
    public void ContinueBuffFromLoad(int _amount, float _timeLeft)
    {
        amount = _amount;
        float timeLeft = _timeLeft * cycleTime;
        StartCoroutine("ContinueThread", timeLeft);
    }

    public IEnumerator Thread()
    {
        midThread = true;
        ShowCG();
        float start = cycleTime;
        amountText.text = string.Empty;
        if (amount > 1)
        {
            amountText.text = amount.ToString();
        }

        for(float i = start; i > 0; i -= Time.deltaTime)
        {
            // Fill goes from 0 to 1 as i counts down from cycleTime.
            fill.fillAmount = 1 - (i / start);
            yield return null;
        }
        
        fill.fillAmount = 1;
        amount -= 1;
        amountText.text = string.Empty;
        if (amount > 1)
        {
            amountText.text = amount.ToString();
        }
        // Cleared before ContinueBuff so that EndBuff or a new Thread sees the buff as idle.
        midThread = false;
        HideCG();
        ContinueBuff();
    }

    public IEnumerator ContinueThread(float _timeLeft)
    {
        midThread = true;
        ShowCG();
        float start = cycleTime;
        amountText.text = string.Empty;
        if (amount > 1)
        {
            amountText.text = amount.ToString();
        }

        // Same as Thread, but the countdown starts from the saved remaining time while the fill is
        // still measured against the full cycleTime.
        for (float i = _timeLeft; i > 0; i -= Time.deltaTime)
        {
            fill.fillAmount = 1 - (i / start);
            yield return null;
        }

        fill.fillAmount = 1;
        amount -= 1;
        amountText.text = string.Empty;
        if (amount > 1)
        {
            amountText.text = amount.ToString();
        }
        midThread = false;
        HideCG();
        ContinueBuff();
    }

    /// <summary>
    /// Hiding also turns off raycasts and interaction, so a hidden icon cannot be hovered or
    /// clicked.
    /// </summary>
    public void HideCG()
    {
        cg.alpha = 0;
        cg.blocksRaycasts = false;
        cg.interactable = false;
    }

    public void ShowCG()
    {
        cg.alpha = 1;
        cg.blocksRaycasts = true;
        cg.interactable = true;
    }
}
