/*
 * Runs an AI through a timed activity at an Item, chosen by itemRef: reading at a shelf (10), the
 * sword stone (11), browsing a board (12) or chess (13). Each visit adds the AI to the item, walks
 * it there through Navigate, plays animations and waits, adds happiness, calls Use, and ends by
 * sending Decide. Chess pairs two AIs through the table's two-slot posted array: the first arrives
 * through VisitActivity and waits, and the second comes through VisitSubActivity, takes the free
 * seat and calls HaveOpponent on the first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AI_Activity : MonoBehaviour
{
	private Navigate nav;
	private AIController ai;
	private Look look;
	/// <summary>
	/// Set only while seated alone at a chess table; HaveOpponent clears it and ends the waiting
	/// loop.
	/// </summary>
	private bool waitForOpponent;

	private void Awake()
	{
		nav = GetComponent<Navigate>();
		ai = GetComponent<AIController>();
		look = GetComponent<Look>();
	}

	/// <summary>
	/// Joins a chess table whose other seat is already taken; for any itemRef other than 13 it only
	/// adds and removes the AI before Decide.
	/// </summary>
	public IEnumerator VisitSubActivity(Item _item)
	{
		_item.Add(ai);
		yield return null;

		bool activityIdentity = true;

		if(activityIdentity && _item.itemRef == 13)
		{
			activityIdentity = false;

			ChessTable chessTable = _item.GetComponent<ChessTable>();

			// Takes seat 0 if empty, else seat 1; with a waiting partner in seat 0, this AI gets
			// seat 1.
			int availPos = 0;
			if(chessTable.posted[0] != null)
			{
				availPos = 1;
			}
			chessTable.posted[availPos] = ai;

			ai.aState = "Moving to chess table";
			Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Chess_need, 4, 4);
			yield return StartCoroutine(nav.MoveToFixedDestination(chessTable.entryPoint[availPos], true, false, true));

			ai.aState = "Playing chess";
			// While seated, root motion moves the body and nav.suc is off; both return to normal
			// only after the 2.5 s stand-up wait.
			ai.anim.applyRootMotion = true;
			ai.nav.suc.enabled = false;
			ai.anim.SetBool("SitAtStool", true);
			yield return new WaitForSeconds(1.2f);
			yield return StartCoroutine(nav.LerpTo(chessTable.sitPoint[availPos].position, chessTable.sitPoint[availPos].rotation, 1));

			// Wakes the partner in the other seat so both play their 22 seconds together; that
			// seat must hold an AI with an AI_Activity.
			int opp = 0;
			if(availPos == 0) opp = 1;
			chessTable.posted[opp].GetComponent<AI_Activity>().HaveOpponent();

			ai.aState = "Playing a game of chess";
			yield return new WaitForSeconds(22f);

			ai.AddHappiness(12);

			ai.anim.SetBool("SitAtStool", false);
			yield return new WaitForSeconds(2.5f);
			ai.anim.applyRootMotion = false;
			// Frees only this AI's seat; the partner clears both seats when it finishes.
			chessTable.posted[availPos] = null;
			ai.nav.suc.enabled = true;
			_item.Use();
		}
		

		_item.Remove(ai);
		// Asks this object's components for the next choice; DontRequireReceiver keeps it silent
		// when none handles it.
		SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
	}

	public IEnumerator VisitActivity(Item _item)
	{
		_item.Add(ai);
		yield return null;

		// Each matching branch clears this flag so no later check runs in the same call; an
		// itemRef without a branch leaves the AI added to the item and only sends Decide.
		bool activityIdentity = true;

		if(activityIdentity && _item.itemRef == 10)
		{
			activityIdentity = false;

			Shelf shelf = _item.GetComponent<Shelf>();

			ai.aState = "Moving to book shelf";
			Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Book_need, 4, 4);
			yield return StartCoroutine(nav.MoveToFixedDestination(shelf.standPoint, true, false, true));
			ai.aState = "Reading";
			ai.anim.SetTrigger("Door");
			yield return new WaitForSeconds(0.3f);
			shelf.book.gameObject.SetActive(true);
			ai.anim.SetBool("Read", true);
			yield return new WaitForSeconds(0.3f);

			// Moves the book from its shelf pose to its reading pose in about 1 / 2.5 = 0.4 s,
			// then snaps to the exact pose.
			for(float i = 0; i < 1; i += Time.deltaTime * 2.5f)
			{
				shelf.book.position = Vector3.Lerp(shelf.defaultBookPos.position, shelf.readBookPos.position, i);
				shelf.book.rotation = Quaternion.Lerp(shelf.defaultBookPos.rotation, shelf.readBookPos.rotation, i);

				yield return null;
			}
			shelf.book.position = shelf.readBookPos.position;
			shelf.book.rotation = shelf.readBookPos.rotation;

			shelf.bookAnim.SetBool("Open", true);
			yield return new WaitForSeconds(32f);
			shelf.bookAnim.SetBool("Open", false);
			ai.anim.SetBool("Read", false);
			yield return new WaitForSeconds(1f);
			ai.AddHappiness(9);
			ai.anim.SetTrigger("Door");
			_item.Use();
			for(float i = 0; i < 1; i += Time.deltaTime * 2.5f)
			{
				shelf.book.position = Vector3.Lerp(shelf.readBookPos.position, shelf.defaultBookPos.position, i);
				shelf.book.rotation = Quaternion.Lerp(shelf.readBookPos.rotation, shelf.defaultBookPos.rotation, i);

				yield return null;
			}
			shelf.book.position = shelf.defaultBookPos.position;
			shelf.book.rotation = shelf.defaultBookPos.rotation;

			shelf.book.gameObject.SetActive(false);
			yield return new WaitForSeconds(1f);

			_item.Remove(ai);
			Global.deskDirector.AddItem(_item);
		}

		if(activityIdentity && _item.itemRef == 11)
		{
			activityIdentity = false;

			SwordStone sStone = _item.GetComponent<SwordStone>();

			ai.aState = "Moving to sword stone";
			yield return StartCoroutine(nav.MoveToFixedDestination(sStone.standPoint, true, false, true));

			ai.nav.suc.enabled = false;
			ai.anim.applyRootMotion = true;
			ai.aState = "Trying to pull out the sword";
			ai.anim.SetBool("SwordStone", true);
			yield return new WaitForSeconds(20f);
			ai.anim.SetBool("SwordStone", false);
			ai.nav.suc.enabled = true;
			ai.anim.applyRootMotion = false;

			ai.AddHappiness(2);
			_item.Use();

			yield return new WaitForSeconds(2f);
			_item.Remove(ai);
			Global.deskDirector.AddItem(_item);
		}

		if(activityIdentity && _item.itemRef == 12)
		{
			activityIdentity = false;

			Adboard adboard = _item.GetComponent<Adboard>();
			// Random.Range with ints excludes the top value, so rand is 0, 1 or 2 and standPoint
			// needs three entries.
			int rand = Random.Range(0, 3);
			ai.aState = "Moving to advertising board";
			yield return StartCoroutine(nav.MoveToFixedDestination(adboard.standPoint[rand], true, false, true));
			ai.aState =  "Browsing advertisements on the board";
			// Three to six rounds; each starts a look without waiting for it, walks to a random
			// stand point and then waits 1.5 + (1 to 5) + 1.5 = 4 to 8 seconds.
			int lookIteration = Random.Range(3, 7);
			for(int i = 0; i < lookIteration; ++i)
			{
				StartCoroutine(look.LookAtTarget(adboard.lookPoint[Random.Range(0, adboard.lookPoint.Length)]));
				yield return StartCoroutine(nav.MoveToFixedDestination(adboard.standPoint[Random.Range(0, 3)], true, false, true));
				yield return new WaitForSeconds(1.5f);
				float waitTime = Random.Range(1f, 5f);
				yield return new WaitForSeconds(waitTime);
				yield return new WaitForSeconds(1.5f);
			}
			ai.AddHappiness(4);
			_item.Use();
			StartCoroutine(look.StopLookAtTarget());
			yield return new WaitForSeconds(2f);
			_item.Remove(ai);
			Global.deskDirector.AddItem(_item);
		}

		if(activityIdentity && _item.itemRef == 13)
		{
			activityIdentity = false;

			ChessTable chessTable = _item.GetComponent<ChessTable>();

			// Claims seat 0 or 1 at random before walking there.
			int rand = Random.Range(0, 2);
			chessTable.posted[rand] = ai;

			ai.aState = "Moving to chess table";
			Global.bubble.AddThoughtBubble(ai.headRef, Bubble.ExpType.Chess_need, 4, 4);
			yield return StartCoroutine(nav.MoveToFixedDestination(chessTable.entryPoint[rand], true, false, true));

			ai.anim.applyRootMotion = true;
			ai.nav.suc.enabled = false;
			ai.anim.SetBool("SitAtStool", true);
			yield return new WaitForSeconds(1.2f);
			yield return StartCoroutine(nav.LerpTo(chessTable.sitPoint[rand].position, chessTable.sitPoint[rand].rotation, 1));

			ai.aState = "Waiting for opponent";
			waitForOpponent = true;
			// Lists the table in io_activitySub; the Contains check keeps it from being added
			// twice.
			if(!Global.deskDirector.io_activitySub.Contains(_item)) Global.deskDirector.io_activitySub.Add(_item);
			// Checks the flag every second frame until the partner calls HaveOpponent.
			while(waitForOpponent)
			{
				yield return null;
				yield return null;
			}

			ai.aState = "Playing a game of chess";
			yield return new WaitForSeconds(22f);

			ai.AddHappiness(12);

			ai.anim.SetBool("SitAtStool", false);
			yield return new WaitForSeconds(2.5f);
			ai.anim.applyRootMotion = false;
			chessTable.posted[rand] = null;
			ai.nav.suc.enabled = true;
			yield return new WaitForSeconds(1.5f);

			_item.Remove(ai);
			// Clears both seats, including the partner's, so the table is empty when handed back.
			chessTable.posted[0] = null;
			chessTable.posted[1] = null;
			Global.deskDirector.AddItem(_item);
			_item.Use();
		}

		SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
	}

	public void HaveOpponent()
	{
		waitForOpponent = false;
	}
}
