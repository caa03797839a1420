/*
 * Holds the sender, date, title and body fields of a status report.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mail_StatusReport : MonoBehaviour
{
	public Text fromText;

	public Text dateText;

	public Text titleText;

	public Text contentText;

	public void BtnGiveRaise()
	{
	}

	public void BtnNoRaise()
	{
	}
}
