/*
 * Custom logic for the out-of-money buff, called through SendMessage from Buff. Each cycle cuts
 * reputation by reputationLossAmount and starts one Buff cycle; when a cycle ends the buff repeats
 * while gold is below zero and ends once gold is zero or more.
 */
using UnityEngine;

public class BuffOutOfMoney : MonoBehaviour
{
    private Buff rootBuff;
    public float reputationLossAmount = 10f;

    private void Awake()
    {
        rootBuff = GetComponent<Buff>();
    }

    public void StartCustomBuff()
    {
        // The midThread guard means starting it again during a cycle neither restarts it nor takes
        // reputation a second time.
        if (!rootBuff.midThread)
        {
            rootBuff.amount = 1;
            rootBuff.StartCoroutine(rootBuff.Thread());
            Global.tavern.AddRep(-reputationLossAmount);
        }
    }

    public void ContinueCustomBuff()
    {
        if (Global.money.gold < 0)
        {
            StartCustomBuff();
        }
        else if (Global.money.gold >= 0)
        {
            // Setting amount to zero keeps the count clear for the next time money runs out.
            rootBuff.amount = 0;
            rootBuff.EndBuff();
        }
    }
}
