/*
 * Fills achievement shields from AchievementData and swaps each shield's icon by unlock state.
 * Shield i pairs with data.achievement[i] and with achievement index i in Global.steamController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementPanel : MonoBehaviour
{
	public AchievementData data;
	
	public List<AchievementShield> shield = new List<AchievementShield>();

	/// <summary>
	/// Editor menu setup: names each shield and its children and wires child 3 as the icon, child
	/// 4's first child as the title and child 5's first child as the description, so every shield
	/// needs that layout and data needs at least shield.Count entries.
	/// </summary>
	[ContextMenu("Set Shields")]
	public void SetShields()
	{
		for(int i = 0; i < shield.Count; ++i)
		{
			shield[i].transform.name = "shield_" + data.achievement[i].aName;

			shield[i].transform.GetChild(3).name = "iconImage";
			shield[i].shieldImage = shield[i].transform.GetChild(3).GetComponent<Image>();
			shield[i].shieldImage.sprite = data.achievement[i].imgD;

			shield[i].titleText = shield[i].transform.GetChild(4).GetChild(0).GetComponent<Text>();
			shield[i].transform.GetChild(4).name = "titleBar";
			shield[i].transform.GetChild(4).GetChild(0).name = "titleText";

			shield[i].descText = shield[i].transform.GetChild(5).GetChild(0).GetComponent<Text>();
			shield[i].transform.GetChild(5).name = "descBar";
			shield[i].transform.GetChild(5).GetChild(0).name = "descText";

			shield[i].titleText.text = data.achievement[i].aName;
			shield[i].descText.text = data.achievement[i].aDesc;
		}
	}

	public void UpdateShield()
	{
		// Without a steam controller nothing changes; otherwise unlocked shields get imgE and
		// locked ones imgD.
		if(Global.steamController != null)
		{
			Debug.Log("Updating Achievement Status");

			for(int i = 0; i < shield.Count; ++i)
			{
				if(Global.steamController.IsAchievementUnlocked(i))
				{
					shield[i].shieldImage.sprite = data.achievement[i].imgE;
				}else if(!Global.steamController.IsAchievementUnlocked(i))
				{
					shield[i].shieldImage.sprite = data.achievement[i].imgD;
				}
			}
		}
	}
}
