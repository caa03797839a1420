/*
 * Turns one magazine subscription on or off by index in the magazine controller and updates its
 * tick and next-volume label.
 */
using UnityEngine;
using UnityEngine.UI;

public class Subscription : MonoBehaviour
{
	public GameObject toggleObj;
	public Text volText;
	public int refNum;

    public void Toggle(){
		Global.magazineController.subscribed[refNum]=!Global.magazineController.subscribed[refNum];
		Reflect();
	}

	public void Reflect(){
		toggleObj.SetActive(Global.magazineController.subscribed[refNum]);
		// The label shows lastVol plus one, so a lastVol of 2 displays 3.
		volText.text=string.Format(Global.magazineController.m.mags[refNum].magAddVol, (Global.magazineController.lastVol[refNum]+1).ToString());
	}
}
