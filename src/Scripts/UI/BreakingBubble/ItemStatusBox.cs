/*
 * A screen-space bubble that follows a world transform and shows either a warning or a repair
 * state. Initialize starts two coroutines. PositionBubble keeps the bubble over the target plus a
 * vertical offset until the target is destroyed. Animate scales and fades the bubble in, hands it
 * to the Animator and waits for EndBox. After EndBox it fades out, returns to the bubble queue and
 * stops the positioning coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class ItemStatusBox : MonoBehaviour
{
    public Animator anim;
    public CanvasGroup cg;
    public Image baseImg;
    public Sprite warningT;
    public Sprite repairT;
    public Image repairImg;
    public Image queImg;
    IEnumerator PosCo;
    private bool end;
    /// <summary>
    /// The warning state shows the repair icon and the repair state shows the queue icon, so each
    /// method is the other's reverse.
    /// </summary>
    public void SetWarning()
    {
        baseImg.sprite = warningT;
        queImg.enabled = false;
        repairImg.enabled = true;
    }
    public void SetRepair()
    {
        baseImg.sprite = repairT;
        queImg.enabled = true;
        repairImg.enabled = false;
    }
    public void Initialize(Transform pos, float _vertOffSet)
    {
        cg.alpha = 0;
        PosCo = PositionBubble(pos,_vertOffSet);
        StartCoroutine(PosCo);
        StartCoroutine(Animate());
    }
    public IEnumerator PositionBubble(Transform _pos, float verticalOffset)
    {
        Vector3 up = new Vector3(0, verticalOffset,0);
        while(_pos != null)
        {
            gameObject.transform.position = Global.controller.WorldToScreen(_pos.position + up);
            yield return null;
        }
    }
    public void EndBox()
    {
        end = true;
    }
    public IEnumerator Animate()
    {
        // end is cleared when Animate starts, so an EndBox call made before Initialize has no
        // effect.
        end = false;
        yield return null;
        yield return null;
        // Scales and fades in over about a third of a second of unscaled time, using the panel's
        // show and alpha curves.
        for (float i = 0; i < 1; i += Time.unscaledDeltaTime * 3.0f)
        {
            baseImg.transform.localScale = Vector3.one * Global.panel.showCurve.Evaluate(i);
            cg.alpha = Global.panel.alphaCurve.Evaluate(i);
            yield return null;
        }
        cg.alpha = 1.0f;
        baseImg.transform.localScale = Vector3.one;
        anim.enabled = true;
        yield return null;
        while(end == false)
        {
            yield return null;
        }
        anim.enabled = false;
        // Fades alpha linearly from 1 to 0 over about a third of a second before the box is queued
        // for reuse.
        for (float i = 1; i > 0; i -= Time.unscaledDeltaTime * 3.0f)
        {
            cg.alpha = i;
            yield return null;
        }
        cg.alpha = 0;

        Global.bubble.AddISToQueue(this);
        StopCoroutine(PosCo);
    }
}
