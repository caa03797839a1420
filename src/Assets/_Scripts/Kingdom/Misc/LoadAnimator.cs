/*
 * Drives the loading screen: a looping horse animation, click-to-cycle tips and a percentage
 * readout. It also provides coroutines that fade the two canvas groups, cg and secCG, in and out.
 * Callers run ShowCurtain or ShowCurtainOnly to cover the screen and KillCurtain to uncover it,
 * and can then poll curtainCleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadAnimator : MonoBehaviour
{
	public Sprite[] horse;
	public Image horseSprite;
	public Text loadText;
	public Text tipText;
	public CanvasGroup cg;
	public CanvasGroup secCG;

	public List<string> tipTexts = new List<string>();
	public bool curtainCleared;

	[HideInInspector]
	public bool isLevel = true;

	IEnumerator LoadFiller;
	Coroutine animateRoutine;
	Coroutine showTipRoutine;

	void Awake()
	{
		Global.loadAnimator = this;
		// Starts fully opaque and blocking input, so the screen is covered from the first frame.
		if (isLevel)
		{
			cg.alpha = 1f;
			cg.interactable = true;
			cg.blocksRaycasts = true;
		}

		animateRoutine = StartCoroutine(Animate());
		showTipRoutine = StartCoroutine(ShowTip());
	}

	public IEnumerator ShowTip()
	{
		int rand = UnityEngine.Random.Range(0, tipTexts.Count);
		ShowTipText(rand);

		while (true)
		{
			if (Input.GetKeyDown(KeyCode.Mouse0))
			{
				rand++;
				if (rand >= tipTexts.Count)
				{
					rand = 0;
				}
				ShowTipText(rand);
			}
			yield return null;
		}
	}

	public void ShowTipText(int _num)
	{
		tipText.text = "TIP : " + tipTexts[_num];
	}

	public IEnumerator Animate()
	{
		// Resumes from the frame index saved in Global.loadAnimRef, so the horse continues where
		// an earlier loading screen left off; realtime waits keep it running when the time scale
		// is zero.
		int num = Global.loadAnimRef;
		while (true)
		{
			horseSprite.sprite = horse[num];

			num++;
			if (num == horse.Length)
			{
				num = 0;
			}
			Global.loadAnimRef = num;
			yield return new WaitForSecondsRealtime(0.03f);
		}
	}

	public IEnumerator KillCurtain()
	{
		yield return null;
		// Fades secCG and the gallop sound out over about one unscaled second, waits a second and
		// removes the gallop source. It then fades cg twice as fast before releasing input and
		// stopping both loops.
		for (float i = 1f; i > 0f; i -= Time.unscaledDeltaTime)
		{
			secCG.alpha = i;
			if (Global.horseGallop != null)
			{
				Global.horseGallop.volume = 0.5f * i;
			}
			yield return null;
		}
		secCG.alpha = 0f;
		if (Global.horseGallop != null)
		{
			Global.horseGallop.volume = 0f;
		}
		yield return new WaitForSecondsRealtime(1f);
		if (Global.horseGallop != null)
		{
			Destroy(Global.horseGallop.gameObject);
		}
		for (float i = 1f; i > 0f; i -= Time.unscaledDeltaTime * 2)
		{
			cg.alpha = i;
			yield return null;
		}
		cg.alpha = 0f;
		cg.blocksRaycasts = false;
		cg.interactable = false;

		if (animateRoutine != null)
		{
			StopCoroutine(animateRoutine);
		}
		if (showTipRoutine != null)
		{
			StopCoroutine(showTipRoutine);
		}

		// curtainCleared is set only after the frame ends, once cg is already at zero alpha.
		yield return new WaitForEndOfFrame();
		curtainCleared = true;
	}

	public IEnumerator ShowCurtain()
	{
		// Blocks input before the fade begins, so clicks cannot pass through while the screen is
		// being covered.
		cg.blocksRaycasts = true;
		cg.interactable = true;

		yield return null;
		for (float i = 0f; i < 1; i += Time.unscaledDeltaTime)
		{
			cg.alpha = i;
			yield return null;
		}
		cg.alpha = 1f;
		yield return new WaitForSecondsRealtime(1f);
		for (float i = 0f; i < 1; i += Time.unscaledDeltaTime * 2)
		{
			secCG.alpha = i;
			yield return null;
		}
		secCG.alpha = 1f;
	}

	public IEnumerator ShowCurtainOnly()
	{
		yield return null;
		secCG.alpha = 0f;
		cg.blocksRaycasts = true;
		cg.interactable = true;

		yield return null;
		for (float i = 0f; i < 1; i += Time.unscaledDeltaTime)
		{
			cg.alpha = i;
			yield return null;
		}
		cg.alpha = 1f;
	}

	/// <summary>
	/// Stops any running filler so only one counts at a time. With _continue, the new one climbs 10
	/// percent per real second from _num and holds at _max, so SetLoadFill(40, 60) shows 60 after
	/// two seconds.
	/// </summary>
	public void SetLoadFill(int _num, int _max, bool _continue = true)
	{
		loadText.text = "LOADING..." + _num.ToString() + "%";
		if (LoadFiller != null)
		{
			StopCoroutine(LoadFiller);
		}
		
		if (_continue)
		{
			LoadFiller = LoadFillerCo(_num, _max);
			StartCoroutine(LoadFiller);
		}
	}

	public IEnumerator LoadFillerCo(int _num, int _max)
	{
		float currentNum = _num;
		while (true)
		{
			currentNum += Time.unscaledDeltaTime * 10;
			if (currentNum >= _max)
			{
				currentNum = _max;
			}

			loadText.text = "LOADING..." + currentNum.ToString("F0") + "%";
			yield return null;
		}
	}
}
