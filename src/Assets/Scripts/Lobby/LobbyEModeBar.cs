/*
 * Drives a lobby slider's value label. Awake caches the Text on the fourth child. Change shows the
 * preset string whose index equals the slider value. ChangeDynamic prints the rounded value, with
 * an optional thousands comma and suffix.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyEModeBar : MonoBehaviour
{
	private void Awake()
	{
		this.showText = base.transform.GetChild(3).GetComponent<Text>();
	}

	public void Change(Slider _incoming)
	{
		// The label keeps its old text when no index matches, for example a value of 5 with four
		// entries.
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
		string shown = _incoming.value.ToString("F0");
		if (this.addComma)
		{
			shown = this.ToStringComma(_incoming.value);
		}
		if (!string.IsNullOrEmpty(this.addAtEnd))
		{
			shown += this.addAtEnd;
		}
		this.showText.text = shown;
	}

	/// <summary>
	/// Inserts at most one comma, counting three digits from the right, so 12345 gives "12,345".
	/// Negatives need five characters because of the sign, so -1234 becomes "-1,234" and -999 stays
	/// unchanged.
	/// </summary>
	public string ToStringComma(float _i)
	{
		string digits = _i.ToString("F0");
		string result = string.Empty;
		if (_i >= 0f)
		{
			if (digits.Length > 3)
			{
				result = digits.Insert(digits.Length - 3, ",");
			}
			else
			{
				result = digits;
			}
		}
		else if (_i < 0f)
		{
			if (digits.Length > 4)
			{
				result = digits.Insert(digits.Length - 3, ",");
			}
			else
			{
				result = digits;
			}
		}
		return result;
	}

	public string[] textNum;

	private Text showText;

	public bool addComma;

	public string addAtEnd;
}
