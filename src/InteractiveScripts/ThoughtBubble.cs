/*
 * Shows an expression icon that follows a world transform on screen, then hands itself back to
 * Global.bubble through AddTBToQueue. Initialize starts two coroutines that share the CanvasGroup
 * alpha. PositionBubble moves the bubble to the target's screen position every frame. Animate
 * waits for the delay, fades the bubble in, holds it, fades it out and queues it. Each coroutine
 * stops the other: Animate stops PosCo after queuing, and PositionBubble stops AnimateCo once the
 * target is destroyed, then fades out from the current alpha and queues the bubble itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ThoughtBubble : MonoBehaviour
{
    public CanvasGroup cg;
    private IEnumerator PosCo;
    private IEnumerator AnimateCo;
    public Image thoughtSprite;
    public void Initialize(Transform pos, int _expression, float _delay, float _duration)
    {
        // Starts invisible; only Animate raises the alpha, and only after its delay.
        cg.alpha = 0;
        // _expression indexes Global.bubble.expressions, so it must be within that array.
        thoughtSprite.sprite = Global.bubble.expressions[_expression];
        PosCo = PositionBubble(pos);
        StartCoroutine(PosCo);
        AnimateCo = Animate(pos, _delay, _duration);
        StartCoroutine(AnimateCo);
    }
    public IEnumerator PositionBubble(Transform _pos)
    {
        // Keeps the bubble 1.2 world units above the target's pivot before it is converted to
        // screen space.
        Vector3 adjustedPosition = new Vector3(0f, 1.2f, 0f);
        // Unity's overloaded null check makes this loop end once the target object is destroyed.
        while (_pos != null)
        {
            this.transform.position = Global.controller.WorldToScreen(_pos.position + adjustedPosition);
            yield return null;
        }
        // With the target gone, the timed animation is stopped so it cannot fade or queue the
        // bubble as well.
        if (AnimateCo != null)
        { StopCoroutine(AnimateCo); }
        yield return new WaitForEndOfFrame();
        yield return null;
        float ca = cg.alpha;
        // Fades out from whatever alpha Animate had reached; at 3 per second a full fade from 1
        // takes about a third of a second.
        for (float f = ca; f > 0; f -= Time.deltaTime * 3f)
        {
            cg.alpha = f;
            yield return null;
        }
        cg.alpha = 0;
        thoughtSprite.sprite = null;
        Global.bubble.AddTBToQueue(this);
    }

    public IEnumerator Animate(Transform _pos, float _delay, float _duration)
    {
        yield return null;
        yield return null;
        yield return new WaitForSeconds(_delay);
        // Fades in at 3 per second, about a third of a second, then snaps to exactly 1.
        for (float f = 0f; f < 1f; f += Time.deltaTime * 3f)
        {
            cg.alpha = f;
            yield return null;
        }
        cg.alpha = 1f;
        yield return null;
        yield return new WaitForSeconds(_duration);
        for (float f = 1f; f > 0; f -= Time.deltaTime * 3f)
        {
            cg.alpha = f;
            yield return null;
        }
        cg.alpha = 0;
        thoughtSprite.sprite = null;
        Global.bubble.AddTBToQueue(this);
        // Stops the tracking loop so it no longer moves a bubble that is back in the queue.
        StopCoroutine(PosCo);
    }
}
