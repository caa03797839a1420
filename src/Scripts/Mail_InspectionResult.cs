/*
 * Holds text fields and gold and reputation amounts for an inspection result mail.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mail_InspectionResult : MonoBehaviour
{
	public Text fromText;

	public Text dateText;

	public Text titleText;

	public Text contentText;

	public Text resultText;

	public Text scoreText;

	public int goldAdd;

	public float reputationAdd;
}
