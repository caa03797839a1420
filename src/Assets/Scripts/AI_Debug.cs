/*
 * Each frame, places one arrow on the NavMeshAgent's current steering target and turns the other
 * toward that point at a fixed height of 1.5.
 */
using UnityEngine;
using UnityEngine.AI;

public class AI_Debug : MonoBehaviour {

	NavMeshAgent agent;
	public Transform arrow_01;
	public Transform arrow_02;
	

	void Awake()
	{
		agent = GetComponent<NavMeshAgent>();
		// Unparented so this arrow stays on the target instead of moving with the agent.
		arrow_01.SetParent(null);
	}
	
	void Update () {
		Vector3 rotVec = agent.steeringTarget;

		rotVec.y = 1.5f;
		arrow_02.LookAt(rotVec);
		arrow_01.position =	agent.steeringTarget;
		
	}
}
