/*
 * Runs the inspector visit cycle and sends its result letters. ReviewAgentSpawn sends a visit
 * request letter from the level's lord when no agent is present and no request is pending, but
 * only on alternate calls. AllowVisit spawns the inspector at a random gate if the request is
 * answered within 100 seconds. RefuseVisit counts refusals and costs reputation from the third one
 * on. The warning and award methods each send a letter that states, and then applies, the
 * reputation and gold set for the current difficulty.
 */
using UnityEngine;

public class ThirdParty : MonoBehaviour {

	public GameObject[] agentObj;
	
	[Header("Letter Contents")]
	public string[] addCommentString;
	public AnimationCurve addCommentCurve;
	
	public string[] earlyString;
	public string earlyDescString;
	public AnimationCurve earlyCurve;
	
	public AnimationCurve repCurve;
	public AnimationCurve goldCurve;
	public AnimationCurve earlyRepCurve;
	public AnimationCurve earlyGoldCurve;
	
	[Header("Old Letter Contents")]
	public string[] titleStrings;
	public string[] mainStrings;
	public AIController currentAgent;
	
	/// <summary>
	/// Time.timeSinceLevelLoad at which the last request letter was sent; AllowVisit measures the
	/// 100 second window from it.
	/// </summary>
	float offeredTime;	//in seconds
	/// <summary>
	/// offerAvail means a request letter is waiting for an answer; timeToCome flips on every
	/// ReviewAgentSpawn call.
	/// </summary>
	bool offerAvail = false, timeToCome = true;
	
	public bool spawnAgents = true;
	
	public void ReviewAgentSpawn () {
		if (currentAgent == null && !offerAvail && timeToCome) {
			
			Mail pFind = new Mail();
			pFind.type = Mail.Type.VIPVisit;
			pFind.titleString = titleStrings[Random.Range(0, titleStrings.Length)];
			pFind.fromString = Global.currentLevel.lordName;
			pFind.dateString = Global.date._exactDate.tipText;
			
			pFind.mainString = mainStrings[Random.Range(0, mainStrings.Length)];
			pFind.mainString = pFind.mainString + "\n\n" +Global.currentLevel.lordName;
			
			Global.mailController.AddMail(pFind);
			
			offerAvail = true;
			offeredTime = Time.timeSinceLevelLoad;

		}
		// Flips on every call, including calls that send nothing, so letters go out at most on
		// every other call.
		timeToCome = !timeToCome;
	}
	
	void SpawnAgent () {
		
		// One index picks both the spawn point and the gate point, so the two lists must line up
		// by index.
		int randomGate = Random.Range(0, Global.currentLevel.spawnPoints.Count);
		
		// Global.currentLevel.inspector selects which agent prefab is spawned.
		GameObject guestObj = Instantiate (agentObj[Global.currentLevel.inspector], Global.currentLevel.spawnPoints[randomGate].position, Quaternion.identity);
		// Unity reports this as null once the agent object is destroyed, which lets the cycle
		// start again.
		currentAgent = guestObj.GetComponent<AIController>();
		guestObj.GetComponent<AI_agent>().EnterTavern(Global.currentLevel.gatePoints[randomGate]);	
	}
	
	public bool[] awarded;
	public int[] awardValue;
	/// <summary>
	/// Count of refusals since the last accepted visit; AllowVisit resets it to 0.
	/// </summary>
	public int refusals;
	
	public string[] warningTitle;
	public string[] warningMain;
	public string[] awardTitle;
	public string[] awardMain;
	public string[] fullAwardTitle;
	public string[] fullAwardMain;
	
	void Awake() {
		// Makes this instance the one reached through Global.thirdParty.
		Global.thirdParty = this;
	}
	
	public void AllowVisit () {
		if (currentAgent == null && offerAvail) {
			// An answer more than 100 seconds after the letter spawns nobody, but still clears the
			// request and the refusal count.
			if (Time.timeSinceLevelLoad - offeredTime < 100f) {
				
				SpawnAgent();
				
			}
		}
		offerAvail = false;
		refusals = 0;
	}
	
	public void RefuseVisit () {
		offerAvail = false;
		refusals++;
		// The penalty grows with the count: the third refusal costs 12 reputation and the fourth
		// costs 16.
		if (refusals >= 3) {
			Global.tavern.AddRep(-4f*refusals);
		}
	}
	
	public void SendWarningMail () {
		
		Mail awardMail = new Mail();
		
			awardMail.type = Mail.Type.Letter;
		
		
		awardMail.fromString = Global.currentLevel.lordName;
		awardMail.dateString = Global.date._exactDate.tipText;
		
		// One index picks both the title and the body, so warningMain needs at least as many
		// entries as warningTitle.
		int pick = Random.Range(0, warningTitle.Length);
		
		awardMail.titleString = warningTitle[pick];
		// The letter quotes the same difficulty value that is then taken from reputation, so the
		// text matches the effect.
		awardMail.mainString = warningMain[pick]+"\n\nYou've lost "+(Global.difficulty.inspectionRepLoss[Global.currentDifficulty]).ToString("F0")+" reputation";
		
		Global.mailController.AddMail(awardMail);
			
		Global.tavern.AddRep(-Global.difficulty.inspectionRepLoss[Global.currentDifficulty]);
	}
	
	public void SendAwardMail () {
		
		Mail awardMail = new Mail();
		
			awardMail.type = Mail.Type.Letter;
		
		awardMail.fromString = Global.currentLevel.lordName;
		awardMail.dateString = Global.date._exactDate.tipText;
		
		// The same shared index is used here, so awardMain needs at least as many entries as
		// awardTitle.
		int pick = Random.Range(0, awardTitle.Length);
		
		awardMail.titleString = awardTitle[pick];
		awardMail.mainString = awardMain[pick]+"\n\nYou've earned "+Global.difficulty.inspectionNormalAwardRep[Global.currentDifficulty].ToString("F0")+" reputation and "+Global.difficulty.inspectionNormalAwardGold[Global.currentDifficulty]+" Gold";
		
		Global.mailController.AddMail(awardMail);
			
		Global.tavern.AddRep(Global.difficulty.inspectionNormalAwardRep[Global.currentDifficulty]);
		
		Global.money.AddGold(Global.difficulty.inspectionNormalAwardGold[Global.currentDifficulty]);
		// The gold is also added to this month's award total in the policy record.
		Global.policy.thisMonth.award += Global.difficulty.inspectionNormalAwardGold[Global.currentDifficulty];
	}
	
	/// <summary>
	/// Same steps as SendAwardMail, but using the full-award strings and the inspectionFullAward
	/// amounts.
	/// </summary>
	public void SendFullAwardMail () {
		
		Mail awardMail = new Mail();
		
			awardMail.type = Mail.Type.Letter;
		
		
		awardMail.fromString = Global.currentLevel.lordName;
		awardMail.dateString = Global.date._exactDate.tipText;
		
		int pick = Random.Range(0, fullAwardTitle.Length);
		
		awardMail.titleString = fullAwardTitle[pick];
		awardMail.mainString = fullAwardMain[pick]+"\n\nYou've earned "+Global.difficulty.inspectionFullAwardRep[Global.currentDifficulty].ToString("F0")+" reputation and "+Global.difficulty.inspectionFullAwardGold[Global.currentDifficulty]+" Gold";
		
		Global.mailController.AddMail(awardMail);
			
		Global.tavern.AddRep(Global.difficulty.inspectionFullAwardRep[Global.currentDifficulty]);
		
		Global.money.AddGold(Global.difficulty.inspectionFullAwardGold[Global.currentDifficulty]);
		// This gold is also added to this month's award total.
		Global.policy.thisMonth.award += Global.difficulty.inspectionFullAwardGold[Global.currentDifficulty];
	}
}
