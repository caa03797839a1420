/*
 * Holds the sender, date, title and body fields of a plain letter.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mail_Letter : MonoBehaviour
{
	public Text fromText;

	public Text dateText;

	public Text titleText;

	public Text contentText;
}
