/*
 * Panel for an invasion mail. Each button writes one response into the EnemyProfile of the mail
 * the controller has selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Mail_Invader : MonoBehaviour
{
	public Text fromText;

	public Text dateText;

	public Text titleText;

	public Text contentText;

	public Text btnProvokeText;

	public Text btnRejectText;

	/// <summary>
	/// These handlers require the selected mail to carry a non-null ep; none of them trashes the
	/// mail.
	/// </summary>
	public void Provoke()
	{
		Global.mailController.currentSelectedMail.ep.progress = EnemyProfile.Progress.Provoked;
	}

	public void Reject()
	{
		Global.mailController.currentSelectedMail.ep.progress = EnemyProfile.Progress.Rejected;
	}

	public void Stall()
	{
		Global.mailController.currentSelectedMail.ep.progress = EnemyProfile.Progress.Stalled;
	}

	public void Accept()
	{
		Global.mailController.currentSelectedMail.ep.progress = EnemyProfile.Progress.Accepted;
	}
}
