/*
 * Switches the lobby between an animated menu (animationRoot) and a static menu faded through
 * staticCG, and saves the choice to Global.userData. isDirty gates MenuAnimation: SetFromLoad
 * clears it before setting the toggle, so applying a loaded value does nothing in MenuAnimation
 * and saves nothing until ShowCo or HideCo finishes and sets it true again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LobbyAnimator : MonoBehaviour {
    public CanvasGroup toggleCG;
    public Toggle animationToggle;
    public CanvasGroup staticCG;
    public GameObject animationRoot;

    public bool isDirty = true;

    /// <summary>
    /// Fades the toggle in over about one second and only then makes it clickable.
    /// </summary>
    public IEnumerator ShowToggle() {
        yield return null;

        for (float i=0; i<1; i+=Time.deltaTime) {
            toggleCG.alpha = i;
            yield return null;
        }
        toggleCG.alpha = 1;
        toggleCG.interactable = true;
        toggleCG.blocksRaycasts = true;
    }

    public void SetFromLoad(bool _bool) {
        isDirty = false;
        animationToggle.isOn = _bool;
        if (_bool)
            StartCoroutine("ShowCo");
        else if (!_bool)
            StartCoroutine("HideCo");
    }

    public void MenuAnimation(Toggle _t) {
        if (isDirty) {
            if (_t.isOn)
                StartCoroutine("ShowCo");
            else if (!_t.isOn)
                StartCoroutine("HideCo");

            Global.userData.showMenuAnimation = _t.isOn;
            GetComponent<Lobby>().Save();
        }
    }

    private void ShowStaticMenu() {
        Global.ShowCG(staticCG);
    }

    private void HideStaticMenu() {
        Global.HideCG(staticCG);
    }

    private void ShowAnimatedMenu() {
        animationRoot.SetActive(true);
    }

    private void HideAnimatedMenu() {
        animationRoot.SetActive(false);
    }

    // ====================== C O R O U T I N E S

    public IEnumerator ShowCo() {
        // The toggle is locked for the whole transition, so it cannot be clicked mid-fade.
        toggleCG.interactable = false;

        ShowAnimatedMenu();
        yield return null;

        // The static menu fades out only when it is fully shown; at 1.5 per second that takes
        // about 0.67 s.
        if (staticCG.alpha == 1) {
            for (float i = 1; i > 0; i -= Time.deltaTime * 1.5f) {
                staticCG.alpha = i;
                yield return null;
            }
            staticCG.alpha = 0;
        }

        yield return null;
        toggleCG.interactable = true;
        isDirty = true;
    }

    public IEnumerator HideCo() {
        toggleCG.interactable = false;
        yield return null;

        // The static menu fades in fully before the animated root is switched off.
        for (float i=0; i<1; i+=Time.deltaTime * 1.5f) {
            staticCG.alpha = i;
            yield return null;
        }
        staticCG.alpha = 1;

        HideAnimatedMenu();
        yield return null;
        toggleCG.interactable = true;
        isDirty = true;
    }
}
