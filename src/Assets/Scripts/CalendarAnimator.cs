/*
 * Flipbook animation: Play hides the text group, waits one frame, shows each sprite in sheet for
 * 0.015 seconds in turn, and then shows the text again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CalendarAnimator : MonoBehaviour
{
    public Image img;
    public CanvasGroup textCG;
    public List<Sprite> sheet = new List<Sprite>();

    /// <summary>
    /// Inspector context-menu entry that runs the animation without hiding the text first.
    /// </summary>
    [ContextMenu ("Test Animate")]
    public void Test()
    {
        StartCoroutine("Animate");
    }

    public void Play()
    {
        textCG.alpha = 0;
        StartCoroutine("Animate");
    }

    public IEnumerator Animate()
    {
        yield return null;
        for (int i = 0; i < sheet.Count; i++)
        {
            img.sprite = sheet[i];
            yield return new WaitForSeconds(0.015f);
        }
        textCG.alpha = 1;
    }
}
