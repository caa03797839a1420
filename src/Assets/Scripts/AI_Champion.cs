/*
 * Drives a sponsored champion inside the tavern. SetChampStat loads stats and skill flags from a
 * ChampionProfile. Decide then picks one activity (leave, fight, stay in a suite or free roam) and
 * starts it as a coroutine; the combat and suite coroutines call Decide again when they finish.
 * ReleaseChampion and SendOnQuest only set flags, which the next Decide or the suite loop acts on.
 * Incoming hits go through TakeDamage, outgoing hits through AttackInvader, and both use a counter
 * that grants one evade or critical per cycle of attempts. Leaving or dying hands the claimed bed
 * back to the desk director and removes the champion from the manager's list.
 */
using UnityEngine;
using System.Collections;

public class AI_Champion : MonoBehaviour {
	//assigned when the champ enters

	public ChampionProfile cp;
	[HideInInspector]
	public AIController ai;
	public Material hitMat;
	public SkinnedMeshRenderer rendererToChange;
	public Material originalMat;
	Look look;
	Navigate nav;
	public ParticleSystem[] fx;
	public GameObject spawnFX;

	public enum Status
	{
		None,
		Idle,
		Patrol,
		Combat,
		Retreat,
		Released,
		OnQuest
	}
	public Status status;

	//audio stuff
	public AudioSource speaker;
	public AudioClip hitSound;
	public AudioClip[] attackVoice;
	public AudioClip[] idleVoice;
	public AudioClip[] enterCombat;

	//stats
	public int hp;
	public int hpMax;
	public int mp;
	public int mpMax;
	public int ap;
	public int dp;

	/// <summary>
	/// Set by the public interface methods and read by Decide and SpendTimeInSuite, so a release or
	/// quest takes effect at the next decision point rather than immediately.
	/// </summary>
	bool released = false;
	bool onQuest = false;

	//behaviour variables
	public Room champRoom;
	public RoomInt roomBed;
	public bool stayedInRoom;

	public SphereCollider dCollider;

	/// <summary>
	/// -1 means no critical slot has been drawn yet; otherwise it is the attack index within the
	/// current cycle that will crit, compared against currentCritCount.
	/// </summary>
	int nextCrit = -1;
	int currentCritCount;

	/// <summary>
	/// Same scheme as nextCrit for dodging: -1 until the first hit draws a slot, then the hit index
	/// within the cycle that is evaded.
	/// </summary>
	int nextEvade = -1;
	int currentEvadeCounter;

	//utility
	IEnumerator HitFlash;

	public GameObject deathObj;
	public GameObject[] weapon;
	public GameObject weaponFX;

	/// <summary>
	/// Indexed by the integer value of the profile's skill enum; SetChampStat only ever sets
	/// entries to true, so flags accumulate.
	/// </summary>
	public bool[] skills = new bool[25];

	void Awake()
	{
		ai=GetComponent<AIController>();
		look=GetComponent<Look>();
		nav=GetComponent<Navigate>();

	}

	//Interface

	public void ReleaseChampion()
	{
		cp.contracted=false;
		released = true;
	}

	public void SendOnQuest()
	{
		onQuest = true;
	}

	/// <summary>
	/// Hp and mp start full from the profile maxima; every skill listed in the profile sets its
	/// slot in skills, which TakeDamage and AttackInvader then test by index.
	/// </summary>
	public void SetChampStat(ChampionProfile _cp)
	{
		ai.aName=_cp.champName;
		cp = _cp;
		hpMax=_cp.maxHp;
		hp=_cp.maxHp;
		mpMax=_cp.maxMp;
		mp=mpMax;
		ap=_cp.attackPoint;
		dp=_cp.defencePoint;

		for (int i=0; i < _cp.champSkills.Count; i++)
		{
			skills[(int)_cp.champSkills[i]]=true;
		}
	}

	/// <summary>
	/// Uses a fixed walking speed of 1.8, then sends the champion toward the nearest gate and binds
	/// its HP bar so the fill shows the current hp.
	/// </summary>
	public void EnterTavern(Transform _target)
	{
		status=Status.Idle;
		ai.nav.SetUnitSpeed(1.8f);
		StartCoroutine(nav.MoveToNearestGate(_target));
		Global.invasionUI.SetHPToAIC(ai);
		if (ai.ib != null)
			ai.ib.SetFill(hp, hpMax);
	}

	/// <summary>
	/// Returns the bed to the desk director's pool before walking out so another champion can claim
	/// it, then walks to a random gate point and a random exit point before destroying the object.
	/// </summary>
	public IEnumerator LeaveTavern()
	{
		if (roomBed != null)
		{
			Global.deskDirector.AddFurnitureRoomInt(roomBed, false);
			roomBed = null;
			champRoom = null;
		}
		
		yield return StartCoroutine(nav.ExitRoom(true));
		if (Global.championManager.championList.Contains(this))
		{
			Global.championManager.championList.Remove(this);
		}
		int resultant = Random.Range(0, Global.currentLevel.gatePoints.Count);
		yield return StartCoroutine(nav.MoveToFixedDestination(Global.currentLevel.gatePoints[resultant], true,false,true));

		resultant = Random.Range(0, Global.currentLevel.exitPoints.Count);
		yield return StartCoroutine(nav.MoveToFixedDestination(Global.currentLevel.exitPoints[resultant], true,false,true));

		yield return new WaitForEndOfFrame();

		Destroy(gameObject);
	}

	// Decisions

	public void Decide()
	{
		// foundIssue is cleared by the first branch that starts an activity, so later branches are
		// skipped; the order below is the priority: released, quest, combat, then suite or
		// roaming.
		bool foundIssue = true;
		// The collider is enabled only in AttackInvader after leaving the room, so it is off
		// outside combat.
		dCollider.enabled=false;

		nav.SetUnitSpeed(1.8f);
		nav.spc.arrivalDistance = .2f;

		// Both leaving branches start LeaveTavern by name, and status records why the champion
		// left.
		if (foundIssue && released) {
			foundIssue = false;
			status=Status.Released;
			QuickMsg qm = new QuickMsg ();
			qm.colorRef = 0;
			qm.textContent = "Champion (" + ai.aName + ") has been released from sponsorship.";
			Global.quickMsgController.AddMsg(qm);
			StartCoroutine("LeaveTavern");
		}

		if (foundIssue && onQuest) {
			foundIssue = false;
			status=Status.OnQuest;
			QuickMsg qm = new QuickMsg ();
			qm.colorRef = 2;
			qm.textContent = "Champion (" + ai.aName + ") is on his way for a quest (" + Global.championManager.questDifficultyText[(int)cp.questDifficulty] +").";
			Global.quickMsgController.AddMsg(qm);
			StartCoroutine("LeaveTavern");
		}

		// Any enemy present overrides resting; AttackInvader calls Decide again when the invasion
		// ends.
		if (foundIssue && Global.enemyManager.enemyList.Count > 0)
		{
			foundIssue=false;
			status=Status.Combat;
			StartCoroutine("AttackInvader");
		}

		// Claiming a bed does not clear foundIssue, so the next branch sends the champion straight
		// to the newly claimed suite in the same call.
		if (foundIssue && champRoom == null && Global.deskDirector.vs_Bed.Count > 0)
		{
			int rand = Random.Range(0, Global.deskDirector.vs_Bed.Count);
			roomBed = Global.deskDirector.vs_Bed[rand];
			Global.deskDirector.vs_Bed.RemoveAt(rand);
			champRoom = roomBed.furniture.root;
		}

		// stayedInRoom alternates between this branch and the next, so a champion with a room
		// switches between a suite stay and a free roam on each decision.
		if (foundIssue && stayedInRoom == false && champRoom != null)
		{
			status=Status.Idle;
			stayedInRoom = true;
			StartCoroutine("SpendTimeInSuite");
			foundIssue = false;
		}

		if (foundIssue && stayedInRoom)
		{
			status=Status.Idle;
			stayedInRoom = false;
			StartCoroutine(nav.FreeRoam(true, false, false));
			foundIssue = false;
		}

		if (foundIssue)
		{
			status=Status.Idle;
			foundIssue = false;
			StartCoroutine(nav.FreeRoam(true, false, false));
		}
	}

	/// <summary>
	/// Damage is ignored once hp reaches 0, so hits that land during DeathSequence do nothing.
	/// </summary>
	public void TakeDamage(int _amount, Vector3 attackerPos)
	{
		if (hp>0)
		{
			///Evade Handling
			bool evaded=false;
			// Draws the evade slot for a cycle whose length depends on the highest evade skill
			// held: 10, 7, 5 or 2 hits. With no evade skill nextEvade stays -1, which the counter
			// never equals, so no hit is evaded.
			if (nextEvade==-1)
			{
				if (skills[9])
				{
					nextEvade=Random.Range(0,10);
				}

				if (skills[10])
				{
					nextEvade=Random.Range(0,7);
				}
				
				if (skills[11])
				{
					nextEvade=Random.Range(0,5);
				}
				
				if (skills[12])
				{
					nextEvade=Random.Range(0,2);
				}	
			}

			if (currentEvadeCounter == nextEvade)
			{
				evaded=true;
			}

			currentEvadeCounter++;

			// Ends the cycle and draws a new slot. With skills[10], for example, nextEvade is
			// drawn from 0..6, one of every 7 hits is dodged, and the counter resets after the
			// seventh.
			if (skills[9] && currentEvadeCounter>=10)
			{
				nextEvade=Random.Range(0,10);
				currentEvadeCounter=0;
			}


			if (skills[10] && currentEvadeCounter>=7)
			{
				nextEvade=Random.Range(0,7);
				currentEvadeCounter=0;
			}

			if (skills[11] && currentEvadeCounter>=5)
			{
				nextEvade=Random.Range(0,5);
				currentEvadeCounter=0;
			}

			if (skills[12] && currentEvadeCounter>=2)
			{
				nextEvade=Random.Range(0,2);
				currentEvadeCounter=0;
			}

			if (!evaded)
			{
				// Stopping the previous flash first keeps overlapping hits from leaving the hit
				// material on when an older coroutine finishes.
				if (HitFlash != null)
					StopCoroutine(HitFlash);
				HitFlash = HitFlashCo();
				StartCoroutine(HitFlash);
				// dp is a percentage reduction: 40 damage against dp 25 gives (int)(40 * 0.75) =
				// 30 hp lost, and the clamp keeps hp within 0..hpMax.
				hp-=(int)(_amount*(1f-(dp/100f)));
				hp = Mathf.Clamp(hp, 0, hpMax);
				if (ai.ib != null)
					ai.ib.SetFill(hp, hpMax);

				if (hp <= 0)
				{
					QuickMsg msg = new QuickMsg();
					msg.colorRef = 0;
					msg.textContent = "Champion ("+ai.aName+") has fallen during combat.";
					Global.quickMsgController.AddMsg(msg);
					StartCoroutine(DeathSequence());
				}

			}
			else if (evaded)
			{
				Global.invasionUI.ShowCombatUI(InvasionUIManager.CombatUIType.Evade, 0, attackerPos);
			}
		}

	}


	/// <summary>
	/// Swaps the shared material to hitMat for about 0.15 s plus one frame, then restores
	/// originalMat.
	/// </summary>
	public IEnumerator HitFlashCo()
	{
		rendererToChange.sharedMaterial = hitMat;
		yield return new WaitForSeconds(.15f);
		yield return null;
		rendererToChange.sharedMaterial = originalMat;
	}

	/// <summary>
	/// Marks the profile Dead and frees the bed and the list entry first, so other systems stop
	/// counting the champion, then halts movement, spawns deathObj at the same pose and destroys
	/// itself.
	/// </summary>
	public IEnumerator DeathSequence()
	{
		cp.state = ChampionProfile.State.Dead;
		if (roomBed != null)
		{
			Global.deskDirector.AddFurnitureRoomInt(roomBed, false);
			roomBed = null;
			champRoom = null;
		}
		if (Global.championManager.championList.Contains(this))
		{
			Global.championManager.championList.Remove(this);
		}
		ai.nav.SetUnitSpeed(0);
		yield return new WaitForSeconds(.15f);
		
		yield return new WaitForEndOfFrame();
		Instantiate(deathObj, transform.position, transform.rotation);

		yield return new WaitForEndOfFrame();
		Destroy(gameObject);
	}


	public IEnumerator AttackInvader()
	{
		yield return null;

		//determine the proper way to get out of the room

		yield return StartCoroutine(nav.ExitRoom(true));
		dCollider.enabled=true;

		if (Global.championManager.CanChampVoice())
			speaker.PlayOneShot(enterCombat[Random.Range(0, enterCombat.Length)]);

		// Only the Assassin has a combat loop; the other types fall through to the final Decide
		// right after leaving the room.
		if (cp.champType == ChampionController.ChampType.HolyKnight)
		{
		}

		if (cp.champType == ChampionController.ChampType.ElementalArcher)
		{
		}

		if (cp.champType == ChampionController.ChampType.Assassin)
		{
			ai.nav.SetUnitSpeed(5);
			while(Global.enemyManager.midInvasion)
			{
				if (Global.enemyManager.enemyList.Count>0)
				{
					nav.spc.arrivalDistance = 2;
					AI_Enemy targetEnemy=Global.enemyManager.FindClosestEnemy(transform.position);
					// hasChamp counts champions that have locked onto this enemy; the second and
					// later ones approach a random point one unit away on the ground plane, so
					// attackers spread around the target instead of stacking.
					targetEnemy.hasChamp++;

					Vector2 randV2 = Random.insideUnitCircle;
					randV2.Normalize();
					Vector3 rand = Vector3.zero;
					if (targetEnemy.hasChamp>1)
					{
						rand = new Vector3(randV2.x,0,randV2.y);
						nav.spc.arrivalDistance = .2f;
					}


					// Keeps chasing and attacking this target until it is destroyed or its hp
					// reaches 0, then picks the closest enemy again while the invasion lasts.
					while(targetEnemy != null)
					{
						nav.unit.MoveTo(targetEnemy.transform.position+rand);
						yield return null;
						yield return new WaitForEndOfFrame();
						if(targetEnemy!=null)
						{
							float dist = Vector3.Distance(transform.position, targetEnemy.transform.position+rand);
							// The attack starts only within 2.1 units of the target point, just
							// beyond the arrival distance of 2 used for an unshared target.
							if(dist <= (2f+.1f))
							{
								//keep hitting until destroyed or out of range
								if (targetEnemy.hp>0)
								{

									//slowly turn to target
									bool rotateToEnemy = true;
									// Turns at 100 degrees per second until facing within 5
									// degrees, or until the target disappears, before the swing
									// starts.
									while(rotateToEnemy)
									{
										if (targetEnemy!=null)
										{
											Quaternion finalPos = Quaternion.LookRotation(targetEnemy.transform.position - transform.position);
											transform.rotation = Quaternion.RotateTowards(transform.rotation, finalPos, 100 * Time.deltaTime);
											if (Quaternion.Angle(finalPos, transform.rotation) <= 5)
												rotateToEnemy = false;
										}else if (targetEnemy==null){
											rotateToEnemy =false;
										}
										yield return null;
									}


									// The weapon swap and the waits time the hit to the animation:
									// 0.4 s wind-up, sound, then 0.2 s before damage is applied.
									ai.anim.SetTrigger("FastAttack");
									weapon[1].SetActive(true);
									weapon[0].SetActive(false);
									yield return new WaitForSeconds(.4f);
									speaker.PlayOneShot(attackVoice[Random.Range(0, attackVoice.Length)]);
									speaker.PlayOneShot(hitSound);
									yield return new WaitForSeconds(.2f);
									weaponFX.SetActive(true);
									if (targetEnemy !=null)
									{	
										int hitCount = 1;
										// Base hits double with skills[0] against a weaker target
										// or skills[1] against a stronger one, and a critical
										// doubles again. Example: ap 10 with skills[0] and a crit
										// gives 1 * 2 * 2 = 4 hits, so 40 damage.
										if (skills[0] && targetEnemy.hp < hp)
										{
											hitCount = 2;
										}
											
										if (skills[1] && targetEnemy.hp> hp)
										{
											hitCount = 2;
										}

										bool criticalHit = false;

										if (skills[2] || skills[3] || skills[4] || skills[5])
										{

											// Critical hits use the same slot-per-cycle scheme as
											// evasion, with cycle lengths of 10, 7, 4 and 2
											// attacks for skills[2] to skills[5].
											if (nextCrit == -1)
											{
											
												if (skills[2]) 
												{
													nextCrit=Random.Range(0,10);
												}

												if (skills[3])
												{
													nextCrit=Random.Range(0,7);
												}

												if (skills[4])
												{
													nextCrit=Random.Range(0,4);
												}

												if (skills[5])
												{
													nextCrit=Random.Range(0,2);
												}

											}

											if (currentCritCount == nextCrit)
											{
												criticalHit = true;
												hitCount = hitCount *2;
											}

											currentCritCount++; 

											if (skills[2]  && currentCritCount>=10)
											{
												currentCritCount = 0;
												nextCrit = Random.Range(0,10);
											}

											if (skills[3] && currentCritCount>=7)
											{
												currentCritCount = 0;
												nextCrit = Random.Range(0,7);
											}

											if (skills[4] && currentCritCount>=4)
											{
												currentCritCount = 0;
												nextCrit = Random.Range(0,4);
											}

											if (skills[5] && currentCritCount>=2)
											{
												currentCritCount = 0;
												nextCrit = Random.Range(0,2);
											}
										}
											targetEnemy.TakeDamage(ap*hitCount);

											if (!criticalHit)
												Global.invasionUI.ShowCombatUI(InvasionUIManager.CombatUIType.Damage, ap*hitCount, targetEnemy.ai.headRef.position);
											else if (criticalHit)
												Global.invasionUI.ShowCombatUI(InvasionUIManager.CombatUIType.CriticalDamage, ap*hitCount, targetEnemy.ai.headRef.position);
									}
									yield return new WaitForSeconds(.1f);
									weaponFX.SetActive(false);
									yield return new WaitForSeconds(.3f);
									weapon[1].SetActive(false);
									weapon[0].SetActive(true);
									yield return new WaitForSeconds(.5f);
									yield return new WaitForSeconds(.2f);
									yield return new WaitForEndOfFrame();
								}else if (targetEnemy.hp<=0){
									break;
								}
							}
						}
					}
				}
				yield return null;
			}
		}

		// Runs once the invasion flag clears, or at once for types without a combat loop.
		yield return new WaitForEndOfFrame();
		Decide();
	}

	/// <summary>
	/// Spawns spawnFX at the given position after a 0.25 s delay.
	/// </summary>
	private IEnumerator SpawnHitFX(Vector3 _pos)
	{
		yield return new WaitForSeconds(.25f);
		Instantiate(spawnFX, _pos, Quaternion.identity);
	}

	/// <summary>
	/// Registers the champion with its suite, walks to the door exit point, then performs a number
	/// of random furniture activities before calling Decide again.
	/// </summary>
	public IEnumerator SpendTimeInSuite()
	{
		yield return null;

		champRoom.AddAI(ai);

		ai.aState="Moving to suite";

		yield return StartCoroutine(nav.MoveToFixedDestination(champRoom.door.exitPoint, false,false,true));

		// More activities for champions with a higher roomStayer value: roomStayer 2 gives 2 * 3 +
		// 1 = 7 activities.
		int roomActivity = (cp.roomStayer*3)+1;

		for (int i=0; i<roomActivity; i++)
		{

			// Checked before each activity so a release or quest ends the stay and the closing
			// Decide sends the champion out.
			if (onQuest || released)
				break;

			int rand = Random.Range(0,3);
			SuiteFurniture sf =null;
			// Picks the last furniture in the room whose SuiteFurniture type matches the random
			// roll of 0 to 2.
			foreach (Furniture f in champRoom.roomFurniture)
			{
				if (f.GetComponent<SuiteFurniture>().type == (SuiteFurniture.Type)rand)
				{
					sf = f.GetComponent<SuiteFurniture>();
				}
			}

			//Idle on decoration
			if ((int)sf.type == 0)
			{

				ai.aState="Moving to bear statue";
				int resultant = Random.Range(0,sf.secPoint.Length);
				StartCoroutine(look.LookAtTarget(sf.entryPoint));
				yield return StartCoroutine(nav.MoveToFixedDestination(sf.secPoint[resultant], true,false,true));

				ai.aState="Admiring bear statue";
				int animRand = Random.Range(1,4);
				ai.anim.SetInteger("idleReaction", animRand);
				if (Global.championManager.CanChampVoice())
					speaker.PlayOneShot(idleVoice[Random.Range(0, idleVoice.Length)]);
				yield return new WaitForSeconds(10);

				ai.anim.SetInteger("idleReaction",0);


				// Heals 1 hp per second for 7 seconds when hurt, clamped to hpMax; otherwise waits
				// the same 7 seconds, so the activity lasts the same time either way.
				if (hp < hpMax)
				{

					for(int t=0;t<7;t++)
					{

						hp++;
						hp = Mathf.Clamp(hp, 0, hpMax);
						if (ai.ib != null)
							ai.ib.SetFill(hp, hpMax);
						yield return new WaitForSeconds(1);
					}
				}else{
					yield return new WaitForSeconds(7);
				}

				StartCoroutine(look.StopLookAtTarget());
				yield return new WaitForSeconds(3);
			}
			//Idle at Dresser
			if (sf.type == SuiteFurniture.Type.dresser)
			{
				ai.aState="Moving to dresser";
				yield return StartCoroutine(nav.MoveToFixedDestination(sf.entryPoint, true,false,true));

				ai.aState="Working through some paperwork";

				if (Global.championManager.CanChampVoice())
					speaker.PlayOneShot(idleVoice[Random.Range(0, idleVoice.Length)]);

				if (hp < hpMax)
				{

					for(int t=0;t<7;t++)
					{

						hp++;
						hp = Mathf.Clamp(hp, 0, hpMax);
						if (ai.ib != null)
							ai.ib.SetFill(hp, hpMax);
						yield return new WaitForSeconds(1);
					}
				}else{
					yield return new WaitForSeconds(7);
				}

				yield return new WaitForSeconds(10);
			}

			if (sf.type == SuiteFurniture.Type.fireplace)
			{
				//Sit at Fireplace
				ai.aState="Moving to fireplace";
				
				// Looks at the fire while walking, then plays three one-shot effects before the
				// looping effect starts; EndFX stops the loop after the couch rest.
				StartCoroutine(look.LookAtTarget(sf.lookPoint));
				yield return StartCoroutine(nav.MoveToFixedDestination(sf.entryPoint, true,false,true));

				ai.aState="Firing up firplace";
				ai.anim.SetBool("CrouchFireplace", true);
				yield return new WaitForSeconds(3);
				sf.OnceFX(8);
				yield return new WaitForSeconds(1);
				sf.OnceFX(4);
				yield return new WaitForSeconds(.3f);
				sf.OnceFX(12);
				yield return null;
				sf.StartFX();

				ai.anim.SetBool("CrouchFireplace",false);
			
				int resultant = Random.Range(0,sf.secPoint.Length);
				yield return new WaitForSeconds(4);
				StartCoroutine(look.StopLookAtTarget());
				yield return new WaitForSeconds(1);
				ai.aState="Moving to couch";
				yield return StartCoroutine(nav.MoveToFixedDestination(sf.secPoint[resultant], true,false,true));

				ai.aState="Resting by couch";
				ai.anim.SetBool("Sit", true);
				yield return new WaitForSeconds(10);
				ai.anim.SetInteger("SitPose", 0);
				if (Global.championManager.CanChampVoice())
					speaker.PlayOneShot(idleVoice[Random.Range(0, idleVoice.Length)]);
				if (hp < hpMax)
				{

					for(int t=0;t<7;t++)
					{

						hp++;
						hp = Mathf.Clamp(hp, 0, hpMax);
						if (ai.ib != null)
							ai.ib.SetFill(hp, hpMax);
						yield return new WaitForSeconds(1);
					}
				}else{
					yield return new WaitForSeconds(7);
				}
				sf.EndFX();
				yield return new WaitForSeconds(2);
				ai.anim.SetBool("Sit", false);
				yield return new WaitForSeconds(2);
			}
			
		}

		// Reached after the activity count runs out or after an early break.
		Decide();
	}
}
