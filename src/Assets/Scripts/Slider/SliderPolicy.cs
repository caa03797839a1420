/*
 * Example: a slider value of 4 with multiplier 5 shows "20%", with no decimals.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderPolicy : MonoBehaviour
{
    public Text showText;
    public string addText = "%";
    public float multiplier = 5f;

    public void SetSlider(Slider _s)
    {
        showText.text = (_s.value * multiplier).ToString("F0") + addText;
    }
}
