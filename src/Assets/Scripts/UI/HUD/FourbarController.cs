/*
 * On screens narrower than 1600 pixels, hides firstPart and moves the bar to (280, 16). The check
 * runs once in Awake, so later resizes are not handled.
 */
using UnityEngine;

public class FourbarController : MonoBehaviour
{
    public GameObject firstPart;
    public RectTransform barOffSet;
    // Use this for initialization
    void Awake()
    {
        int width = Screen.width;
        if(width < 1600)
        {
            firstPart.SetActive(false);
            barOffSet.anchoredPosition = new Vector2(280f, 16f);
        }
    }
}
