/*
 * Shows a floating label for a gold change pinned to a world position. Initialize or
 * InitializeRefund sets the sprite, colour and text, then starts Animate. Animate follows the
 * point in screen space while drifting upward, scales along goldBarCurve for three seconds, fades
 * out over one second, waits one more, and then gives itself to Global.money's queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Goldbar : MonoBehaviour{

	public CanvasGroup cg;
	public Text amountText;
	public Color posColor;
	public Color negColor;
	public Color refundColor;

	private Vector3 offSet;

	private Vector3 movementSpeed = new Vector3(0, 45, 0);

	private Vector3 defaultoffSet = new Vector3(0, 40, 0);

	public Sprite[] goldImg;

	public Image goldImgBase;

	/// <summary>
	/// -1 matches no sprite index, so the first Initialize always assigns a sprite.
	/// </summary>
	public int currentGoldImg = -1;

	public void Initialize(Vector3 pos, int amount, int imgType) {
		if (imgType != currentGoldImg) {
			goldImgBase.sprite = goldImg[imgType];
			currentGoldImg = imgType;
		}
		// Zero takes the positive colour and shows as "+0".
		if (amount >= 0) {
			amountText.color = posColor;
			amountText.text = "+" + amount.ToString();
		}else if (amount < 0) {
			amountText.color = negColor;
			amountText.text = amount.ToString();
		}

		StartCoroutine(Animate(pos));
	}

	public void InitializeRefund(Vector3 pos, int amount) {
		amountText.color = refundColor;
		amountText.text = "<size=9>Refund</size> +"  + amount.ToString();
		goldImgBase.sprite = goldImg[0];
		StartCoroutine(Animate(pos));
	}

	public IEnumerator Animate(Vector3 _pos) {

		offSet = defaultoffSet;
		transform.position = Global.controller.WorldToScreen(_pos) + offSet;
		yield return null; //Prevents the ref transform from returning offscreen as i checked

		cg.alpha = 1;
		transform.localScale = Vector3.one;

		// Unscaled time keeps the label moving even when the game's time scale is zero. At 45
		// units per second, the label ends about 220 units above the point.
		for (float i = 0; i < 3f; i+= Time.unscaledDeltaTime) {
			offSet += movementSpeed * Time.unscaledDeltaTime;
			transform.position = Global.controller.WorldToScreen(_pos) + offSet;
			transform.localScale = Vector3.one * Global.money.goldBarCurve.Evaluate(i);
			yield return null;
		}

		transform.localScale = Vector3.one;

		for (float i = 0; i < 1f; i+= Time.unscaledDeltaTime) {

			offSet += movementSpeed * Time.unscaledDeltaTime;
			cg.alpha = 1f - i;
			transform.position = Global.controller.WorldToScreen(_pos) + offSet;
			yield return null;
		}
		cg.alpha = 0;

		yield return new WaitForSeconds(1f);
		Global.money.AddGoldbarToQueue(this);
	}
}
