/*
 * Fills a tutorial icon's label: either a whole-number percentage, or a food sprite from
 * Global.research.foodHD with a level tag.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstructionIcons : MonoBehaviour{
	public Image iconImage;
	public Text text;

	public void SetMead(float _mead){
		// F0 rounds to a whole number, so 42.6 shows as 43%.
		text.text = _mead.ToString("F0") + "%";
	}

	public void SetIcon(int _food, int _level){
		iconImage.sprite = Global.research.foodHD[_food];
		text.text = "Lv." + _level.ToString();
	}
}
