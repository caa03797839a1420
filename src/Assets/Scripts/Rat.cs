/*
 * Runs one rat from arrival to exit. Deploy picks a rat-point group with no owning property or a
 * purchased one, chooses two different child points in it and starts Move. Move slides the rat
 * onto the NavMesh, lets the NavMeshAgent walk it in bursts with pauses, slides it off to the end
 * point and destroys it. OnMouseDown stops Move, spawns a corpse and pays rewards. Both exits
 * remove the rat from Global.dirt.ratList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Rat : MonoBehaviour
{
	public Animator anim;
	public float speed = 5.0f;
	public bool deployed;
	
	Vector3 startPos;
	Vector3 endPos;
	
	public SkinnedMeshRenderer r;
	public BoxCollider bc;
	public NavMeshAgent agent;
	
	public GameObject corpseObj;
	public AudioSource speaker;
	
	public void Deploy()
	{
		//get start pos
		int randomIndex = 0;
		bool point = false;
		// Keeps drawing random groups, so at least one group must have either no rootProperty or a
		// purchased one.
		while(!point)
		{
			randomIndex = Random.Range(0,Global.currentLevel.ratPoints.Count);
			RatPointsProperty rpp = Global.currentLevel.ratPoints[randomIndex].GetComponent<RatPointsProperty>();
			if(rpp.rootProperty == null)
			{
				point = true;
			}
			if(rpp.rootProperty != null)
			{
				if(rpp.rootProperty.purchased)
					point = true;
			}
		}
		
		int childIndex = Random.Range(0, Global.currentLevel.ratPoints[randomIndex].childCount);
		startPos = Global.currentLevel.ratPoints[randomIndex].GetChild(childIndex).position;

		// Redraws until the end child differs from the start child, so the chosen group needs at
		// least two children.
		int childIndex2 = Random.Range(0, Global.currentLevel.ratPoints[randomIndex].childCount);
		while(childIndex2 == childIndex)
		{
			childIndex2 = Random.Range(0, Global.currentLevel.ratPoints[randomIndex].childCount);
		}
		endPos = Global.currentLevel.ratPoints[randomIndex].GetChild(childIndex2).position;
		
		gameObject.SetActive(true);
		StartCoroutine("Move");
	}
	
	public void OnMouseDown()
	{
		StopCoroutine("Move");
		r.enabled = false;
		bc.enabled = false;
		//corpse
		GameObject corpse = Instantiate(corpseObj,transform.position, transform.rotation);
		// Killing a rat adds 10 gold, 10 to this month's award and 10 reputation.
		Global.money.AddGold(10,transform.position);
		Global.policy.thisMonth.award +=10;
		Global.tavern.AddRep(10.0f);
	    corpse.GetComponent<RatCorpse>().Deploy();
		
		if(Global.dirt.ratList.Contains(this))
			Global.dirt.ratList.Remove(this);
		
		Destroy(gameObject);
	}
	
	public IEnumerator Move()
	{
		speaker.Play();
		transform.position = startPos;
		transform.LookAt(endPos);
		r.enabled = true;
		bc.enabled = true;

		Vector3 secPos = transform.position;
		NavMeshHit hit;
		
		// Start and end are snapped to the nearest NavMesh point within 2 units, kept as they are
		// if none is found, and then flattened to y = 0.
		if(NavMesh.SamplePosition(startPos, out hit, 2.0f, NavMesh.AllAreas))
		{
			secPos = hit.position;
		}
		
		Vector3 secEndPos = endPos;
		if(NavMesh.SamplePosition(endPos, out hit, 2.0f, NavMesh.AllAreas))
		{
			secEndPos = hit.position;
		}
		
		secPos.y = 0;
		secEndPos.y = 0;

		transform.LookAt(secPos);
		
		// Slides from the raw start point onto the NavMesh point over about two thirds of a second
		// before the agent is enabled.
		for(float i = 0.0f; i < 1.0f; i += Time.deltaTime * 1.5f)
		{
			transform.position = Vector3.Lerp(startPos,secPos,i);
			yield return null;
		}
		transform.position = secPos;

		yield return null;
		agent.enabled = true;
		yield return null;
		agent.SetDestination(secEndPos);
		yield return null;
		// Each pass ramps speed from 0 to 1 over a second, walks for 1 to 5 seconds, ramps back
		// down, then plays LookAround and waits 2.5 seconds. The remaining distance is only
		// checked between passes.
		while(agent.remainingDistance > 0.1f) {
			for(float i= 0.0f; i < 1.0f; i+= Time.deltaTime) {
				agent.speed = i;
				yield return null;
			}
			agent.speed = 1.0f;
			float randomTime = Random.Range(1.0f,5.0f);
			for(float i = 0.0f; i < randomTime; i+= Time.deltaTime) {
				yield return null;
			}
			yield return null;
			
			for(float i = 1.0f; i > 0.0f; i -= Time.deltaTime) {
				agent.speed = i;
				yield return null;
			}
			agent.speed = 0.0f;
			yield return null;
			anim.SetTrigger("LookAround");
			yield return new WaitForSeconds(2.5f);
			yield return null;
		}

		// With the agent and collider off, the last slide to the raw end point cannot be steered
		// by the agent or clicked.
		agent.enabled = false;
		bc.enabled = false;
		for(float i = 0.0f; i < 1.0f; i+= Time.deltaTime*1.5f)
		{
			transform.position = Vector3.Lerp(secEndPos,endPos,i);
			yield return null;
		}
		transform.position = endPos;
		if(Global.dirt.ratList.Contains(this))
			Global.dirt.ratList.Remove(this);

		yield return null;
		Destroy(gameObject);
	}

	void FixedUpdate()
	{
		// Passes the agent's speed to the animator's Vertical parameter every physics step.
		anim.SetFloat("Vertical",agent.velocity.magnitude);
	}
}
