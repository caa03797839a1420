/*
 * Holds a single public DeselectButton method that takes a UI Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonDeselector : MonoBehaviour
{
    public void DeselectButton(Button _b)
    {
    }
}
