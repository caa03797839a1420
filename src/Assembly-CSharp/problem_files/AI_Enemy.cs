/*
 * Drives an invading enemy unit: Decide picks one action per call, in priority order: attack a
 * detected champion, break the nearest table item, leave once the stay has run out, or roam. Each
 * attack or break coroutine calls Decide again when it ends, which keeps the enemy acting in a
 * loop. Champions enter the champs list through ChampionDetected. TakeDamage lowers hp, updates
 * the bar on the AIController and starts DeathSequence at zero. Death and exit both deregister
 * from Global.enemyManager and destroy the object. Voice clips share a three-second cooldown
 * stored in Global.enemyManager.lastVoice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AI_Enemy : MonoBehaviour
{
	private void Awake()
	{
		// Both components must sit on this object; everything below uses ai and nav without
		// checking them.
		this.ai = base.GetComponent<AIController>();
		this.nav = base.GetComponent<Navigate>();
	}

	private void Start()
	{
		// Registers with the invasion UI and fills the health bar from the inspector values of hp
		// and hpMax.
		Global.invasionUI.SetHPToAIC(this.ai);
		this.ai.ib.SetFill(this.hp, this.hpMax);
	}

	public void StartForReset()
	{
		// Unlike StartForNew, this leaves invadeTime as it was, so a reset enemy keeps its earlier
		// exit clock.
		this.Decide();
	}

	public void StartForNew()
	{
		base.GetComponent<Animator>().SetBool("JustCreated", true);
		// invadeTime starts the clock that Decide compares with duration; the first decision comes
		// two seconds later.
		this.invadeTime = Time.timeSinceLevelLoad;
		base.Invoke("Decide", 2f);
	}

	public void Decide()
	{
		// flag stays true until one branch claims the turn, so each call starts exactly one
		// action.
		bool flag = true;
		// Restores the tight arrival distance that AttackChamp raises to 2.
		this.nav.spc.arrivalDistance = 0.2f;
		if (flag)
		{
			this.CheckChampAvail();
			if (this.champs.Count > 0)
			{
				flag = false;
				// Only the champion branch stops running coroutines, so an attack replaces any
				// roaming or table breaking in progress.
				base.StopAllCoroutines();
				base.StartCoroutine("AttackChamp");
			}
		}
		if (flag)
		{
			Item item = Global.deskDirector.JustFindNearestItem(Global.deskDirector.io_tableObj, base.transform.position);
			if (item != null)
			{
				flag = false;
				// The chosen item is registered with the enemy manager before the enemy walks to
				// it.
				Global.enemyManager.AddItem(item);
				base.StartCoroutine("BreakTable", item);
			}
		}
		// With the default duration of 120, the enemy leaves only when no champion or table is
		// available and more than 120 seconds have passed since invadeTime.
		if (flag && Time.timeSinceLevelLoad - this.invadeTime > this.duration)
		{
			flag = false;
			base.StartCoroutine("EnemyExit");
		}
		if (flag)
		{
			flag = false;
			base.StartCoroutine(this.nav.FreeRoam(false, false, false));
		}
	}

	private void CheckChampAvail()
	{
		// Walks backwards so RemoveAt does not shift entries not yet checked; the == null test
		// also catches destroyed Unity objects.
		for (int i = this.champs.Count; i > 0; i--)
		{
			if (this.champs[i - 1] == null)
			{
				this.champs.RemoveAt(i - 1);
			}
		}
	}

	private AIController FindTargetChamp()
	{
		AIController result = null;
		// Returns the first non-null entry, so champions are attacked in the order they were
		// detected; returns null for an empty list.
		for (int i = 0; i < this.champs.Count; i++)
		{
			if (this.champs[i] != null)
			{
				result = this.champs[i];
				break;
			}
		}
		return result;
	}

	public IEnumerator AttackChamp()
	{
		AIController targetChamp = this.FindTargetChamp();
		if (targetChamp != null)
		{
			// A stopping distance of 2 against the 2.1 check below leaves a small margin, so
			// arriving counts as being in range.
			this.nav.spc.arrivalDistance = 2f;
			AI_Champion targetReference = targetChamp.GetComponent<AI_Champion>();
			// Re-targets the champion's current position on every pass for as long as its
			// component exists.
			while (targetReference != null)
			{
				this.nav.unit.MoveTo(targetReference.transform.position, false);
				yield return null;
				yield return new WaitForEndOfFrame();
				if (targetReference != null)
				{
					float distToTarget = Vector3.Distance(base.transform.position, targetReference.transform.position);
					if (distToTarget <= 2.1f)
					{
						bool rotateToChamp = true;
						// Turns at 100 degrees per second until within 5 degrees, so a 90 degree
						// turn takes about 0.9 seconds; the loop also ends if the target
						// disappears.
						while (rotateToChamp)
						{
							if (targetReference != null)
							{
								Quaternion lookDir = Quaternion.LookRotation(targetReference.transform.position - base.transform.position);
								base.transform.rotation = Quaternion.RotateTowards(base.transform.rotation, lookDir, 100f * Time.deltaTime);
								if (Quaternion.Angle(lookDir, base.transform.rotation) <= 5f)
								{
									rotateToChamp = false;
								}
							}
							else if (targetReference == null)
							{
								rotateToChamp = false;
							}
							yield return null;
						}
						this.ai.anim.SetTrigger("Attack");
						// delayTime needs at least three entries: the wind-up before the trail,
						// the trail time before the hit, and the trail time after it.
						yield return new WaitForSeconds(this.delayTime[0]);
						this.tr.Clear();
						this.tr.enabled = true;
						yield return new WaitForSeconds(this.delayTime[1]);
						if (targetReference != null)
						{
							// Damage is applied only if the champion survived the wind-up, but the
							// hit sound plays either way.
							targetReference.TakeDamage(this.ap, this.ai.headRef.position);
						}
						this.ai.speaker.PlayOneShot(this.itemHitSound[UnityEngine.Random.Range(0, this.itemHitSound.Length)]);
						yield return new WaitForSeconds(this.delayTime[2]);
						this.tr.enabled = false;
						yield return new WaitForSeconds(0.2f);
						// About 1.2 seconds of recovery before the next chase and swing.
						yield return new WaitForSeconds(1f);
					}
				}
			}
		}
		yield return null;
		// Reached once the target is gone or none was found; control returns to Decide.
		this.hasChamp = 0;
		this.Decide();
		yield break;
	}

	public void ChampionDetected(AIController _aic)
	{
		// Duplicates are ignored, so each champion is listed once.
		if (!this.champs.Contains(_aic))
		{
			this.champs.Add(_aic);
		}
	}

	public bool HaveItemToAttack()
	{
		bool result = false;
		return result;
	}

	public IEnumerator EnemyExit()
	{
		// Waits for the roam coroutine to finish before deregistering and spawning escapeObj at
		// the current pose.
		yield return base.StartCoroutine(this.nav.FreeRoam(false, false, true));
		Global.enemyManager.KillEnemy(this);
		UnityEngine.Object.Instantiate<GameObject>(this.escapeObj, base.transform.position, base.transform.rotation);
		yield return new WaitForSeconds(0.15f);
		yield return new WaitForEndOfFrame();
		UnityEngine.Object.Destroy(base.gameObject);
		yield break;
	}

	public IEnumerator BreakTable(Item _table)
	{
		// Joins the table's RepairController and claims the nearest unclaimed attack point; if
		// none is free, a random point is used without claiming it.
		RepairController rc = _table.GetComponent<RepairController>();
		rc.Add(this.ai);
		Transform closestAttackPoint = rc.attackPoints[UnityEngine.Random.Range(0, rc.attackPoints.Length)];
		float dist = 10000f;
		int foundRef = -1;
		for (int k = 0; k < rc.attackPoints.Length; k++)
		{
			if (rc.attackPointsTaken[k] == null)
			{
				float num = Vector3.Distance(rc.attackPoints[k].position, base.transform.position);
				if (num < dist)
				{
					closestAttackPoint = rc.attackPoints[k];
					dist = num;
					foundRef = k;
				}
			}
		}
		if (foundRef != -1)
		{
			rc.attackPointsTaken[foundRef] = this;
		}
		// The cooldown is shared, so several enemies starting at once produce only one voice line.
		if (Time.timeSinceLevelLoad - Global.enemyManager.lastVoice > 3f)
		{
			this.ai.speaker.PlayOneShot(this.voiceSound[UnityEngine.Random.Range(0, this.voiceSound.Length)]);
			Global.enemyManager.lastVoice = Time.timeSinceLevelLoad;
		}
		yield return base.StartCoroutine(this.nav.MoveToFixedDestination(closestAttackPoint, true, true, true));
		bool keepAttack = true;
		while (keepAttack)
		{
			if (_table != null)
			{
				// Snaps to the attack point's facing instead of turning smoothly.
				base.transform.rotation = closestAttackPoint.rotation;
				this.ai.anim.SetTrigger("Attack");
				yield return new WaitForSeconds(this.delayTime[0]);
				this.tr.Clear();
				this.tr.enabled = true;
				yield return new WaitForSeconds(this.delayTime[1]);
				this.itemDamageFX.Play(false);
				this.ai.speaker.PlayOneShot(this.itemHitSound[UnityEngine.Random.Range(0, this.itemHitSound.Length)]);
				yield return new WaitForSeconds(this.delayTime[2]);
				this.tr.enabled = false;
				yield return new WaitForSeconds(0.2f);
				this.itemDamageFX.Stop();
				if (_table.hp > 0f)
				{
					// Each swing deals itemAttackPower (32 by default) and is followed by a random
					// pause of 2 to 4 seconds.
					_table.DoFixedDamage(this.itemAttackPower);
					float waitTime = UnityEngine.Random.Range(2f, 4f);
					yield return new WaitForSeconds(waitTime);
				}
				else if (_table.hp == 0f)
				{
					// At zero hp this calls ResetRelatedExcept with this enemy excluded, waits a
					// frame, and then destroys the item through the item placer.
					rc.ResetRelatedExcept(this.ai);
					yield return new WaitForEndOfFrame();
					keepAttack = false;
					if (_table != null)
					{
						Global.itemPlacer.DestroyItem(_table);
					}
					if (Time.timeSinceLevelLoad - Global.enemyManager.lastVoice > 3f)
					{
						this.ai.speaker.PlayOneShot(this.moveSound[UnityEngine.Random.Range(0, this.moveSound.Length)]);
						Global.enemyManager.lastVoice = Time.timeSinceLevelLoad;
					}
				}
			}
			else if (_table == null)
			{
				// A table destroyed elsewhere ends the loop without further swings.
				keepAttack = false;
			}
		}
		yield return new WaitForEndOfFrame();
		this.Decide();
		yield break;
	}

	public void PlayAttackSound()
	{
		// Uses the same shared three-second voice cooldown as BreakTable.
		if (Time.timeSinceLevelLoad - Global.enemyManager.lastVoice > 3f)
		{
			this.ai.speaker.PlayOneShot(this.attackSound[UnityEngine.Random.Range(0, this.attackSound.Length)]);
			Global.enemyManager.lastVoice = Time.timeSinceLevelLoad;
		}
	}

	public void TakeDamage(int _amount)
	{
		// Hits are ignored once hp is zero, so DeathSequence starts only once.
		if (this.hp > 0)
		{
			if (this.HitFlash != null)
			{
				// Restarting the flash stops an older flash from restoring the original materials
				// in the middle of a newer one.
				base.StopCoroutine(this.HitFlash);
			}
			this.HitFlash = this.HitFlashCo();
			base.StartCoroutine(this.HitFlash);
			// dp is a percentage cut and the result is truncated: 50 damage at dp 20 removes 40,
			// and 7 damage at dp 30 removes 4 (4.9 truncated).
			this.hp -= (int)((float)_amount * (1f - (float)this.dp / 100f));
			// Clamped to 0..hpMax, so the bar fill stays in range and hp lands exactly on 0 for
			// the death check.
			this.hp = Mathf.Clamp(this.hp, 0, this.hpMax);
			if (this.ai.ib != null)
			{
				this.ai.ib.SetFill(this.hp, this.hpMax);
			}
			if (this.hp == 0)
			{
				base.StartCoroutine(this.DeathSequence());
			}
		}
	}

	public IEnumerator HitFlashCo()
	{
		// Swaps the whole material array for 0.15 seconds plus one frame.
		this.rendererToChange.sharedMaterials = this.hitMat;
		yield return new WaitForSeconds(0.15f);
		yield return null;
		this.rendererToChange.sharedMaterials = this.originalMat;
		yield break;
	}

	public IEnumerator DeathSequence()
	{
		// Halts movement and deregisters first, so the manager stops counting this enemy before
		// the short delay, the death effect and destruction.
		this.ai.nav.SetUnitSpeed(0f);
		Global.enemyManager.KillEnemy(this);
		yield return new WaitForSeconds(0.15f);
		yield return new WaitForEndOfFrame();
		UnityEngine.Object.Instantiate<GameObject>(this.deathObj, base.transform.position, base.transform.rotation);
		yield return new WaitForEndOfFrame();
		UnityEngine.Object.Destroy(base.gameObject);
		yield break;
	}

	[HideInInspector]
	public AIController ai;

	/// <summary>
	/// Current health, kept within 0..hpMax by TakeDamage.
	/// </summary>
	public int hp;

	public int hpMax;

	public int ap;

	/// <summary>
	/// Defence, as a percentage taken off incoming damage.
	/// </summary>
	public int dp;

	private Navigate nav;

	public int enemyRef;

	[HideInInspector]
	public int hasChamp;

	/// <summary>
	/// Champions reported by ChampionDetected; destroyed entries are pruned in Decide.
	/// </summary>
	public List<AIController> champs = new List<AIController>();

	public Material[] hitMat;

	public SkinnedMeshRenderer rendererToChange;

	public Material[] originalMat;

	public float attackPower;

	public float invadeTime;

	/// <summary>
	/// Seconds after invadeTime before Decide may choose to exit.
	/// </summary>
	public float duration = 120f;

	public GameObject escapeObj;

	public float itemAttackPower = 32f;

	public ParticleSystem itemDamageFX;

	public TrailRenderer tr;

	public AudioClip[] itemHitSound;

	public AudioClip[] attackSound;

	public AudioClip[] voiceSound;

	public AudioClip[] moveSound;

	public GameObject deathObj;

	/// <summary>
	/// The three timings used by both attack sequences.
	/// </summary>
	public float[] delayTime;

	/// <summary>
	/// The running hit flash coroutine, kept so that a new hit can stop it.
	/// </summary>
	private IEnumerator HitFlash;
}
