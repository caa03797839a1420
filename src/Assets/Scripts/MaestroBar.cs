/*
 * Fills one UI row for an AI_Maestro: name, type icon, happiness, contract terms, remaining time,
 * and a hire or fire button depending on whether it is contracted. Both buttons change the
 * contract and then call Global.staffManager.UpdateCurrentPanel.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaestroBar : MonoBehaviour
{

    public Text barName;
    public Text barPos;
    public Image remContractBar;
    public Text remText;
    public Text contractText;
    public Text contractAmount;
    public Text expenseAmount;
    public Image[] maestroIcon;
    public Text happiness;
    public Emoticon emoticon;

    public GameObject hireBtn;
    public GameObject fireBtn;
    
    public Image colorIcon;

    [HideInInspector]
    public AI_Maestro aim;

    public void HireMaestro()
    {
        aim.MakeContract();
        Global.staffManager.UpdateCurrentPanel();
    }

    public void FireMaestro()
    {
        aim.EndContract();
        Global.staffManager.UpdateCurrentPanel();
    }

    public void SetMaestro(AI_Maestro _aim, int _num)
    {
        aim = _aim;
        aim.UpdateContract();
        barName.text = aim.mName;

        SetIcon();

        happiness.text = aim.GetComponent<AIController>().happiness.ToString("F0");
        emoticon.SetEmoticon(aim.GetComponent<AIController>().happiness);

        if (aim.contracted)
        {
            hireBtn.SetActive(false);
            fireBtn.SetActive(true);
            contractText.text = aim.contractMonth.ToString() + " month contract";
            contractAmount.text = aim.contractAmount.ToString();
            float tempRem = aim.remaining;

            if (tempRem > 0)
            {
                // The bar shows the remaining share of the contract, from 0 to 1 as long as
                // remaining does not exceed contract.
                remContractBar.fillAmount = aim.remaining / aim.contract;
                // Remaining time splits into whole months of Global.date.monthDuration and days,
                // counting a month as 30 days. With monthDuration 60 and remaining 150, tempMonth
                // is 2 and 30 is left over, so tempDay is 15 and the text reads "2m 15d rem.".
                int tempMonth = (int)(tempRem / Global.date.monthDuration);
                tempRem -= tempMonth * Global.date.monthDuration;
                int tempDay = (int)(tempRem / Global.date.monthDuration * 30f);

                if (tempMonth > 0)
                {
                    remText.text = tempMonth.ToString() + "m " + tempDay.ToString() + "d rem.";
                }
                else if (tempMonth <= 0)
                {
                    remText.text = tempDay.ToString() + "d rem.";
                }
            }

            else if (tempRem == 0)
            {
                remText.text = "Expired";
                remContractBar.fillAmount = 0;
            }

            expenseAmount.text = aim.expenseAmount.ToString();
        }

        else if (!aim.contracted)
        {
            hireBtn.SetActive(true);
            fireBtn.SetActive(false);
            remContractBar.fillAmount = 0;
            contractText.text = aim.contractMonth.ToString() + " month contract";
            contractAmount.text = aim.contractAmount.ToString();
            remText.text = "Looking for";
            expenseAmount.text = "0";
        }
    }

    void SetIcon()
    {
        for (int i = 0; i < maestroIcon.Length; i++)
        {
            // Only the icon whose index equals the numeric value of aim.type stays enabled.
            if ((int)aim.type == i)
            {
                maestroIcon[i].enabled = true;
            }
            else if ((int)aim.type != i)
            {
                maestroIcon[i].enabled = false;
            }
        }
        // Type 0 also takes a colour sprite from staffManager.bardColor by the AI's colorRef;
        // other types leave colorIcon unchanged.
        if ((int)aim.type == 0)
        {
            colorIcon.sprite = Global.staffManager.bardColor[aim.GetComponent<AIController>().colorRef];
        }
    }
}
