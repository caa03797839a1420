/*
 * Pops up the level objective bubble. The message is copied from Global.currentLevel only on the
 * first show; after that the canvas group scales and fades in along shared curves. Hiding drops
 * alpha to zero at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveBubble : MonoBehaviour {
	public Text objectiveText;
	bool hasUpdatedText = false;

    public CanvasGroup cg;

	public void ShowBubble() {
		if (!hasUpdatedText) {
			objectiveText.text = Global.currentLevel.levelObjectiveMessage;
			hasUpdatedText = true;
		}

		StartCoroutine("BubbleAnim");
	}

	public IEnumerator BubbleAnim() {
		float start = cg.alpha;

		// The loop starts from the current alpha, so a half-shown bubble resumes instead of
		// restarting. It uses unscaled time and so is unaffected by Time.timeScale.
		for (float i = start; i < 1; i += Time.unscaledDeltaTime * 2.2f) {
			cg.transform.localScale = Vector3.one * Global.panel.showCurve.Evaluate(i);
			cg.alpha = Global.panel.alphaCurve.Evaluate(i);
			yield return null;
		}

		cg.alpha = 1;
	}

	public void HideBubble() {
		StopAllCoroutines();
		cg.alpha = 0;
	}
}
