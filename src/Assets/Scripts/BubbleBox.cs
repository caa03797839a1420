/*
 * Shows one recipe icon above a world object for a few seconds, then returns itself to the Bubble
 * pool. Initialize resets the box and starts two coroutines: PositionBubble, which keeps the box
 * over the target in screen space, and Animate, which fades in, optionally blinks the "no" mark,
 * fades out and stops the positioning coroutine. The box is reused, so every visible state has to
 * be reset in Initialize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BubbleBox : MonoBehaviour
{
    public Image img;
    public Image na;
    public CanvasGroup cg;

    /// <summary>
    /// Screen-space pixel offset; a vertical offset of 20 gives (10, 60, 0) above the target's
    /// screen point.
    /// </summary>
    private Vector3 defaultoffSet = new Vector3(10, 40, 0);
    private Vector3 offSet;
    private IEnumerator PosCo;

    public void Initialize(Transform pos, Sprite _img, float _vertOffSet, bool _showNo)
    {
        na.enabled = false;
        cg.alpha = 0;
        img.sprite = _img;
        // Kept in a field so Animate can stop this exact coroutine once the fade-out finishes.
        PosCo = PositionBubble(pos, _vertOffSet);
        StartCoroutine(PosCo);
        StartCoroutine(Animate(_showNo, pos));
    }

    public IEnumerator Animate(bool _showNo, Transform _pos)
    {
        // Two frames pass before the fade so PositionBubble has already moved the box before it
        // becomes visible.
        yield return null;
        yield return null;
        // Alpha rises by three times the frame delta, so the fade takes about a third of a second
        // whatever the frame rate.
        for (float i = 0; i < 1; i += Time.deltaTime * 3)
        {
            cg.alpha = i;
            yield return null;
        }
        cg.alpha = 1;
        yield return null;
        if(_showNo)
        {
            yield return new WaitForSeconds(0.5f);
            na.enabled = true;
            yield return new WaitForSeconds(1f);
            na.enabled = false;
            yield return new WaitForSeconds(1f);
            na.enabled = true;
            yield return new WaitForSeconds(1f);
            na.enabled = false;
        }
        else if (!_showNo)
        {
            yield return new WaitForSeconds(3.5f);
        }
        for (float i = 1; i > 0; i -= Time.deltaTime * 3)
        {
            cg.alpha = i;
            yield return null;
        }
        cg.alpha = 0;
        // Going back to the pool before the positioning coroutine is stopped is harmless, because
        // reuse starts a new PosCo.
        Global.bubble.AddBubbleToQueue(this);
        StopCoroutine(PosCo);
    }

    public IEnumerator PositionBubble(Transform _pos, float verticalOffset)
    {
        offSet = defaultoffSet + new Vector3(0, verticalOffset, 0);
        // Follows the target every frame until the transform is destroyed.
        while (_pos != null)
        {
            transform.position = Global.controller.WorldToScreen(_pos.position) + offSet;
            yield return null;
        }
    }
}
