/*
 * Panel for a staff raise request. Granting passes intAmount to the target's AI_staff; refusing
 * fires that staff member. Either choice then trashes this panel's own mail rather than the
 * selected one.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mail_StaffRaise : MonoBehaviour
{
	public Text fromText;

	public Text dateText;

	public Text titleText;

	public Text contentText;

	public Image abilityBar;

	public Text wageText;

	public Text raiseText;

	public Text newWageText;

	public Mail mail;

	public void BtnGiveRaise()
	{
		mail.targetAI.gameObject.GetComponent<AI_staff>().ReceivedRaise(mail.intAmount);
		Global.mailController.TrashMail(mail);
	}

	public void BtnNoRaise()
	{
		Global.staff.FireStaff(mail.targetAI);
		Global.mailController.TrashMail(mail);
	}

	public void StartCamFollow(AIController _ai)
	{
		Global.spotCamController.FollowObj(_ai.transform);
	}
}
