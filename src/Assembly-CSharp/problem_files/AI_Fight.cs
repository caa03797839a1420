/*
 * Stages a scripted fight between two AIControllers paired through a FightCase. FindFight
 * registers with Global.guest and roams until NotifyFight supplies the case, then walks to this
 * fighter's rig position and marks its arrival. In FightCo only fighter one plays the exchanges,
 * animating both sides, settling the winner and reporting FightEnded; for fighter two it only
 * taunts and shows the fight expression. NotifyNoFight cancels the running coroutines and sends
 * the unit back to Decide.
 */
using System;
using System.Collections;
using UnityEngine;

public class AI_Fight : MonoBehaviour
{
	private void Awake()
	{
		this.ai = base.GetComponent<AIController>();
		this.nav = base.GetComponent<Navigate>();
	}

	public IEnumerator FightCo()
	{
		yield return null;
		this.ai.anim.SetBool("Fight", true);
		// Integer Random.Range excludes its maximum, so 0..3 picks one of three taunts.
		int randAnim = UnityEngine.Random.Range(0, 3);
		if (randAnim == 0)
		{
			this.ai.anim.SetTrigger("Taunt_01");
		}
		else if (randAnim == 1)
		{
			this.ai.anim.SetTrigger("Taunt_02");
		}
		else if (randAnim == 2)
		{
			this.ai.anim.SetTrigger("Taunt_03");
		}
		yield return new WaitForSeconds(3f);
		this.ai.ShowExpression(FXPivot.Particle.fight);
		if (this.isFighterOne)
		{
			// The suc components of both fighters are disabled for the exchanges, then re-enabled
			// and stopped afterwards.
			this.ai.nav.suc.enabled = false;
			this.fc.fighterTwo.nav.suc.enabled = false;
			// Runs three to five exchanges; each is a coin flip that adds one to won when fighter
			// one lands the blow and subtracts one otherwise, so 3 exchanges won 2 to 1 leave won
			// at 1.
			int numOfExchange = UnityEngine.Random.Range(3, 6);
			int won = 0;
			for (int i = 0; i < numOfExchange; i++)
			{
				int exchangeWin = UnityEngine.Random.Range(0, 2);
				AIController attackAI = null;
				AIController hitAI = null;
				base.transform.rotation = this.fc.fightRig.fightPosOne.rotation;
				this.fc.fighterTwo.transform.rotation = this.fc.fightRig.fightPosTwo.rotation;
				if (exchangeWin == 0)
				{
					attackAI = this.ai;
					hitAI = this.fc.fighterTwo;
					won++;
				}
				else if (exchangeWin == 1)
				{
					attackAI = this.fc.fighterTwo;
					hitAI = this.ai;
					won--;
				}
				// Types 0 and 3 hit after 0.3 or 0.4 seconds and recover for 2 seconds; types 1
				// and 2 recover for 6. Every exchange adds one more second.
				int attackType = UnityEngine.Random.Range(0, 4);
				// wantsFight is cleared on both fighters in every exchange.
				this.ai.wantsFight = false;
				this.fc.fighterTwo.wantsFight = false;
				switch (attackType)
				{
				case 0:
					attackAI.anim.SetTrigger("AttackOne");
					yield return new WaitForSeconds(0.3f);
					hitAI.anim.SetTrigger("HitOne");
					yield return new WaitForSeconds(2f);
					break;
				case 1:
					attackAI.anim.SetTrigger("AttackTwo");
					yield return new WaitForSeconds(0.4f);
					hitAI.anim.SetTrigger("HitTwo");
					yield return new WaitForSeconds(6f);
					break;
				case 2:
					attackAI.anim.SetTrigger("AttackThree");
					yield return new WaitForSeconds(0.4f);
					hitAI.anim.SetTrigger("HitThree");
					yield return new WaitForSeconds(6f);
					break;
				case 3:
					attackAI.anim.SetTrigger("AttackFour");
					yield return new WaitForSeconds(0.4f);
					hitAI.anim.SetTrigger("HitFour");
					yield return new WaitForSeconds(2f);
					break;
				}
				yield return new WaitForSeconds(1f);
			}
			yield return new WaitForSeconds(1.5f);
			yield return new WaitForSeconds(0.5f);
			yield return null;
			yield return new WaitForSeconds(1f);
			this.ai.nav.suc.enabled = true;
			this.fc.fighterTwo.nav.suc.enabled = true;
			this.ai.nav.suc.Stop();
			this.fc.fighterTwo.nav.suc.Stop();
			this.ai.StopExpression(FXPivot.Particle.fight);
			this.fc.fighterTwo.StopExpression(FXPivot.Particle.fight);
			yield return new WaitForSeconds(1f);
			// A tie goes to fighter one, since zero passes this test; 4 exchanges split 2 to 2
			// leave won at 0.
			if (won >= 0)
			{
				this.fc.fighterTwo.StopExpression(FXPivot.Particle.fight);
				randAnim = UnityEngine.Random.Range(0, 3);
				if (randAnim == 0)
				{
					this.ai.anim.SetTrigger("Victory_01");
				}
				else if (randAnim == 1)
				{
					this.ai.anim.SetTrigger("Victory_02");
				}
				else if (randAnim == 2)
				{
					this.ai.anim.SetTrigger("Victory_03");
				}
				// The loser gets the Lost state and unit speed 1; a second later the winner gains
				// 20 happiness and the loser loses 100, with matching history entries.
				this.fc.fighterTwo.anim.SetBool("Lost", true);
				this.fc.fighterTwo.nav.SetUnitSpeed(1f);
				yield return new WaitForSeconds(1f);
				this.ai.AddHappiness(20f);
				this.ai.AddFightWonHistory(20);
				this.fc.fighterTwo.AddHappiness(-100f);
				this.fc.fighterTwo.AddFightLostHistory(-100);
				yield return new WaitForSeconds(5f);
				this.ai.anim.SetBool("Fight", false);
				yield return new WaitForSeconds(3f);
				this.ai.StopExpression(FXPivot.Particle.fight);
				// Both fighters receive Decide by SendMessage, which does nothing on an object
				// with no receiver.
				base.SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
				this.fc.fighterTwo.SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
			}
			else if (won < 0)
			{
				this.ai.StopExpression(FXPivot.Particle.fight);
				randAnim = UnityEngine.Random.Range(0, 3);
				if (randAnim == 0)
				{
					this.fc.fighterTwo.anim.SetTrigger("Victory_01");
				}
				else if (randAnim == 1)
				{
					this.fc.fighterTwo.anim.SetTrigger("Victory_02");
				}
				else if (randAnim == 2)
				{
					this.fc.fighterTwo.anim.SetTrigger("Victory_03");
				}
				this.ai.anim.SetBool("Lost", true);
				this.ai.nav.SetUnitSpeed(1f);
				yield return new WaitForSeconds(1f);
				this.ai.AddHappiness(-100f);
				this.ai.AddFightLostHistory(-100);
				this.fc.fighterTwo.AddHappiness(20f);
				this.fc.fighterTwo.AddFightWonHistory(20);
				yield return new WaitForSeconds(5f);
				this.fc.fighterTwo.anim.SetBool("Fight", false);
				yield return new WaitForSeconds(3f);
				this.fc.fighterTwo.StopExpression(FXPivot.Particle.fight);
				base.SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
				this.fc.fighterTwo.SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
			}
			yield return null;
			// Only fighter one reports the end, so the case is closed once.
			Global.guest.FightEnded(this.fc);
		}
		yield break;
	}

	public void NotifyFight(FightCase _fc, bool _isOne)
	{
		// Setting fc ends the roam loop in FindFight, and _isOne selects both the rig position and
		// whether FightCo drives the fight.
		this.fc = _fc;
		this.isFighterOne = _isOne;
	}

	public void NotifyNoFight()
	{
		// Stops FindFight or FightCo on this component; StopFight then reports FightEnded only
		// when fc exists and has a fighterOne, and always calls Decide.
		base.StopAllCoroutines();
		this.ai.wantsFight = false;
		base.StartCoroutine(this.StopFight());
	}

	public IEnumerator StopFight()
	{
		yield return new WaitForSeconds(1f);
		if (this.fc != null && this.fc.fighterOne)
		{
			Global.guest.FightEnded(this.fc);
		}
		base.SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
		yield break;
	}

	public IEnumerator FindFight()
	{
		this.fc = null;
		this.ai.aState = "Looking for trouble...";
		// If registration fails, the unit drops its wish to fight and decides again at once.
		bool registered = Global.guest.RegisterForFight(this.ai);
		if (registered)
		{
			// Roams in short bursts with pauses of 0.3 to 2 seconds until NotifyFight sets fc.
			while (this.fc == null)
			{
				yield return base.StartCoroutine(this.nav.FreeRoam(false, false, true));
				float randWaitTime = UnityEngine.Random.Range(0.3f, 2f);
				yield return new WaitForSeconds(randWaitTime);
			}
			yield return null;
			if (this.isFighterOne)
			{
				yield return base.StartCoroutine(this.nav.MoveToFixedDestination(this.fc.fightRig.fightPosOne, true, false, true));
				// Each arrival flag on the case is set only after the move coroutine completes.
				this.fc.fighterOneArrived = true;
			}
			else if (!this.isFighterOne)
			{
				yield return base.StartCoroutine(this.nav.MoveToFixedDestination(this.fc.fightRig.fightPosTwo, true, false, true));
				this.fc.fighterTwoArrived = true;
			}
		}
		else if (!registered)
		{
			this.ai.wantsFight = false;
			base.SendMessage("Decide", SendMessageOptions.DontRequireReceiver);
		}
		yield break;
	}

	public void OnHitSound()
	{
		// Reads fc.fightRig directly, so fc must be set when this is called.
		if (this.fc.fightRig != null)
		{
			this.fc.fightRig.PlayHitSound();
		}
	}

	private AIController ai;

	private Navigate nav;

	public FightCase fc;

	private bool isFighterOne;
}
