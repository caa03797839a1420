/*
 * Sets three bar widths at 6 units per count with a height of 6; for example, a queue of 5 gives a
 * 30-by-6 bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoBar : MonoBehaviour{
	public RectTransform barOne;
	public RectTransform barTwo;
	public RectTransform barThree;
	float multiplier = 6;
	
	public void SetData(int _queue, int _occ, int _objCount){
		barOne.sizeDelta = new Vector2(multiplier * _queue, multiplier);
		barTwo.sizeDelta = new Vector2(multiplier * _occ, multiplier);
		barThree.sizeDelta = new Vector2(multiplier * _objCount, multiplier);
	}
}
