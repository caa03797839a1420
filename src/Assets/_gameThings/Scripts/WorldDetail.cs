/*
 * Holds per-level visual settings and applies them on load. It registers itself as
 * Global.worldDetail and writes roomLightColor into roomLightMat's emission in Awake. In Start, it
 * sets bloom on the controller's post-process profile and optionally turns on the helper light.
 * SetDetail chooses which single detail object is active. ReadCopy is an editor menu action that
 * copies the light curves from a Date asset.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using System;
using UnityEngine.SceneManagement;
using PigeonCoopToolkit.Effects.Trails;
using ThreeEyedGames;

public class WorldDetail : MonoBehaviour
{
    public GameObject[] detailLevelObj;

    [Header("====== Keep variables clear when not importing ======")]
    public Date date;

    [Header("====== World Environment Override ======")]
    public bool overrideDirectionalLight;
    public Color lightColor;
    public Color giLightColor;
    public AnimationCurve lightAmount;
    public AnimationCurve giLightAmount;

    [Header("====== Level Specific visual Override ======")]
    public bool enableBloom;
    public bool enableHelperLight;
    [ColorUsage(true,true,0,8,0.125f,3)]
    public Color roomLightColor;
    public Material roomLightMat;

    private void Awake()
    {
        Global.worldDetail = this;

        roomLightMat.SetColor("_EmissionColor", roomLightColor);
    }

    /// <summary>
    /// Only the entry at index _levelDetail stays active. An out-of-range value, for example -1,
    /// turns every entry off. The activeSelf checks skip SetActive calls when an entry is already
    /// in the wanted state.
    /// </summary>
    public void SetDetail (int _levelDetail)
    {
        for (int i = 0; i < detailLevelObj.Length; i++)
        {
            if (_levelDetail == i)
            {
                if (!detailLevelObj[i].activeSelf)
                    detailLevelObj[i].SetActive(true);
            }
            else if (_levelDetail != i)
            {
                if (detailLevelObj[i].activeSelf)
                    detailLevelObj[i].SetActive(false);
            }
        }
    }


    /// <summary>
    /// Copies the light curves only, and does nothing while date is unset.
    /// </summary>
    [ContextMenu ("Read Copy from Date.cs")]
    public void ReadCopy()
    {
        if (date != null)
        {
            lightAmount = date.lightAmount;
            giLightAmount = date.giLightAmount;
        }
    }

    private void Start()
    {
        // Bloom is applied only when a controller has registered, since the profile comes from
        // Global.controller.
        if (Global.controller != null)
        {
            PostProcessProfile ppp = Global.controller.ppp;
            ppp.TryGetSettings(out Bloom bloom);
            bloom.enabled.value = enableBloom;
        }

        if (enableHelperLight)
        {
            Global.helper.EnableLight();
        }
        
    }
}
