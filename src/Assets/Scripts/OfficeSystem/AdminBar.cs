/*
 * A buff bar in the office panel that shows duration and gold cost and reports clicks to
 * Global.officeController.BarSelected. It has three looks: no mark, a tick, or a cross that dims
 * the bar to 0.4 alpha and blocks input. Each look has an immediate form and a faded form; the
 * faded forms keep their coroutine in Transition so that a new fade stops the previous one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdminBar : MonoBehaviour
{
	public OfficeController.GroupType group;
	/// <summary>
	/// Index 0 is shown by the tick states and index 1 by the cross states.
	/// </summary>
	public GameObject[] tickObj;
	public CanvasGroup baseBar;
	public Text durationText;
	public Text goldText;

	[Header("[Buff Details] ===================================================================")]
	[Multiline]
	public string buffName;
	public int refNum;
	public float duration;
	public int goldCost;
	
	private IEnumerator Transition;

	[Header("[Coupon Only] ==============================================================================")]
	public CouponType couponType;
	public enum CouponType
	{
		Drink, Gym, ArcaneStudy, Archery, Spa, Bard, Jester
	}

	private void Awake()
	{
		// F0 shows whole numbers, so a duration of 12.6 reads 13.
		durationText.text = duration.ToString("F0");
		goldText.text = goldCost.ToString();
	}

	public void Clicked()
	{
		Global.officeController.BarSelected(this);
	}

	public void ShowNothingImmediate()
	{
		if(gameObject.activeSelf)
		{
			tickObj[0].SetActive(false);
			tickObj[1].SetActive(false);
			baseBar.alpha = 1f;
			baseBar.interactable = true;
			baseBar.blocksRaycasts = true;
		}
	}

	public void ShowNothing()
	{
		// An inactive bar is left as it is, since a coroutine cannot start on an inactive object.
		if(gameObject.activeSelf)
		{
			tickObj[0].SetActive(false);
			tickObj[1].SetActive(false);
			if(Transition != null)
			{
				StopCoroutine(Transition);
			}
			Transition = TransitionCo(true);
			StartCoroutine(Transition);
		}
	}

	public void ShowTickImmediate()
	{
		tickObj[0].SetActive(true);
		tickObj[1].SetActive(false);
		baseBar.alpha = 1f;
		baseBar.interactable = true;
		baseBar.blocksRaycasts = true;
	}

	public void ShowTick()
	{
		tickObj[0].SetActive(true);
		tickObj[1].SetActive(false);
		if(Transition != null)
		{
			StopCoroutine(Transition);
		}
		Transition = TransitionCo(true);
		StartCoroutine(Transition);
	}

	public void ShowCrossImmediate()
	{
		tickObj[0].SetActive(false);
		tickObj[1].SetActive(true);
		baseBar.alpha = 0.4f;
		baseBar.interactable = false;
		baseBar.blocksRaycasts = false;
	}

	public void ShowCross()
	{
		tickObj[0].SetActive(false);
		tickObj[1].SetActive(true);
		if(Transition != null)
		{
			StopCoroutine(Transition);
		}
		Transition = TransitionCo(false);
		StartCoroutine(Transition);
	}

	public IEnumerator TransitionCo(bool _show)
	{
		if(_show)
		{
			float startAlpha = baseBar.alpha;

			// Fade time is 1 / showSpeed seconds whatever the start alpha, e.g. 0.25 s at speed 4;
			// unscaled time keeps it running when the time scale is 0. Input is enabled only once
			// the bar is fully shown.
			for(float i = 0; i < 1; i += Time.unscaledDeltaTime * Global.officeController.showSpeed)
			{
				baseBar.alpha = Mathf.Lerp(startAlpha, 1, i);

				yield return null;
			}
			baseBar.alpha = 1f;
			baseBar.interactable = true;
			baseBar.blocksRaycasts = true;
		}
		else if(_show == false)
		{
			// Input is blocked before the fade to 0.4 starts, so a dimming bar cannot be clicked.
			baseBar.interactable = false;
			baseBar.blocksRaycasts = false;
			float startAlpha = baseBar.alpha;

			for(float i = 0; i < 1; i += Time.unscaledDeltaTime * Global.officeController.hideSpeed)
			{
				baseBar.alpha = Mathf.Lerp(startAlpha, 0.4f, i);

				yield return null;
			}
			baseBar.alpha = 0.4f;
		}
	}

	/// <summary>
	/// Editor menu setup: child 1's first child is the gold text and its second child the duration
	/// text.
	/// </summary>
	[ContextMenu("Set Text UI")]
	public void SetUI()
	{
		goldText = transform.GetChild(1).GetChild(0).GetComponent<Text>();
		durationText = transform.GetChild(1).GetChild(1).GetComponent<Text>();
	}
}
