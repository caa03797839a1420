/*
 * Colours the box at the given level with activeColor and every other box with inactiveColor; the
 * level is clamped first, so -1 lights box 0 and a level past the end lights the last box.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZoomNavigation : MonoBehaviour
{
	public Image[] levelBox;
	public Color activeColor = Color.white;
	public Color inactiveColor = new Color(1f, 1f, 1f, 0.3f);

	//Lights up the box of the current zoom level
	public void SetLevelBox(int _level)
	{
		_level = Mathf.Clamp(_level, 0, levelBox.Length - 1);
		for (int i = 0; i < levelBox.Length; i++)
		{
			if (i == _level)
			{
				levelBox[i].color = activeColor;
			}
			else if (i != _level)
			{
				levelBox[i].color = inactiveColor;
			}
		}
	}
}
