/*
 * Panel for the end-of-round mail. Its button starts the tavern's ToNextLevel coroutine.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mail_EndOfRound : MonoBehaviour
{
	public Text fromText;

	public Text dateText;

	public Text titleText;

	public Text contentText;

	public void BtnEndRound()
	{
        // Running on the tavern object keeps the coroutine alive if this panel is disabled.
        Global.tavern.StartCoroutine("ToNextLevel");
	}
}
