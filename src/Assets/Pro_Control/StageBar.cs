/*
 * Colours a bar with one of two inspector-set colours to show whether something is available.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageBar : MonoBehaviour 
{
	public Color availableColor;
	public Color unavailableColor;
	public Image colorBar;

	public void SetAvailable()
	{
		colorBar.color = availableColor;
	}

	public void SetUnavailable()
	{
		colorBar.color = unavailableColor;
	}
}
