/*
 * Animates material properties in endless coroutines that Start launches by name. Each loop step
 * yields twice, so values change every other frame while the step size still follows
 * Time.deltaTime. The selection glow ping-pongs between two colours, the study floor emission and
 * the portal textures ramp up and restart, and the ground scroll runs only when levelInt is 9.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// used by pulsating material
public class ShaderAnimator : MonoBehaviour
{
    public Material pulsatingSelection;
    [ColorUsage(true, true, 0f, 8f, 0.125f, 3f)]
    public Color[] selectionColor;
    public Material pulsatingStudyFloor;
    public Material portalGlass;
    public Material portalFXfloat;
    public Material level10Ground;

    private void Start()
    {
        StartCoroutine("Pulsate");
        StartCoroutine("Portal");

        if (Global.currentLevel.levelInt == 9)
        {
            StartCoroutine("GroundMove");
        }
        StartCoroutine("PulsateSelection");
    }

    /// <summary>
    /// Each half of the pulse takes about a quarter second: i gains deltaTime times 8 per step, and
    /// each step spans two frames.
    /// </summary>
    public IEnumerator PulsateSelection()
    {
        while (true)
        {
            for (float i = 0f; i < 1f; i += Time.deltaTime * 8f)
            {
                pulsatingSelection.SetColor("_EmissionColor", Color.Lerp(selectionColor[0], selectionColor[1], i));
                yield return null; yield return null;
            }
            for (float i = 1f; i > 0f; i -= Time.deltaTime * 8f)
            {
                pulsatingSelection.SetColor("_EmissionColor", Color.Lerp(selectionColor[0], selectionColor[1], i));
                yield return null; yield return null;
            }
        }
    }

    /// <summary>
    /// Emission rises from 1 to 10 over about 18 seconds, because each two-frame step adds only one
    /// frame's deltaTime, and then drops straight back to 1.
    /// </summary>
    public IEnumerator Pulsate()
    {
        while (true)
        {
            for (float i = 1f; i < 10f; i += Time.deltaTime)
            {
                pulsatingStudyFloor.SetFloat("_EmissionScaleUI", i);
                yield return null;yield return null;
            }
        }
    }
    public IEnumerator Portal()
    {
        while (true)
        {
            // The FX float texture scrolls five times as far as the glass normal map for the same
            // i.
            for (float i = 1f; i < 10f; i += Time.deltaTime)
            {
                portalGlass.SetTextureOffset("_BumpMap", new Vector2(0f, i));
                portalFXfloat.SetTextureOffset("_MainTex", new Vector2(0f, i*5f));
                yield return null;yield return null;
            }
        }
    }
    public IEnumerator GroundMove()
    {
        while (true)
        {
            // The offset runs from 0 to 1 over about 2 seconds and then restarts at 0.
            for (float i = 0f; i < 1f; i += Time.deltaTime)
            {
                level10Ground.SetTextureOffset("_MainTex", new Vector2(0f, i));
                yield return null;yield return null;
            }
        }
    }
}
