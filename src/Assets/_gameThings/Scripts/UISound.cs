/*
 * Acts as the central player for one-shot UI and feedback sounds. It registers itself as
 * Global.uiSound so other code can trigger clips by method name. Every Play method routes through
 * the single speaker AudioSource with PlayOneShot, so overlapping calls layer instead of cutting
 * each other off. Awake also writes the MasterVol parameter on the mixer each time this component
 * wakes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using System;
using UnityEngine.SceneManagement;
using PigeonCoopToolkit.Effects.Trails;
using ThreeEyedGames;
using UnityEngine.Audio;

public class UISound : MonoBehaviour
{
    /// <summary>
    /// Shared source for every clip below. Its volume, mixer routing and spatial settings apply to
    /// all of them.
    /// </summary>
    public AudioSource speaker;

    //level win panel
    [Header("[Level Win] =================================================================")]
    public AudioClip winFanfare;
    public AudioClip winScrollUnravel;
    public AudioClip winCheerClap;

    public AudioClip potionHover;
    public AudioClip potionClick;
    public AudioClip potionClickNo;
    
    /// <summary>
    /// Pool of payment clips. One is picked at random per payment.
    /// </summary>
    public AudioClip[] paidByGuest;
    public AudioClip tip;

    public AudioClip clockUnlockSound;
    public AudioClip lockPressSound;
    public AudioClip lockEnterSound;
    public AudioClip lockExitSound;

    public AudioClip pauseSound;
    public AudioClip normalSound;
    public AudioClip fastSound;

    public AudioClip itemFurniturePanelPop;
    public AudioClip aiPanelPop;

    public AudioClip buttonHover;

    public AudioClip clickBar;
    public AudioClip hoverBar;
    public AudioClip clickBarBack;
    public AudioClip zoneDrag;
    public AudioClip zoneBuild;
    public AudioClip placeFurniture;
    public AudioClip rotateFurniture;
    public AudioClip editRemoveFurniture;
    public AudioClip editMoveFurniture;

    public AudioClip proceed;

    public AudioClip cancel;

    public AudioClip pickUpAI;
    public AudioClip dropAI;

    public AudioClip spendMoney;

    public AudioClip earnMoney;

    public AudioClip mailLeftToCenter;
    public AudioClip mailCenterToRight;
    public AudioClip mailCenterToBot;
    public AudioClip error;
    public AudioClip newMail;

    public AudioClip instructionShow;
    public AudioClip instructionBtnHover;
    public AudioClip instructionbtnClick;

    public AudioClip panelShow;
    public AudioClip panelHide;

    public AudioClip notEnoughGold;

    /// <summary>
    /// Mixer whose exposed MasterVol parameter is reset in Awake.
    /// </summary>
    public AudioMixer am;
    public AudioClip doorOpen;
    public AudioClip doorClose;

    public AudioMixerGroup fxGroup;

    private void Awake()
    {
        Global.uiSound = this;
        // Overwrites any MasterVol value already on the mixer at load with 0. Any volume
        // preference has to be applied after this Awake.
        am.SetFloat("MasterVol", 0);
    }

    public void PlayNotEnoughtGold()
    {
        // PlayOneShot does not stop clips already playing on speaker, so rapid repeats overlap.
        speaker.PlayOneShot(notEnoughGold);
    }
    
    public void PlayWinFanfare()
    {
        speaker.PlayOneShot(winFanfare);
    }
    public void PlayWinUnravel()
    {
        speaker.PlayOneShot(winScrollUnravel);
    }

    public void PlayWinCheerClap()
    {
        speaker.PlayOneShot(winCheerClap);
    }

    public void PlayPotionHover()
    {
        speaker.PlayOneShot(potionHover);
    }

    public void PlayPotionClick()
    {
        speaker.PlayOneShot(potionClick);
    }
    public void PlayPotionClickNo()
    {
        speaker.PlayOneShot(potionClickNo);
    }
    public void PlayMoneyPaidByGuest()
    {
        // Random.Range with int bounds excludes the upper bound, so pick runs from 0 to Length-1.
        // For example, with 3 clips it returns 0, 1 or 2. With an empty array it returns 0 and the
        // index throws.
        int pick = UnityEngine.Random.Range(0, paidByGuest.Length);
        speaker.PlayOneShot(paidByGuest[pick]);
    }
    public void PlayTipByGuest()
    {
        speaker.PlayOneShot(tip); 
    }

    public void PlayClockUnlockSound()
    {
        speaker.PlayOneShot(clockUnlockSound);
    }
    public void PlayLockPressSound()
    {
        speaker.PlayOneShot(lockPressSound);
    }
    public void PlayLockEnterSound()
    {
        speaker.PlayOneShot(lockEnterSound);
    }
    public void PlayLockExitSound()
    {
        speaker.PlayOneShot(lockExitSound);
    }

    /// <summary>
    /// Maps a speed setting to a clip: 0 plays pauseSound, 1 normalSound, 2 fastSound. Any other
    /// value plays nothing.
    /// </summary>
    public void PlaySpeedChange(int _num)
    {
        switch (_num)
        {
            case 0:
                speaker.PlayOneShot(pauseSound);
                break;

            case 1:
                speaker.PlayOneShot(normalSound);
                break;

            case 2:
                speaker.PlayOneShot(fastSound);
                break;
        }
    }

    public void PlayItemFurniturePanelPop()
    {
        speaker.PlayOneShot(itemFurniturePanelPop);
    }

    public void PlayAIPanelPop()
    {
        speaker.PlayOneShot(aiPanelPop);
    }
    public void PlayPanelShow()
    {
        speaker.PlayOneShot(panelShow);
    }
    public void PlayPanelHide()
    {
        speaker.PlayOneShot(panelHide);
    }
    public void PlayButtonHover()
    {
        speaker.PlayOneShot(buttonHover);
    }

    public void PlayInstructionStart()
    {
        speaker.PlayOneShot(instructionShow);
    }
    public void PlayInstructionHover()
    {
        speaker.PlayOneShot(instructionBtnHover);
    }
    public void PlayInstructionClick()
    {
        speaker.PlayOneShot(instructionbtnClick);
    }

    public void PlayNewMail()
    {
        speaker.PlayOneShot(newMail);
    }
    public void PlayError()
    {
        speaker.PlayOneShot(error);
    }
    /// <summary>
    /// The three mail methods pair with card movements: reading moves left to center, next moves
    /// center to right, and trash moves center to bottom.
    /// </summary>
    public void PlayReadMail()
    {
        speaker.PlayOneShot(mailLeftToCenter);
    }
    public void PlayNextMail()
    {
        speaker.PlayOneShot(mailCenterToRight);
    }
    public void PlayTrashMail()
    {
        speaker.PlayOneShot(mailCenterToBot);
    }

    public void PlayMoneySpend()
    {
        speaker.PlayOneShot(spendMoney);
    }

    public void PlayPickupAI()
    {
        speaker.PlayOneShot(pickUpAI);
    }
    public void PlayDropAI()
    {
        speaker.PlayOneShot(dropAI);
    }

    /// <summary>
    /// The bar methods, the zone methods and the furniture methods serve build-mode interactions.
    /// Each plays its one assigned clip.
    /// </summary>
    public void PlayBarClickSound()
    {
        speaker.PlayOneShot(clickBar);
    }
    public void PlayBarHoverSound()
    {
        speaker.PlayOneShot(hoverBar);
    }
    public void PlayBarBackClickSound()
    {
        speaker.PlayOneShot(clickBarBack);
    }
    public void PlayZoneDragSound()
    {
        speaker.PlayOneShot(zoneDrag);
    }
    public void PlayZoneBuildSound()
    {
        speaker.PlayOneShot(zoneBuild);
    }
    public void PlayFurniturePlacementSound()
    {
        speaker.PlayOneShot(placeFurniture);
    }
    public void PlayFurnitureRotateSound()
    {
        speaker.PlayOneShot(rotateFurniture);
    }
    public void PlayFurnitureEditRemoveSound()
    {
        speaker.PlayOneShot(editRemoveFurniture);
    }
    public void PlayFurnitureEditMoveSound()
    {
        speaker.PlayOneShot(editMoveFurniture);
    }

    public void PlayCancelSound()
    {
        speaker.PlayOneShot(cancel);
    }

    public void PlayProceedSound()
    {
        speaker.PlayOneShot(proceed);
    }

}
