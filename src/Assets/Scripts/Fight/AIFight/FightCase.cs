/*
 * Serializable record that pairs two fighters and their AI_Fight parts with a rig, a fight
 * position, and flags for reachability and arrival.
 */
using UnityEngine;

[System.Serializable]
public class FightCase{
	public AIController fighterOne;
	public AI_Fight oneF;
	public AIController fighterTwo;
	public AI_Fight twoF;
	
	public FightRig fightRig;
	public Vector3 fightPos;
	public bool canReachFightRig = false;
	public bool fighterOneArrived = false;
	public bool fighterTwoArrived = false;
}
