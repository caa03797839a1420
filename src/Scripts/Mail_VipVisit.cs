/*
 * Panel for a VIP visit mail. Its two buttons pass the player's choice to the third-party
 * controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mail_VipVisit : MonoBehaviour
{
	public Text fromText;

	public Text dateText;

	public Text titleText;

	public Text contentText;

	public void BtnAllowVisit()
	{
		Global.thirdParty.AllowVisit();
	}

	public void BtnDontAllowVisit()
	{
		Global.thirdParty.RefuseVisit();
	}
}
