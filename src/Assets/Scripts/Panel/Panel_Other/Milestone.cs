/*
 * Registers itself as Global.mileStone and passes milestones to Global.steamController as
 * achievement unlocks, doing nothing when that controller is missing. Each method unlocks a fixed
 * slot of m_Achievements.
 */
using UnityEngine;

public class Milestone : MonoBehaviour
{
	void Awake ()
	{
		Global.mileStone = this;
	}
	
    public void Unlock_Pause ()
    {
        if (Global.steamController != null)
        {
            Global.steamController.UnlockAchievement(Global.steamController.m_Achievements[0]);
        }
    }

    public void Unlock_Mead ()
    {
        if (Global.steamController != null)
        {
            Global.steamController.UnlockAchievement(Global.steamController.m_Achievements[1]);
        }
    }

    public void Unlock_Meat ()
    {
        if (Global.steamController != null)
        {
            Global.steamController.UnlockAchievement(Global.steamController.m_Achievements[4]);
        }
    }

    public void ClearLevel ()
    {
        // Level achievements start at index 5, so level 2 unlocks index 7.
        int x = Global.currentLevel.levelInt + 5;
        if (Global.steamController != null)
        {
            Global.steamController.UnlockAchievement(Global.steamController.m_Achievements[x]);
        }
    }
}
