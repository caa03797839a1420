/*
 * Shows a live countdown to Global.timeOfNextRelease and rewrites the label once a second with
 * days, hours, minutes and seconds, with the unit words set in a smaller rich-text size.
 */
using System.Collections; 
using UnityEngine;
using UnityEngine.UI;
using System;

public class NextPatch : MonoBehaviour {
	public Text dateText;

	private void Start() {
		StartCoroutine("Thread");
	}

	public IEnumerator Thread() {
		yield return null;

		DateTime now = DateTime.UtcNow;
 		TimeSpan ts = Global.timeOfNextRelease - now;

		yield return null;

		while (true) {
			// After the release time the TimeSpan is negative, so every component shows as a
			// negative number.
			ts = Global.timeOfNextRelease - DateTime.UtcNow;
			dateText.text = ts.Days.ToString() + "<size=21> days </size>" + ts.Hours.ToString() + "<size=21> hours </size>" + ts.Minutes.ToString() + "<size=21> minutes </size>" + ts.Seconds.ToString("F0") + "<size=21> seconds</size>";
			yield return new WaitForSeconds(1f);
		}
	}
}
