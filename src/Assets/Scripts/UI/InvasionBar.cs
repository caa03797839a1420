/*
 * A pooled screen-space health bar that follows one AIController's head. SetShowHP binds the bar
 * to its target and restarts the follow coroutine. The bar hides and returns to
 * InvasionUIManager's inactive pool when stopped for its current target or when that target is
 * null.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class InvasionBar : MonoBehaviour{
	public Image fill;
	public AIController aic;
	public CanvasGroup cg;
	public Vector3 offSet;
	private IEnumerator ShowHP;

	public void SetShowHP(AIController _aic){
		aic = _aic;
		aic.ib = this;
		if(ShowHP != null)
			StopCoroutine(ShowHP);
		ShowHP = ShowHPCo();
		StartCoroutine(ShowHP);
	}
	public void StopShowHP(AIController _aic){
		// Calls for any other controller are ignored, so a bar already rebound to a new target
		// stays shown.
		if(_aic == aic){
			if(ShowHP != null)
				StopCoroutine(ShowHP);
			cg.alpha = 0;
			Global.invasionUI.AddBackToInactive(this);
		}
	}

	/// <summary>
	/// The fill is the ratio of hp to max hp; for example, 30 of 120 gives 0.25.
	/// </summary>
	public void SetFill(float _hp, float _maxHp){
		float fillA = _hp/_maxHp;
		fill.fillAmount = fillA;
	}

	public IEnumerator ShowHPCo(){
		yield return null;
		cg.alpha = 1;
		while(aic != null){
			transform.position = Global.controller.WorldToScreen(aic.headRef.position + offSet);
			yield return null;
		}
		cg.alpha = 0;
		Global.invasionUI.AddBackToInactive(this);
	}
}
