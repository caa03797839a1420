/*
 * Animates a panel's background while the panel is open. Animate, started by name from Panel,
 * scrolls backImage left and right over the width it overhangs the panel, and starts AnimateSmoke,
 * which pulses the smoke alpha between 1 and 0.5. Both run on unscaled time, so they move even
 * when game time is slowed. Stop ends both coroutines, resets the buttons and disables the
 * optional header and exit animators. The two context-menu methods fill the fields from child
 * objects in the editor.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PanelAnimator : MonoBehaviour
{
    public RectTransform backImage;
    public UnityEngine.UI.Image backgroundSmoke;
    [Header("Buttons to Disengage")]
    public UnityEngine.UI.Button[] buttons;

    [Header("Misc Animation")]
    public Animator mouseExitAnim;
    public Animator headerAnim;
    public Animator headerAnim2;

    public float scrollSpeed = 3f;

    public void EnableMiscAnim() {
        if (mouseExitAnim != null) {
            mouseExitAnim.enabled = true;
        }
        if (headerAnim != null) {
            headerAnim.enabled = true;
        }
        if (headerAnim2 != null) {
            headerAnim2.enabled = true;
        }
    }
    public void DisableMiscAnim()
    {
        if (mouseExitAnim != null)
        {
            mouseExitAnim.enabled = false;
        }
        if (headerAnim != null)
        {
            headerAnim.enabled = false;
        }
        if (headerAnim2 != null)
        {
            headerAnim2.enabled = false;
        }
    }

    [ContextMenu("Detect Exit Mouse and Header")]
    public void DetectMisc()
    {
        // Matches only objects named "click" and "HeaderText"; if several match, the last one
        // found wins, and headerAnim2 is never set here.
        Animator[] allAnim = GetComponentsInChildren<Animator>();
        foreach (var anim in allAnim)
        {
            //exit mouse
            if (anim.gameObject.name == "click")
            {
                mouseExitAnim = anim;
            }
            if (anim.gameObject.name == "HeaderText")
            {
                headerAnim = anim;
            }
        }
    }

    [ContextMenu("Detect Buttons")]
    public void DetectButtons()
    {
        buttons = gameObject.GetComponentsInChildren<UnityEngine.UI.Button>();
    }

    public void DisengageButtons()
    {
        foreach (var button in buttons)
        {
            // Turning a button off and on clears a hovered or pressed look left on it when the
            // panel closed.
            button.enabled = false;
            button.enabled = true;
        }
    }

    public IEnumerator Animate()
    {
        EnableMiscAnim();
        StartCoroutine("AnimateSmoke");
        while (true)
        {
            // Recomputed each cycle. For example, a 2400-wide backImage in a 1920-wide panel gives
            // 480, so it scrolls to -480 and back; at scrollSpeed 3 each way takes 160 s. If
            // target is 0 or less, neither loop runs.
            float target = backImage.sizeDelta.x - GetComponent<RectTransform>().sizeDelta.x;
            for(float i = 0; i > -target; i -= Time.unscaledDeltaTime * scrollSpeed)
            {
                backImage.anchoredPosition = new Vector2(i, 0);
                yield return null;
            }
            // Snaps to the exact end, since the loop stops short of it.
            backImage.anchoredPosition = new Vector2(-target, 0);
            yield return null;
            for (float i = -target; i < 0; i += Time.unscaledDeltaTime * scrollSpeed)
            {
                backImage.anchoredPosition = new Vector2(i, 0);
                yield return null;
            }
            backImage.anchoredPosition = new Vector2(0, 0);
            yield return null;
        }
    }

    public void Stop()
    {
        // Animate and AnimateSmoke were started on this component, so this ends both.
        StopAllCoroutines();
        DisengageButtons();
        DisableMiscAnim();
    }
    public IEnumerator AnimateSmoke()
    {
        while (true)
        {
            Color c = backgroundSmoke.color;
            // Alpha falls by 0.25 per second: 1 to 0.5 takes 2 s, then a 0.2 s hold, 2 s back up
            // and another 0.2 s hold, about 4.4 s per cycle. The color is reread every frame so
            // only alpha is changed.
            for (float i = 1; i > .5f; i -= Time.unscaledDeltaTime * .25f)
            {
                c = backgroundSmoke.color;
                c.a = i;
                backgroundSmoke.color = c;
                yield return null;
            }
            c = backgroundSmoke.color;
            c.a = .5f;
            backgroundSmoke.color = c;
            yield return new WaitForSecondsRealtime(.2f);
            for (float i = .5f; i < 1f; i += Time.unscaledDeltaTime * .25f)
            {
                c = backgroundSmoke.color;
                c.a = i;
                backgroundSmoke.color = c;
                yield return null;
            }
            c = backgroundSmoke.color;
            c.a = 1f;
            backgroundSmoke.color = c;
            yield return new WaitForSecondsRealtime(.2f);
        }
    }
}
