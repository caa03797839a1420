/*
 * Cycles a sprite sheet on an Image forever using unscaled real time, so it keeps going when the
 * game's time scale changes. The setters pause it or switch its frame delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FlagAnimator : MonoBehaviour
{
    public float frameDelay = 0.03f;
    public Sprite[] sheet;
    public Image baseImg;

    public bool paused;

    void Awake()
    {
        StartCoroutine("AnimateCo");
    }

    public void SetPauseAnim()
    {
        paused = true;
    }
    public void SetNormalAnim()
    {
        paused = false;
        frameDelay = 0.04f;
    }
    public void SetFastAnim()
    {
        paused = false;
        frameDelay = 0.001f;
    }

    public IEnumerator AnimateCo()
    {
        
        while (true)
        {
            for (int i = 0; i < sheet.Length; i++)
            {
                // While paused, the index still advances and waits, so resuming picks up at
                // whatever frame the loop has reached.
                if (!paused)
                {
                    baseImg.sprite = sheet[i];

                }
                yield return new WaitForSecondsRealtime(frameDelay);
            }
        }

    }
}
