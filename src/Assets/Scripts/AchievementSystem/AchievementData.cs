/*
 * Asset listing achievements, each with a name, a multiline description and two sprites, imgD and
 * imgE.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementData : ScriptableObject
{
	[System.Serializable]
	public class Achievement
	{
		public string aName;
		[Multiline]
		public string aDesc;
		public Sprite imgD;
		public Sprite imgE;
	}

	public List<Achievement> achievement = new List<Achievement>();
}
