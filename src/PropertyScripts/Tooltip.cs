/*
 * Drives two overlays on unscaled time: a hover tooltip and a smart help box that follows the
 * mouse. ShowTooltip places the window at the Tip element plus its offset, then scales and fades
 * it in after the delay using the global panel curves. ShowSmartHelp starts one loop that keeps
 * the help box at the cursor and fades it in only while the mouse is still. Freezing resets the
 * box and stops it from building up, and HideSmartHelp ends the loop.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Tooltip : MonoBehaviour
{
    //Tooltip UI
    public RectTransform window;
    public CanvasGroup cg;
    public Text tipText;
    public float delay;
    public CanvasScaler cs;
    private IEnumerator Co;
    //Smart Help UI
    public RectTransform smartWindow;
    public CanvasGroup cgSH;
    public Text shText;
    public Vector3 smartOffSet;
    private IEnumerator CoSH;
    private float counter = 0;
    private bool freeze;

    void Awake()
    {
        Global.tooltip = this;
    }

    public void ShowTooltip(Tip _tip)
    {
        // Stops any earlier fade so that only one coroutine sets the tooltip's scale and alpha.
        if (Co != null) { StopCoroutine(Co); Co = null; }
        cg.alpha = 0;
        window.gameObject.SetActive(false);
        tipText.text = _tip.tipText;
        window.transform.position = _tip.GetComponent<RectTransform>().transform.position + _tip.offSet;
        window.gameObject.SetActive(true);
        Co = CounterCo();
        StartCoroutine(Co);
    }

    public IEnumerator CounterCo()
    {
        yield return new WaitForSecondsRealtime(delay);
        // Advances the curves at 1.7 per second, so the fade takes about 0.6 seconds after the
        // delay.
        for (float f = 0f; f < 1f; f += Time.unscaledDeltaTime * 1.7f)
        {
            cg.transform.localScale = Vector3.one*Global.panel.showCurve.Evaluate(f);
                cg.alpha = Global.panel.alphaCurve.Evaluate(f);
            yield return null;
        }
        cg.transform.localScale = Vector3.one;
        cg.alpha = 1f;
    }

    public void HideTooltip()
    {
        cg.alpha = 0;
        tipText.text = string.Empty;
        if (Co != null) { StopCoroutine(Co); Co = null; }
    }

    public void ShowSmartHelp(string _content)
    {
        shText.text = _content;
        // If the loop is already running, only the text changes; one loop serves all calls.
        if (CoSH == null) { CoSH = CounterSHCo(); StartCoroutine(CoSH); }
    }

    public IEnumerator CounterSHCo()
    {
        Vector3 lastKnownPos = Input.mousePosition;
        counter = 0;
        yield return null;
        while(true)
        {
            smartWindow.position = Input.mousePosition + smartOffSet;
            // The cursor counts as still if it moved less than 2 pixels since the last frame.
            if(Vector3.Distance(lastKnownPos,Input.mousePosition) < 2f)
            {
                if (!freeze) { counter += Time.unscaledDeltaTime; }
                // The box appears after 0.4 seconds of stillness and is fully shown at 1.4
                // seconds, where the clamp caps the counter. For example, 0.9 seconds gives an
                // alpha of 0.5.
                if (counter > 0.4f)
                {
                    counter = Mathf.Clamp(counter, 0f, 1.4f);
                    cgSH.alpha = counter - 0.4f;
                }
            }
            else
            {
                // Any movement resets the build-up and hides the box at once.
                counter = 0f;
                cgSH.alpha = 0;
            }
            lastKnownPos = Input.mousePosition;
            yield return null;
        }
    }

    public void FreezeSmartHelp()
    {
        counter = 0f;
        cgSH.alpha = 0;
        // While frozen, the counter stays at 0, so the box cannot appear.
        freeze = true;
    }

    public void UnFreezeSmartHelp()
    {
        counter = 0f;
        cgSH.alpha = 0;
        freeze = false;
    }

    public void HideSmartHelp()
    {
        cgSH.alpha = 0;
        if (CoSH != null) { StopCoroutine(CoSH); CoSH = null; }
    }
}
