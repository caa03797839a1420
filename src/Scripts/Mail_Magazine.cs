/*
 * Magazine mail panel whose Unsubscribe cancels currentMag and trashes the open mail.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Mail_Magazine : MonoBehaviour
{
	public Text fromText;

	public Text dateText;

	public Text titleText;

	public TMP_Text contentText;

	public int currentMag;

    public Image magImg;

	public void Unsubscribe()
	{
		Global.magazineController.Unsubscribe(currentMag);
		Global.mailController.TrashCurrentMail();
	}
}
