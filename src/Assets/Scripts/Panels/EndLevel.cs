/*
 * Plays the end-of-level scroll. It waits until no menu, panel or staff selection is open, locks
 * input, flies the scroll in with a message, opens it and waits for the continue click. It then
 * closes the scroll, flies it out and restores input; goBackToGame clears the sequence flag, and
 * goToNext starts the tavern's ToNextLevel coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndLevel : MonoBehaviour
{
    public GameObject root;
    public Transform scrollScreenPos;
    public Transform scrollEntryPos;
    public Transform scrollExitPos;
    public Transform scrollObj;
    public Animator scrollAnim;

    /// <summary>
    /// Set true at the start of EndScroll and cleared at the end only when goBackToGame is set.
    /// </summary>
    [HideInInspector]
    public bool scrollSequenceOn;
    public CanvasGroup blockerCG;
    public CanvasGroup bubbleShowCG;

    /// <summary>
    /// These flags are set from outside this class. EndScroll waits on contClicked and reads
    /// goToNext and goBackToGame only after the scroll has left.
    /// </summary>
    public bool contClicked;
    public bool goToNext;
    public bool goBackToGame;

    public Text endMsg;

    public GameObject renderCam;
    public GameObject scrollbtns;
    // Use this for initialization
    void Awake()
    {
        if (root.activeSelf)
        {
            root.SetActive(false);
        }
    }
    public void ShowEndScroll()
    {
        // Started by name, so StopCoroutine("EndScroll") can cancel it.
        StartCoroutine("EndScroll");
    }
    public IEnumerator EndScroll()
    {
        scrollSequenceOn = true;
        yield return null;
        bool safeToScroll = false;
        // Rechecked every frame, so the scroll starts only in a frame where none of the five
        // blocking conditions hold.
        while (!safeToScroll)
        {
            bool breakOut = true;

            if (Global.inGameMenu.menuIsOn)
            {
                breakOut = false;
            }

            if (Global.panel.somePanelIsOn)
            {
                breakOut = false;
            }

            if (Global.panel.blueprintPanelOn)
            {
                breakOut = false;
            }

            if (Global.panel.itemPlacerPanelOn)
            {
                breakOut = false;
            }

            if (Global.staff.currentAI != null)
            {
                breakOut = false;
            }

            if (breakOut)
            {
                safeToScroll = true;
            }

            yield return null;
        }

        Global.controller.SetNormalSpeed();
        blockerCG.blocksRaycasts = true;
        Mouse.canMove = false;
        Global.panel.somePanelIsOn = true;
        yield return null;


        scrollObj.position = scrollEntryPos.position;
        scrollObj.rotation = scrollEntryPos.rotation;

        yield return null;
        root.SetActive(true);


        string msg = string.Empty;
        // With user data, the letter starts with the nickname, a comma and a blank line, followed
        // by the level's clear letter.
        if (Global.userData != null)
        {
            msg += Global.userData.nickName + ",\n\n";
        }
        msg += Global.currentLevel.levelClearLetter + "\n";
        endMsg.text = msg;
        yield return null;

        renderCam.SetActive(true);


        Global.uiSound.PlayWinCheerClap();

        // The variable i grows by 0.45 of the frame time, so the flight takes about 2.2 seconds.
        // The loop stops short of 1, which is why the pose is snapped exactly afterward.
        for (float i = 0f; i < 1f; i += Time.deltaTime * 0.45f)
        {
            scrollObj.position = Vector3.Lerp(scrollEntryPos.position, scrollScreenPos.position, i);
            scrollObj.rotation = Quaternion.Lerp(scrollEntryPos.rotation, scrollScreenPos.rotation, i);
            yield return null;
        }
        scrollObj.position = scrollScreenPos.position;
        scrollObj.rotation = scrollScreenPos.rotation;

        renderCam.SetActive(false);
        yield return new WaitForSeconds(0.4f);
        
        



        bubbleShowCG.alpha = 0f;

        scrollAnim.SetBool("open", true);
        yield return new WaitForSeconds(1f);

        scrollbtns.SetActive(true);

        Global.uiSound.PlayWinFanfare();

        while (!contClicked)
        {
            yield return null;
        }

        scrollbtns.SetActive(false);
        

        scrollAnim.SetBool("open", false);
        Global.uiSound.PlayWinUnravel();
        yield return new WaitForSeconds(1.6f);

        yield return null;


        // The exit flight runs at 0.65 per second, about 1.5 seconds, and is snapped to the exit
        // pose in the same way.
        for (float i = 0f; i < 1f; i += Time.deltaTime * 0.65f)
        {
            scrollObj.position = Vector3.Lerp(scrollScreenPos.position, scrollExitPos.position, i);
            scrollObj.rotation = Quaternion.Lerp(scrollScreenPos.rotation, scrollExitPos.rotation, i);
            yield return null;
        }
        scrollObj.position = scrollExitPos.position;
        scrollObj.rotation = scrollExitPos.rotation;

        bubbleShowCG.alpha = 1f;
        root.SetActive(false);
        

        // Input and panel flags are released only after the scroll has left the screen; they were
        // locked before it appeared.
        Mouse.canMove = true;
        Global.panel.somePanelIsOn = false;
        blockerCG.blocksRaycasts = false;
        if (goBackToGame)
        {
            scrollSequenceOn = false;
        }
        if (goToNext)
        {
            Global.tavern.StartCoroutine("ToNextLevel");
        }
    }
}
