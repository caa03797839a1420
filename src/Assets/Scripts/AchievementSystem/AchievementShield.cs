/*
 * Links to one achievement shield's icon, title and description, wired by
 * AchievementPanel.SetShields.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementShield : MonoBehaviour
{
	public Image shieldImage;
	public Text titleText;
	public Text descText;
}
