/*
 * Runs a wandering guest that splits into two kids when clicked. Decide picks a random state label
 * and alternates free roaming with trips to purchased properties. After the first Decide, a click
 * pays 15 gold and 15 reputation, hides this body and its collider, spawns the cloth and both kids
 * at the same pose, starts the kids' animation and removes the AI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AI_KidFused : MonoBehaviour {
	public GameObject kidOne;
	public GameObject kidTwo;
	public GameObject kidCloth;
	public SkinnedMeshRenderer mr;

	private AIController ai;
	private bool kickedOut;
	private bool canBeKickedOut;

	public string[] kidState;
	private int moveToNextBuildingCounter;

	void Awake () {
		ai = GetComponent<AIController>();
	}

	public void OnMouseDown () {
		if (canBeKickedOut && !kickedOut) {
			kickedOut = true;
			Global.money.AddGold(15, transform.position);
			Global.policy.thisMonth.award += 15;
			Global.tavern.AddRep (15);

			mr.enabled = false;
			GetComponent<CapsuleCollider> ().enabled = false;

			Instantiate (kidCloth, transform.position, transform.rotation);
			GameObject g1 = Instantiate (kidOne, transform.position, transform.rotation);
			GameObject g2 = Instantiate (kidTwo, transform.position, transform.rotation);
			g1.GetComponent<AI_Kid> ().Initialize ();
			g2.GetComponent<AI_Kid> ().Initialize ();

			ai.DestroyAI ();
		}
	}

	public void EnterTavern (Transform _target) {
		Global.feedback.AddGuest();
		StartCoroutine (ai.nav.MoveToNearestGate (_target));
	}

	public void Decide () {
		ai.aState = kidState [UnityEngine.Random.Range (0, kidState.Length)];

		moveToNextBuildingCounter++;
		// Every sixth call goes to another property: calls one to five roam, and the sixth resets
		// the counter to 0 and moves.
		if (moveToNextBuildingCounter > 5) {
			moveToNextBuildingCounter = 0;
			StartCoroutine (GoToAnotherProperty ());
		} else if (moveToNextBuildingCounter <= 5) {
			StartCoroutine (ai.nav.FreeRoam (false, false, false));
		}

		canBeKickedOut = true;
	}

	public IEnumerator GoToAnotherProperty () {
		Property p = GetProperty ();
		if (p != null) {
			yield return StartCoroutine (ai.nav.MoveToProperty (p));
		}
		// Decide runs again whether or not a property was found, so the roam and move loop never
		// stops on its own.
		SendMessage ("Decide", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Collects purchased properties and returns one at random, or null when none is purchased.
	/// </summary>
	private  Property GetProperty () {
		List <Property> temp = new List <Property> ();

		for (int i = 0; i < Global.currentLevel.properties.Count; i++) {
			if (Global.currentLevel.properties[i].purchased == true) {
				temp.Add (Global.currentLevel.properties[i]);
			}
		}

		Property p = null;
		if (temp.Count > 0) {
			p = temp[UnityEngine.Random.Range (0, temp.Count)];
		}
		return p;
	}
}
