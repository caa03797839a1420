/*
 * Cycles an Image through a sprite sheet forever, waiting frameDelay real seconds per frame, so it
 * keeps playing when the time scale is zero. SetDelay eases frameDelay between two values along
 * one of the curve entries while the loop keeps reading it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteAnimator : MonoBehaviour {
	public Sprite[] sheet;
	public Image baseImg;
	public float frameDelay=0.05f;
	public AnimationCurve[] curve;

	[ContextMenu("Test")]
	public void TestAnimation() {
		StartCoroutine("AnimateCo");
	}

	public void StartAnimation() {
		StartCoroutine("AnimateCo");
	}

	public void StopAnimation() {
		StopAllCoroutines();
	}

	public IEnumerator AnimateCo() {
		while(true) {
			for(int a=0;a<sheet.Length;a++) {
				baseImg.sprite = sheet[a];
				yield return new WaitForSecondsRealtime(frameDelay);
			}
		}
	}

	public void SetDelay(float _start, float _end, float _duration, int _curve) {
		StartCoroutine(SpeedCo(_start,_end,_duration,_curve));
	}

	public IEnumerator SpeedCo(float _start, float _end, float _rate, int _curve) {
		// _rate is progress per real second: at 2 the change finishes in about half a second.
		for(float i=0f;i<1f;i+=Time.unscaledDeltaTime*_rate) {
			frameDelay = Mathf.Lerp(_start,_end,curve[_curve].Evaluate(i));
			yield return null;
		}
		frameDelay=_end;
	}
}
