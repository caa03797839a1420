/*
 * Registers itself globally; Thread builds each prebuilt room through Global.lz in order, one
 * frame apart, and then places the prebuilt items.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelPrebuiltController : MonoBehaviour
{
	public LevelPrebuiltData data;

	public void Awake()
	{
		Global.levelPrebuilt = this;
	}

	public IEnumerator Thread()
	{
		for (int i = 0; i < data.rData.Count; i++)
		{
			ZoneConfig zc = Global.lz.zcArr[data.rData[i].roomType];
			yield return StartCoroutine(Global.lz.BuildRoom(zc, data.rData[i]));
			yield return null;
		}
		yield return null;
		yield return StartCoroutine(Global.lip.ItemPlacerPrebuiltCo(data.iData));
		yield return null;
	}

	/// <summary>
	/// Appends the current save data's rooms without clearing data first, so running it twice
	/// stores each room twice; CopyItems does the same for items.
	/// </summary>
	[ContextMenu("CopyRoom")]
	public void CopyRoom()
	{
		for (int i = 0; i < Global.saveLoadManager.sd.roomArr.Length; i++)
		{
			data.rData.Add(Global.saveLoadManager.sd.roomArr[i]);
		}
	}

	[ContextMenu("CopyItems")]
	public void CopyItems()
	{
		for (int i = 0; i < Global.saveLoadManager.sd.itemArr.Length; i++)
		{
			data.iData.Add(Global.saveLoadManager.sd.itemArr[i]);
		}
	}
}
