/*
 * Keeps a single persistent instance in Global.steamController with a table of achievements, 15 by
 * default. Awake destroys any later copy and names empty slots ACH_00, ACH_01 and so on. When
 * SteamManager is not initialized, Awake also clears the player data and every achieved flag, and
 * while it stays uninitialized unlocking does nothing and queries return false.
 */
using UnityEngine;

public class SteamController : MonoBehaviour
{
	[System.Serializable]
	public class Achievement_t
	{
		public string m_strName;
		public bool m_bAchieved;
	}

	//Filled by the Steam client once SteamManager is up
	public string playerName;
	public Texture2D playerAvatar;

	//0 pause, 1 mead, 2 lobby, 4 meat, 5 + levelInt level clear
	public Achievement_t[] m_Achievements = new Achievement_t[15];

	void Awake()
	{
		if (Global.steamController != null && Global.steamController != this)
		{
			// A copy returns at once, so it neither replaces the stored instance nor resets its
			// achievements.
			Destroy(gameObject);
			return;
		}
		Global.steamController = this;
		DontDestroyOnLoad(gameObject);

		for (int i = 0; i < m_Achievements.Length; i++)
		{
			if (m_Achievements[i] == null)
			{
				m_Achievements[i] = new Achievement_t { m_strName = "ACH_" + i.ToString("D2") };
			}
		}

		if (!SteamManager.Initialized)
		{
			playerName = string.Empty;
			playerAvatar = null;
			for (int i = 0; i < m_Achievements.Length; i++)
			{
				m_Achievements[i].m_bAchieved = false;
			}
		}
	}

	public void UnlockAchievement(Achievement_t _achievement)
	{
		if (!SteamManager.Initialized || _achievement == null)
		{
			return;
		}

		if (!_achievement.m_bAchieved)
		{
			_achievement.m_bAchieved = true;
			Debug.Log("Achievement unlocked: " + _achievement.m_strName);
		}
	}

	public bool IsAchievementUnlocked(int _num)
	{
		// Any index outside the array, such as 15 with the default size, gives false instead of
		// throwing.
		if (!SteamManager.Initialized || _num < 0 || _num >= m_Achievements.Length || m_Achievements[_num] == null)
		{
			return false;
		}
		return m_Achievements[_num].m_bAchieved;
	}
}
