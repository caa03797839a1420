/*
 * Asset holding lists of RoomData and ItemData, both empty until filled.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelPrebuiltData : ScriptableObject
{
	public List<RoomData> rData = new List<RoomData>();
	public List<ItemData> iData = new List<ItemData>();
}
