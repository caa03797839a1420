/*
 * Runs a three-card shuffle mini-game as a chain of coroutines: curtain fade, dealing onto
 * dropPos, revealing and hiding faces by mesh distortion, hand-driven swaps, then ScoreThread.
 * Each stage starts the next by name. Inside a stage, steps either run in parallel or are awaited
 * with yield return StartCoroutine. Hands move by lerping handTargets. GrabCard parents a target
 * to a card's anchor so the hand rides along, and the card moves release it.
 */
using System.Collections;
using UnityEngine;

public class MiniGame_1 : MonoBehaviour
{
	/// <summary>
	/// cardDistort has three slots, so cards may hold at most three. Every card starts stacked at
	/// dealPos.
	/// </summary>
	private void Awake()
	{
		this.cardDistort = new MeshDistort.Distort[3];
		for (int i = 0; i < this.cards.Length; i++)
		{
			this.cards[i].position = this.dealPos.position;
			this.cardDistort[i] = this.cards[i].GetComponent<MeshDistort.Distort>();
		}
		base.StartCoroutine("SceneStartThread");
	}

	/// <summary>
	/// The curtain blocks input while fading from opaque over about one second of scaled time.
	/// </summary>
	public IEnumerator SceneStartThread()
	{
		this.curtain.alpha = 1f;
		this.curtain.blocksRaycasts = true;
		this.curtain.interactable = true;
		for (float i = 1f; i >= 0f; i -= Time.deltaTime)
		{
			this.curtain.alpha = i;
			yield return null;
		}
		this.curtain.alpha = 0f;
		this.curtain.blocksRaycasts = false;
		this.curtain.interactable = false;
		yield return null;
		base.StartCoroutine("IntroThread");
		yield break;
	}

	/// <summary>
	/// Start poses are captured once, so both hands move linearly and take about 1/_speed seconds.
	/// The final assignments land exactly on target because i stops short of 1.
	/// </summary>
	public IEnumerator LerpHandPosition(Transform[] _target, float _speed)
	{
		Vector3[] startingPos = new Vector3[2];
		Quaternion[] startingRot = new Quaternion[2];
		startingPos[0] = this.handTargets[0].position;
		startingPos[1] = this.handTargets[1].position;
		startingRot[0] = this.handTargets[0].rotation;
		startingRot[1] = this.handTargets[1].rotation;
		for (float i = 0f; i < 1f; i += Time.smoothDeltaTime * _speed)
		{
			this.handTargets[0].position = Vector3.Lerp(startingPos[0], _target[0].position, i);
			this.handTargets[1].position = Vector3.Lerp(startingPos[1], _target[1].position, i);
			this.handTargets[0].rotation = Quaternion.Lerp(startingRot[0], _target[0].rotation, i);
			this.handTargets[1].rotation = Quaternion.Lerp(startingRot[1], _target[1].rotation, i);
			yield return new WaitForEndOfFrame();
		}
		this.handTargets[0].position = _target[0].position;
		this.handTargets[1].position = _target[1].position;
		this.handTargets[0].rotation = _target[0].rotation;
		this.handTargets[1].rotation = _target[1].rotation;
		yield break;
	}

	/// <summary>
	/// Deals only when cardsOnTable is false. The last throw finishes last: card 0 lands at about
	/// 0.71 s, card 1 at 0.3 + 0.77 = 1.07 s and card 2 at 0.6 + 0.83 = 1.43 s.
	/// </summary>
	public IEnumerator IntroThread()
	{
		if (!this.cardsOnTable)
		{
			this.hand.SetBool("Grip", false);
			base.StartCoroutine(this.LerpHandPosition(this.hidePos, 1f));
			base.StartCoroutine(this.ThrowCardToPos(this.cards[0], this.dropPos[0], 1f, 1.4f));
			yield return new WaitForSeconds(0.3f);
			base.StartCoroutine(this.ThrowCardToPos(this.cards[1], this.dropPos[1], 1f, 1.3f));
			yield return new WaitForSeconds(0.3f);
			yield return base.StartCoroutine(this.ThrowCardToPos(this.cards[2], this.dropPos[2], 1f, 1.2f));
			this.cardsOnTable = true;
		}
		yield return null;
		base.StartCoroutine("GameThread");
		yield break;
	}

	public IEnumerator GameThread()
	{
		yield return null;
		base.StartCoroutine(this.ShowCard(0, true));
		yield return new WaitForSeconds(0.6f);
		base.StartCoroutine(this.ShowCard(1, true));
		yield return new WaitForSeconds(0.6f);
		yield return base.StartCoroutine(this.ShowCard(2, true));
		this.instructionText.SetActive(true);
		yield return new WaitForSeconds(4f);
		base.StartCoroutine(this.ShowCard(0, false));
		base.StartCoroutine(this.ShowCard(1, false));
		base.StartCoroutine(this.ShowCard(2, false));
		yield return new WaitForSeconds(2f);
		this.hand.SetBool("Grip", false);
		yield return base.StartCoroutine(this.LerpHandPosition(this.restPos, 1f));
		// Starting from a timeScale of 1, the five passes run at 1.6, 2.2, 2.8, 3.4 and 4.0. Waits
		// and delta times are scaled, so each swap plays faster. The last pass below repeats it at
		// 0.8.
		for (int i = 0; i < 5; i++)
		{
			Time.timeScale += 0.6f;
			this.hand.SetBool("Grip", true);
			// Hand 1 grips card 2 and hand 0 grips card 0. Card 2 lifts toward its hold point
			// while card 0 arcs into slot 2. Hand 0 then carries card 1 into slot 0 and card 2
			// drops into slot 1.
			base.StartCoroutine(this.GrabCard(1, 2, 1f));
			yield return base.StartCoroutine(this.GrabCard(0, 0, 0.95f));
			base.StartCoroutine(this.HoldCard(2, 2, 1.2f, 1.2f));
			yield return new WaitForSeconds(0.2f);
			base.StartCoroutine(this.MoveCardWithHeight(0, 2, 1.6f, 0.3f));
			yield return new WaitForSeconds(0.5f);
			yield return base.StartCoroutine(this.GrabCard(0, 1, 10f));
			base.StartCoroutine(this.MoveCard(1, 0, 4f));
			yield return new WaitForSeconds(0.05f);
			yield return base.StartCoroutine(this.MoveCard(2, 1, 3f));
			// The cards snap back to their own slots, undoing the swap in the transforms, so
			// answer records it instead: slot 0 takes card 1's value, slot 1 card 2's and slot 2
			// card 0's. For example, {true, false, false} becomes {false, false, true}.
			this.cards[0].position = this.dropPos[0].position;
			this.cards[1].position = this.dropPos[1].position;
			this.cards[2].position = this.dropPos[2].position;
			bool[] temp = new bool[3];
			for (int j = 0; j < temp.Length; j++)
			{
				temp[j] = this.answer[j];
			}
			this.answer[0] = temp[1];
			this.answer[1] = temp[2];
			this.answer[2] = temp[0];
		}
		Time.timeScale = 0.8f;
		this.hand.SetBool("Grip", true);
		base.StartCoroutine(this.GrabCard(1, 2, 1f));
		yield return base.StartCoroutine(this.GrabCard(0, 0, 0.95f));
		base.StartCoroutine(this.HoldCard(2, 2, 1.2f, 1.2f));
		yield return new WaitForSeconds(0.2f);
		base.StartCoroutine(this.MoveCardWithHeight(0, 2, 1.6f, 0.3f));
		yield return new WaitForSeconds(0.5f);
		yield return base.StartCoroutine(this.GrabCard(0, 1, 10f));
		base.StartCoroutine(this.MoveCard(1, 0, 4f));
		yield return new WaitForSeconds(0.05f);
		yield return base.StartCoroutine(this.MoveCard(2, 1, 3f));
		this.cards[0].position = this.dropPos[0].position;
		this.cards[1].position = this.dropPos[1].position;
		this.cards[2].position = this.dropPos[2].position;
		bool[] temp2 = new bool[3];
		for (int k = 0; k < temp2.Length; k++)
		{
			temp2[k] = this.answer[k];
		}
		this.answer[0] = temp2[1];
		this.answer[1] = temp2[2];
		this.answer[2] = temp2[0];
		this.hand.SetBool("Grip", false);
		yield return base.StartCoroutine(this.LerpHandPosition(this.restPos, 1f));
		Time.timeScale = 1f;
		base.StartCoroutine("ScoreThread");
		yield break;
	}

	public IEnumerator ScoreThread()
	{
		yield return null;
		yield break;
	}

	/// <summary>
	/// dealMoveCurve reshapes progress along the path, and dealSpinCurve gives the yaw directly in
	/// degrees with pitch and roll at zero.
	/// </summary>
	public IEnumerator ThrowCardToPos(Transform _card, Transform _target, float _spin, float _multiplier)
	{
		Vector3 startingPos = _card.position;
		for (float i = 0f; i < 1f; i += Time.deltaTime * _multiplier)
		{
			_card.position = Vector3.Lerp(startingPos, _target.position, this.dealMoveCurve.Evaluate(i));
			_card.eulerAngles = Vector3.up * this.dealSpinCurve.Evaluate(i);
			yield return null;
		}
		_card.rotation = _target.rotation;
		_card.position = _target.position;
		yield break;
	}

	/// <summary>
	/// The two forces always sum to 1. Showing takes about 0.63 s at rate 1.6, hiding about one
	/// second, and both paths end on exact values.
	/// </summary>
	public IEnumerator ShowCard(int _num, bool _show)
	{
		if (_show)
		{
			for (float i = 0f; i < 1f; i += Time.deltaTime * 1.6f)
			{
				this.cardDistort[_num].distort[0].force = i;
				this.cardDistort[_num].distort[1].force = 1f - i;
				yield return null;
			}
			this.cardDistort[_num].distort[0].force = 1f;
			this.cardDistort[_num].distort[1].force = 0f;
		}
		else if (!_show)
		{
			for (float i = 1f; i >= 0f; i -= Time.deltaTime)
			{
				this.cardDistort[_num].distort[0].force = i;
				this.cardDistort[_num].distort[1].force = 1f - i;
				yield return null;
			}
			this.cardDistort[_num].distort[0].force = 0f;
			this.cardDistort[_num].distort[1].force = 1f;
		}
		yield break;
	}

	/// <summary>
	/// The hand index also picks the card's anchor child, so hand 0 uses child 0. Parenting to the
	/// anchor makes the hand follow the card until a move releases it.
	/// </summary>
	public IEnumerator GrabCard(int _hand, int _card, float _speed)
	{
		Vector3 startingPos = this.handTargets[_hand].position;
		Quaternion startingRot = this.handTargets[_hand].rotation;
		for (float i = 0f; i < 1f; i += Time.smoothDeltaTime * _speed)
		{
			this.handTargets[_hand].position = Vector3.Lerp(startingPos, this.cards[_card].GetChild(_hand).position, i);
			this.handTargets[_hand].rotation = Quaternion.Lerp(startingRot, this.cards[_card].GetChild(_hand).rotation, i);
			yield return new WaitForEndOfFrame();
		}
		this.handTargets[_hand].position = this.cards[_card].GetChild(_hand).position;
		this.handTargets[_hand].rotation = this.cards[_card].GetChild(_hand).rotation;
		this.handTargets[_hand].SetParent(this.cards[_card].GetChild(_hand));
		yield break;
	}

	public IEnumerator MoveCard(int _card, int _destination, float _speed)
	{
		Vector3 startPos = this.cards[_card].position;
		for (float i = 0f; i < 1f; i += Time.smoothDeltaTime * _speed)
		{
			Vector3 result = Vector3.Lerp(startPos, this.dropPos[_destination].position, i);
			this.cards[_card].transform.position = result;
			yield return null;
		}
		this.cards[_card].transform.position = this.dropPos[_destination].position;
		// Detaches the first child of each anchor, where GrabCard put a hand target, keeping its
		// world pose.
		if (this.cards[_card].GetChild(0).childCount > 0)
		{
			this.cards[_card].GetChild(0).GetChild(0).SetParent(null);
		}
		if (this.cards[_card].GetChild(1).childCount > 0)
		{
			this.cards[_card].GetChild(1).GetChild(0).SetParent(null);
		}
		yield break;
	}

	public IEnumerator MoveCardWithHeight(int _card, int _destination, float _speed, float _apex)
	{
		Vector3 startPos = this.cards[_card].position;
		for (float i = 0f; i < 1f; i += Time.smoothDeltaTime * _speed)
		{
			Vector3 result = Vector3.Lerp(startPos, this.dropPos[_destination].position, i);
			// Height is absolute, not an offset: with _apex 0.3 and a curve value of 1, the card
			// sits at world y 0.3.
			result.y = this.heightCurve.Evaluate(i) * _apex;
			this.cards[_card].transform.position = result;
			yield return null;
		}
		this.cards[_card].transform.position = this.dropPos[_destination].position;
		if (this.cards[_card].GetChild(0).childCount > 0)
		{
			this.cards[_card].GetChild(0).GetChild(0).SetParent(null);
		}
		if (this.cards[_card].GetChild(1).childCount > 0)
		{
			this.cards[_card].GetChild(1).GetChild(0).SetParent(null);
		}
		yield break;
	}

	/// <summary>
	/// Neither snaps nor releases the hand, so the card stays where the loop ends until a later
	/// MoveCard takes it.
	/// </summary>
	public IEnumerator HoldCard(int _card, int _destination, float _speed, float _apex)
	{
		Vector3 startPos = this.cards[_card].position;
		for (float i = 0f; i < 1f; i += Time.smoothDeltaTime * _speed)
		{
			Vector3 result = Vector3.Lerp(startPos, this.holdPos[_destination].position, i);
			result.y = this.holdCurve.Evaluate(i) * _apex;
			this.cards[_card].transform.position = result;
			yield return null;
		}
		yield break;
	}

	public CanvasGroup curtain;

	[Header("[Game State] =================================================================")]
	public bool cardsOnTable;

	/// <summary>
	/// Indexed by table slot, not by card.
	/// </summary>
	public bool[] answer;

	[Header("[Animation] =================================================================")]
	public AnimationCurve dealSpinCurve;

	public AnimationCurve dealMoveCurve;

	private MeshDistort.Distort[] cardDistort;

	[Header("[Hand Animation] =================================================================")]
	public Animator hand;

	public Transform[] handTargets;

	public Transform[] hidePos;

	public Transform[] restPos;

	public Transform[] holdPos;

	public AnimationCurve heightCurve;

	public AnimationCurve holdCurve;

	[Header("[Game Reference] =================================================================")]
	public Transform[] cards;

	public Transform[] dropPos;

	public Transform dealPos;

	public GameObject instructionText;
}
