/*
 * Shows a reputation label that floats above a transform on screen. It fades in, follows the
 * transform each frame and fades out once that transform is destroyed, then hands itself back
 * through Global.bubble.AddQuitToQueue. Both initializers reset alpha and text and start
 * PositionBubble and Animate side by side. The end of Animate stops the stored PositionBubble
 * routine, so PosCo must be set before Animate can finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuitBox : MonoBehaviour
{
	public CanvasGroup cg;
	public Text repText;
	IEnumerator PosCo;
	
	public void Initialize(Transform pos, float _vertOffSet, float _rep)
	{
		cg.alpha = 0.0f;
		string repName = string.Empty;
        string sign = string.Empty;
        // Only values of at least 1 get a plus sign, and F0 rounds to whole numbers: 2.6 shows
        // "+3", 0.4 shows "0" and -2 shows "-2".
        if (_rep >=1.0f)
        {
            sign = "+";
        }
        repName = repName + sign + _rep.ToString("F0"); 
        repText.text = repName;

		PosCo = PositionBubble(pos, _vertOffSet);
		StartCoroutine(PosCo);
		StartCoroutine("Animate", pos);
	}
	
	public void InitializeForNonGuest(Transform pos, float _vertOffSet)
	{
		cg.alpha = 0.0f;
		string repName = string.Empty;
		repText.text = repName;
		
		PosCo = PositionBubble(pos, _vertOffSet);
		StartCoroutine(PosCo);
		StartCoroutine("Animate", pos);
	}
	
	public IEnumerator PositionBubble(Transform _pos, float verticalOffset)
	{
		Vector3 up = new Vector3(0.0f, 2.2f, 0.0f);
		while(_pos != null)
		{
			transform.position = Global.controller.WorldToScreen(_pos.position + up);
			yield return null;
		}
	}
	
	public IEnumerator Animate(Transform _pos)
	{
		yield return null;
		yield return null;
		// Alpha rises at three times frame time, so the fade-in lasts about a third of a second.
		for(float i = 0.0f; i < 1.0f; i+= Time.deltaTime*3)
		{
			cg.alpha = i;
			yield return null;
		}
		cg.alpha = 1.0f;
		yield return null;
		
		// Holds full opacity until the tracked transform is destroyed, since Unity's overloaded
		// null check then makes _pos compare equal to null.
		while(_pos != null)
		{
			yield return null;
		}
		for(float i = 1.0f; i > 0.0f; i-= Time.deltaTime*3)
		{
			cg.alpha = i;
			yield return null;
		}
		cg.alpha = 0.0f;
		Global.bubble.AddQuitToQueue(this);
		StopCoroutine(PosCo);
	}
}
