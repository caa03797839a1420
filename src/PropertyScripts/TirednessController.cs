/*
 * Drains a guest's patience once per second. StartTirednessLoss clamps the rate and restarts the
 * loop; StopTirednessLoss sets the rate to zero and stops the loop. The loop also ends once the
 * AI_guest component is gone.
 */
using UnityEngine;
using System.Collections;

public class TirednessController : MonoBehaviour {

	private AI_guest aig;
	private AIController ai;
	public float ratePerSecond;
	
	private IEnumerator Tiredness;
	
	void Awake () {
		aig = GetComponent<AI_guest>();
		ai = GetComponent<AIController>();
	}
	
	public void StartTirednessLoss (float _rate) {
		ratePerSecond = _rate;
		
		// The rate is kept within 0 to 1: 2.5 becomes 1 and -0.3 becomes 0.
		ratePerSecond = Mathf.Clamp(ratePerSecond, 0f, 1f);
		
		if (Tiredness != null) {	StopCoroutine(Tiredness); }
		Tiredness = TirednessCo();
		StartCoroutine(Tiredness);
	}
	
	
	public void StopTirednessLoss () {
		ratePerSecond = 0f;
		if (Tiredness != null) { StopCoroutine(Tiredness); }
	}
	
	public IEnumerator TirednessCo () {
		yield return null;
		while (aig != null) {
			ai.LoseGuestPatience(ratePerSecond);
			// Each tick waits one second plus one frame, so ticks are a little more than a second
			// apart.
			yield return new WaitForSeconds(1f);
			yield return null;
		}
	}
}
