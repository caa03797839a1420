/*
 * Writes a header line made of a plus sign, the base text, a count in brackets and a row of equals
 * signs.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeparatorBar : MonoBehaviour
{
    public Text separatorText;
    public string baseText;
    private string preText = "+ ";
    private string addText = "===============================";

    /// <summary>
    /// Example: baseText "Items" with _num 3 gives "+ Items (3) " followed by the equals signs.
    /// </summary>
    public void SetText(int _num)
    {
        separatorText.text = preText + baseText + " (" + _num.ToString() + ") " + addText;
    }
}
