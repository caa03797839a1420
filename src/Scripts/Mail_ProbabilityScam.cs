/*
 * Panel whose Unsubscribe passes currentMag to the magazine controller, then trashes the open
 * mail.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mail_ProbabilityScam : MonoBehaviour
{
	public Text fromText;

	public Text dateText;

	public Text titleText;

	public Text contentText;

	public int currentMag;

	public void Unsubscribe()
	{
		Global.magazineController.Unsubscribe(currentMag);
		Global.mailController.TrashCurrentMail();
	}
}
