/*
 * Builds each room in rcd, in list order, through loadZone using the zone config at the room's
 * roomType, with an extra frame between rooms.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelNineConstructor : MonoBehaviour
{
	public LoadZone loadZone;

	public List<RoomData> rcd = new List<RoomData>();

	public IEnumerator Thread()
	{
		for (int i = 0; i < rcd.Count; i++)
		{
			ZoneConfig zc = loadZone.zcArr[rcd[i].roomType];
			yield return StartCoroutine(loadZone.BuildRoom(zc, rcd[i]));
			yield return null;
		}
	}
}
