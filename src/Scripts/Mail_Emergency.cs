/*
 * Panel for an emergency mail. Yes registers the emergency with the guest system, then trashes the
 * mail; no only trashes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mail_Emergency : MonoBehaviour
{
	public Text fromText;

	public Text dateText;

	public Text titleText;

	public Text contentText;

	public Emergency emergency;

	public void YesToEmergency()
	{
		Global.guest.AddEmergency(emergency);
		Global.mailController.TrashCurrentMail();
	}

	public void NoToEmergency()
	{
		Global.mailController.TrashCurrentMail();
	}
}
