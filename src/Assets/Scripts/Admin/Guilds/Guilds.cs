/*
 * Holds guild contract data in a serializable record, and a component that registers itself as
 * Global.guilds in Awake and keeps a list of these records.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Guild{
	public string guildName;
	public AI_guest.AIClass guildType;
	public int duration;
	public int minRoomSize;
	public int perUnitPriceOffered;
	public int remainingMonth;
	/// <summary>
	/// Starts at -1.
	/// </summary>
	public int currentlyUnderContract = -1;
	public int extraTraffic;
}
public class Guilds : MonoBehaviour{
	public List<Guild> guildList = new List<Guild>();
	void Awake(){
		Global.guilds = this;
	}

	public void SearchForOffers(){
	}
}
