/*
 * Runs a settings wizard as a chain of panels, one active at a time, driven by yes/no buttons.
 * WizardCo fades out the options panel if it is open, shows panel 0 and polls each frame until
 * ResponseYes or ResponseNo records an answer. A yes leads through two more questions, whose
 * answers set antialiasing and global illumination; then the options are saved and the options
 * panel is restored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LobbyWizard : MonoBehaviour
{
#pragma warning disable 0649

    public CanvasGroup cg;
    public GameObject[] panels;
    bool[] promptAnswer;
    bool[] promptOption;

    public void StartWizard()
    {
        StartCoroutine("WizardCo");
    }

    public IEnumerator WizardCo()
    {
        Options op = GetComponent<Options>();

        // The flag is set at the start, so later runs of Lobby.ShowMenu, which start the wizard
        // only while it is false, skip it.
        Global.options.wizard = true;
        CanvasGroup optionPanel = Global.lobby.panels[3].GetComponent<CanvasGroup>();
        bool wasLoadedFromOptionPanel = false;
        if (optionPanel.interactable)
        {
            wasLoadedFromOptionPanel = true;
            optionPanel.interactable = false;
            optionPanel.blocksRaycasts = false;
            float i = 1; while (i > 0) { optionPanel.alpha = i; yield return null; i -= Time.deltaTime; }
            optionPanel.alpha = 0;
            yield return null;
        }
        // Both arrays are sized to panels and rebuilt on every run, which clears any answers from
        // an earlier run.
        promptAnswer = new bool[panels.Length];
        promptOption = new bool[panels.Length];
        yield return null;
        ShowPanel(0);
        cg.alpha = 1;
        cg.interactable = true;
        cg.blocksRaycasts = true;

        while (!promptAnswer[0])
        {
            yield return null;
        }

        if (promptOption[0] == true)
        {
            ShowPanel(1);
            while (promptAnswer[1] == false)
            {
                yield return null;
            }
            ShowPanel(2);
            while (promptAnswer[2] == false)
            {
                yield return null;
            }

            ShowPanel(3);
            // Panel 3 waits for no answer; it stays up for 2 seconds before and 2 seconds after
            // the options are applied.
            yield return new WaitForSeconds(2);

            // A yes to question 1 sets antialiasing to 3 and a no sets it to 0; question 2 maps
            // yes and no to global illumination 1 and 0.
            if (promptOption[1] == false)
                Global.options.antialiasing = 0;
            if (promptOption[1] == true)
                Global.options.antialiasing = 3;

            if (promptOption[2] == false)
                Global.options.globalIllumination = 0;
            if (promptOption[2] == true)
                Global.options.globalIllumination = 1;

            op.op.ShowCurrentOption();
            op.SaveCurrent();
            yield return new WaitForSeconds(2);
        }

        cg.alpha = 0;
        cg.interactable = false;
        cg.blocksRaycasts = false;
        if (wasLoadedFromOptionPanel)
        {
            float i = 0; while (i < 1) { optionPanel.alpha = i; yield return null; i += Time.deltaTime; }
            optionPanel.alpha = 1;
            yield return null;
            optionPanel.interactable = true;
            optionPanel.blocksRaycasts = true;
        }

        op.SaveNow();
    }

    public void ResponseYes(int _num)
    {
        promptAnswer[_num] = true;
        promptOption[_num] = true;
    }

    public void ResponseNo(int _num)
    {
        promptAnswer[_num] = true;
        promptOption[_num] = false;
    }

    public void ShowPanel(int _num)
    {
        for (int i = 0; i < panels.Length; i++)
        {
            if (i == _num)
            {
                panels[i].SetActive(true);
            }
            else if (i != _num)
            {
                panels[i].SetActive(false);
            }
        }
    }
}
