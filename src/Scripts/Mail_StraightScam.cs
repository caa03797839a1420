/*
 * Straight scam panel. Accepting deducts the eventMoney of the scam at scamRef from gold and adds
 * it to this month's misc total.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mail_StraightScam : MonoBehaviour
{
	public Text fromText;

	public Text dateText;

	public Text titleText;

	public Text contentText;

	public Text buttonText;

	public int scamRef;

	public void AcceptScam()
	{
		Global.money.AddGold(-Global.scamController.scamList[scamRef].eventMoney);
		Global.policy.thisMonth.misc += Global.scamController.scamList[scamRef].eventMoney;
	}
}
