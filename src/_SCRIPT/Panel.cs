/*
 * Registers itself as Global.panel and runs the game's full-screen panels, which are CanvasGroups
 * picked by index. ShowPanel closes any quick panel, marks a panel as open and starts ShowPanelCo.
 * That coroutine hides every other panel, starts the chosen panel's PanelAnimator and runs an
 * index-specific refresh. It then scales and fades the panel in while raising the blur, and calls
 * Global.ShowCG last. HideAllPanels reverses this: it stops coroutines, hides and stops every
 * panel, turns off the spot camera and low pass, and restores game speed on every call after the
 * first. The blueprint and item-placer panels instead just toggle whether the fourBar group takes
 * input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Application = UnityEngine.Application;
using Screen = UnityEngine.Screen;

public class Panel : MonoBehaviour
{
    /// <summary>
    /// ShowPanelCo and HideAllPanels treat some indices specially: 1 item panel, 2 StaffPanel, 3
    /// StaffManager, 4 mail with spot camera, 5 policy, 6 research, 7 property, 8 office. Every
    /// entry needs a PanelAnimator, because HideAllPanels calls Stop on each one.
    /// </summary>
    public CanvasGroup[] panels;
    public CanvasGroup blueprintPanel;
    public CanvasGroup itemPlacerPanel;
    public CanvasGroup fourBar;
    /// <summary>
    /// While a panel opens, its "_Size" float rises with the fade from 0 toward 5.
    /// </summary>
    public Material blurMat;
    /// <summary>
    /// Set true by ShowPanel and false by HideAllPanels and ClosePropertyPanel.
    /// </summary>
    public bool somePanelIsOn;
    [HideInInspector]
    public bool blueprintPanelOn;
    [HideInInspector]
    public bool itemPlacerPanelOn;

    public AnimationCurve showCurve;
    public AnimationCurve popCurve;
    public AnimationCurve alphaCurve;
    public AnimationCurve hideCurve;

    public GameObject fourbarCover;

    void Awake()
    {
        Global.panel = this;
    }
    /// <summary>
    /// Lets the first HideAllPanels, called from Start, skip restoring game speed and the hide
    /// sound.
    /// </summary>
    bool firstTime = true;

    public void ShowPanel(int _ref)
    {      
        if (Global.quickPanelController.SomeQuickPanelIsOn()) {
            Global.quickPanelController.ForceClose();
        }
        
        somePanelIsOn = true;

        // The coroutine runs on this behaviour, so HideAllPanels' StopAllCoroutines can cut a show
        // animation short.
        StartCoroutine(ShowPanelCo(_ref));
        Global.track.LowPass(true);
    }

    /// <summary>
    /// Closes only panel 7, repeating HideAllPanels' cleanup for that one panel but without calling
    /// propertyController.CancelClicked.
    /// </summary>
    public void ClosePropertyPanel()
    {
        Global.HideCG(panels[7]);
        panels[7].GetComponent<PanelAnimator>().Stop();
        Global.spotCamController.spotCam.enabled = false;
        Global.track.LowPass(false);
        somePanelIsOn = false;
        ActivateFourBar();

        Global.controller.ReturnToGameSpeed();
        Global.uiSound.PlayPanelHide();
    }
    public void ShowBlueprintPanel()
    {
        blueprintPanelOn = true;
        Global.ShowCG(blueprintPanel);

        fourBar.interactable = false;
        fourBar.blocksRaycasts = false;
    }


    public void HideBlueprintPanel()
    {
        blueprintPanelOn = false;
        Global.HideCG(blueprintPanel);

        fourBar.interactable = true;
        fourBar.blocksRaycasts = true;
    }

    public void ShowItemPlacerPanel()
    {
        Global.itemPlacer.SetPanelOptions(false);
        Global.ShowCG(itemPlacerPanel);
        Global.itemPlacer.StartPlacement();
        // Zeroing alpha first makes HideAllPanels' alpha check skip ItemPanel.ClearOutItems, so
        // the order of these two lines matters.
        panels[1].alpha = 0;
        HideAllPanels();

        fourBar.interactable = false;
        fourBar.blocksRaycasts = false;
        itemPlacerPanelOn = true;
    }
    /// <summary>
    /// Same as ShowItemPlacerPanel but passes true and does not call StartPlacement or zero panel
    /// 1, so HideAllPanels may clear the item panel here.
    /// </summary>
    public void ShowItemPlacerPanelRelocate()
    {
        Global.itemPlacer.SetPanelOptions(true);
        Global.ShowCG(itemPlacerPanel);
        HideAllPanels();

        fourBar.interactable = false;
        fourBar.blocksRaycasts = false;
        itemPlacerPanelOn = true;
    }

    public void HideItemPlacerPanel()
    {
        Global.HideCG(itemPlacerPanel);

        fourBar.interactable = true;
        fourBar.blocksRaycasts = true;
        itemPlacerPanelOn = false;


    }


    public IEnumerator ShowPanelCo(int _ref)
    {
        // Paired with ReturnToGameSpeed in HideAllPanels and ClosePropertyPanel.
        Global.controller.SetUISpeed();

        for (int a = 0; a < panels.Length; a++)
        {
            if (a != _ref) {
                Global.HideCG(panels[a]);
            }
        }
        Global.aiQuickPanel.RequestClose();

        // Raycasts are blocked at once so clicks are caught during the intro; the full ShowCG only
        // comes at the end.
        panels[_ref].blocksRaycasts = true;
        yield return null;
        //animating panel
        panels[_ref].GetComponent<PanelAnimator>().StartCoroutine("Animate");

        Global.uiSound.PlayPanelShow();
        // Each refresh branch waits two frames before the scale and fade starts.
        if (_ref == 2)
        {
            panels[2].GetComponent<StaffPanel>().RefreshStaffPanel(true);
            yield return null;
            yield return null;
        }

        if (_ref == 3)
        {
            panels[3].GetComponent<StaffManager>().UpdateCurrentPanel();
            panels[3].GetComponent<StaffManager>().StartCoroutine("UpdateStateThread");
            yield return null;
            yield return null;
        }

        if (_ref == 4)
        {
            Global.mailController.ShowPanel();
            // Assigns tex120 only when the camera has no target texture yet.
            if (Global.spotCamController.spotCam.targetTexture == null) {
                Global.spotCamController.spotCam.targetTexture = Global.spotCamController.tex120;
            }
            Global.spotCamController.spotCam.enabled = true;
            yield return null;
            yield return null;
        }
        if (_ref == 5)
        {
            Global.policy.UpdateCurrentPanel();
            yield return null;
            yield return null;
        }

        if (_ref == 6)
        {
            Global.research.RefreshPanel();
            yield return null;
            yield return null;
            yield return new WaitForEndOfFrame();
        }

        if (_ref == 8) {
            Global.officeController.ShowPanel();
            yield return new WaitForEndOfFrame();
        
        }

        // i grows by unscaled delta × 2.2, so the intro lasts about 0.45 s even when time scale is
        // changed. At 60 fps that is about 0.037 per frame, roughly 28 frames.
        float i = 0;
        while (i < 1)
        {
            panels[_ref].transform.localScale = Vector3.one * showCurve.Evaluate(i);
            panels[_ref].alpha = alphaCurve.Evaluate(i);
            blurMat.SetFloat("_Size", i * 5);
            yield return null;
            i += Time.unscaledDeltaTime * 2.2f;
        }
        // The loop exits before evaluating at i = 1, so the final values are set here.
        panels[_ref].alpha = 1;
        panels[_ref].transform.localScale = Vector3.one;
        Canvas.ForceUpdateCanvases();
        yield return new WaitForEndOfFrame();
        yield return null;
        Global.ShowCG(panels[_ref]);
    }

    void Start()
    {
        HideAllPanels();
    }

    public void HideAllPanels()
    {
        StopAllCoroutines();
        for (int a = 0; a < panels.Length; a++)
        {
            // Items are cleared only when panel 1 was visible (alpha above 0).
            if (a == 1 && panels[1].alpha > 0) {
                panels[1].GetComponent<ItemPanel>().ClearOutItems();
            }

            Global.HideCG(panels[a]);

            // The property panel also cancels any pending property action.
            if (a == 7) {
                Global.propertyController.CancelClicked();
            }
            //turning off misc animation & disengaging animation
            panels[a].GetComponent<PanelAnimator>().Stop();

        }
        // Stops the updater that ShowPanelCo starts for panel 3.
        panels[3].GetComponent<StaffManager>().StopUpdate();
        Global.spotCamController.spotCam.enabled = false;
        Global.track.LowPass(false);
        somePanelIsOn = false;

        ActivateFourBar();
        // The first call comes from Start, so it stays silent and leaves game speed alone.
        if (firstTime)
        {
            firstTime = false;
        }
        else if (!firstTime) {
            Global.controller.ReturnToGameSpeed();
            Global.uiSound.PlayPanelHide();
        }
    }
    public void ActivateFourBar()
    {
        // The cover is off while the four bar is active and on while it is deactivated.
        fourbarCover.SetActive(false);
    }
    public void DeactivateFourBar()
    {
        fourbarCover.SetActive(true);
    }
}
