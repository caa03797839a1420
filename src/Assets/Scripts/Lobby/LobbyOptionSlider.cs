/*
 * Labels a slider through the Text on its fourth child. Change shows the textNum entry matching
 * the value. ChangeDynamic shows the rounded value plus a percent sign, so 42.6 shows "43%".
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyOptionSlider : MonoBehaviour
{
	private void Awake()
	{
		this.showText = base.transform.GetChild(3).GetComponent<Text>();
	}

	public void Change(Slider _incoming)
	{
		for (int i = 0; i < this.textNum.Length; i++)
		{
			if ((float)i == _incoming.value)
			{
				this.showText.text = this.textNum[i];
			}
		}
	}

	public void ChangeDynamic(Slider _incoming)
	{
		this.showText.text = _incoming.value.ToString("F0") + "%";
	}

	public string[] textNum;

	private Text showText;
}
