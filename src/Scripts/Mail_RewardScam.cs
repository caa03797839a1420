/*
 * Panel for a reward scam mail. Yes applies the scam's gold and reputation costs and rewards, logs
 * gold in this month's misc total, and posts two quick messages; no posts only the scam's refusal
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mail_RewardScam : MonoBehaviour
{
	public Text fromText;

	public Text dateText;

	public Text titleText;

	public Text contentText;

	public Text yesButtonText;

	public Text noButtonText;

	public int scamRef;

	public void SayYesToScam()
	{
        // The scam index comes from the currently selected mail, not from scamRef.
        Scam scam = Global.scamController.scamList[Global.mailController.currentSelectedMail.scam];
		if (scam.goldCost > 0)
		{
			Global.money.AddGold(-scam.goldCost);
			// Misc rises by gold spent and falls by gold gained; with cost 20 and reward 50, gold
			// ends up 30 higher and misc 30 lower.
			Global.policy.thisMonth.misc += scam.goldCost;
		}
		if (scam.reputationCost > 0)
		{
			Global.tavern.AddRep(-scam.reputationCost);
		}
		if (scam.goldReward > 0)
		{
			Global.money.AddGold(scam.goldReward);
			Global.policy.thisMonth.misc += -scam.goldReward;
		}
		if (scam.reputationReward > 0)
		{
			Global.tavern.AddRep(scam.reputationReward);
		}
		QuickMsg quickMsg = new QuickMsg();
		quickMsg.colorRef = 3;
		quickMsg.textContent = scam.yesMessage;
		Global.quickMsgController.AddMsg(quickMsg);
		QuickMsg quickMsg2 = new QuickMsg();
		quickMsg2.colorRef = 3;
		// With reward 50 and cost 20 this builds "You gained 50 Gold and lost 20 Gold."
		string text = string.Empty;
		if (scam.goldReward > 0)
		{
			text = text + "You gained " + scam.goldReward.ToString() + " Gold";
		}
		if (scam.reputationReward > 0)
		{
			text = text + "You gained " + scam.reputationReward.ToString() + " reputation";
		}
		if (scam.goldCost > 0)
		{
			text = text + " and lost " + scam.goldCost.ToString() + " Gold.";
		}
		if (scam.reputationCost > 0)
		{
			text = text + " and lost " + scam.reputationCost.ToString() + " reputation.";
		}
		quickMsg2.textContent = text;
		Global.quickMsgController.AddMsg(quickMsg2);
	}

	public void SayNoToScam()
	{
		// Refusing changes no gold or reputation.
		Scam scam = Global.scamController.scamList[Global.mailController.currentSelectedMail.scam];
		QuickMsg quickMsg = new QuickMsg();
		quickMsg.colorRef = 3;
		quickMsg.textContent = scam.noMessage;
		Global.quickMsgController.AddMsg(quickMsg);
	}
}
