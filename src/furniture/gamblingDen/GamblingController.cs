/*
 * Decides gambling den wins with a cycling counter rather than an independent roll per play. It
 * also shows the jackpot coin and a UI overlay that follows it on screen. CheckIfWon steps
 * currentNum from 0 to probMax−1 and wins whenever the counter equals winNum. ChangedWinProb
 * shortens the cycle according to the policy level. The controller registers itself in Global on
 * Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamblingController : MonoBehaviour {
	public int probMax = 100;
	public int winNum;
	public bool winNumGenerated;
	public int currentNum;
	public Transform coinRoot;
	public Animator coinAnimator;

	public GameObject jackPotUIOverlay;

	void Awake(){
		Global.gamblingController = this;
	}

	public bool CheckIfWon() {
		bool won = false;

		// While the coin effect is active, every play loses and the counter does not advance.
		if (coinRoot.gameObject.activeSelf) {
			return false;
		}

		if (!winNumGenerated) {
			winNumGenerated = true;
			// winNum is drawn once and then kept. The integer Random.Range excludes its upper
			// bound, so probMax 100 gives 30..69. That means exactly one win in every 100 counted
			// plays.
			winNum = UnityEngine.Random.Range(probMax * 3 / 10, probMax * 7 / 10);
		}

		if (currentNum == winNum) {
			won = true;
		}

		currentNum++;
		if (currentNum >= probMax) {
			currentNum = 0;
		}

		return won;
	}

	/// <summary>
	/// Levels 1 to 7 map probMax from 100 down to 40 in steps of 10; any other value leaves it
	/// unchanged. If the counter or winNum now lies outside the range, winNum is redrawn on the
	/// next check.
	/// </summary>
	public void ChangedWinProb() {
		switch (Global.policy.gamblingDenWinProbability) {
			case 1:
				probMax = 100;
			break;
			case 2:
				probMax = 90;
			break;
			case 3:
				probMax = 80;
			break;
			case 4:
				probMax = 70;
			break;
			case 5:
				probMax = 60;
			break;
			case 6:
				probMax = 50;
			break;
			case 7:
				probMax = 40;
			break;
		}

		if (currentNum >= probMax || winNum >= probMax) {
			winNumGenerated = false;
		}
	}

	public void SpawnCoinSpit(RoomInt _ri) {

		// Switching the coin off before moving it restarts the object at the new spot, even if it
		// was already active.
		coinRoot.gameObject.SetActive(false);
		coinRoot.position = _ri.transform.position;
		coinRoot.rotation = _ri.transform.rotation;
		coinRoot.gameObject.SetActive(true);

		StartCoroutine(HideCoinSpitCo(_ri.transform.position));
	}

	public IEnumerator HideCoinSpitCo(Vector3 _pos) {

		if (jackPotUIOverlay.activeSelf) {
			jackPotUIOverlay.SetActive(false);
		}

		yield return null;

		jackPotUIOverlay.transform.position = Global.controller.WorldToScreen(_pos);
		jackPotUIOverlay.SetActive(true);

		// The overlay follows the coin's world point for 20 seconds of scaled time. The coin then
		// sinks 1 unit per second for 2 seconds before it is hidden.
		for (float i = 0; i < 20; i+= Time.deltaTime) {
			jackPotUIOverlay.transform.position = Global.controller.WorldToScreen(_pos);

			yield return null;
		}

		if (jackPotUIOverlay.activeSelf) {
			jackPotUIOverlay.SetActive(false);
		}

		for (float i = 0; i < 2f; i+= Time.deltaTime) {
			Vector3 movePos = Vector3.down * Time.deltaTime;
			coinRoot.transform.position += movePos;

			yield return null;
		}

		coinRoot.gameObject.SetActive(false);
	}
}
