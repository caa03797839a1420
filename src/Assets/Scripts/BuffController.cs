/*
 * Owns the row of buff icons, starts each buff by a fixed index in buffs and lays the running ones
 * out left to right. Each Start method calls the buff and then UpdatePosition, because a buff only
 * counts as running once its coroutine has set midThread. LoadBuffFromSave restores the office
 * state first and then resumes each saved buff from its stored stack count and remaining fraction.
 */
using UnityEngine;

public class BuffController : MonoBehaviour
{
    public Buff[] buffs;
    /// <summary>
    /// Horizontal spacing in anchored units between neighbouring running icons.
    /// </summary>
    public float width = 28;

    public void Awake()
    {
        Global.buffController = this;
        for (int i = 0; i < buffs.Length; i++)
        {
            // Every buff starts hidden until one is started or loaded.
            buffs[i].HideCG();
        }
    }

    public void LoadBuffFromSave()
    {
        Global.officeController.LoadOfficeFromSave();
        // The save arrays are read by the same index as buffs, so buffIsOn, buffAmount and
        // buffLeft must be laid out in that order and be no longer than buffs.
        for (int i = 0; i < Global.currentSaveData.buffIsOn.Length; i++)
        {
            if (Global.currentSaveData.buffIsOn[i])
            {
                buffs[i].ContinueBuffFromLoad(Global.currentSaveData.buffAmount[i], Global.currentSaveData.buffLeft[i]);
            }
        }
        UpdatePosition();
    }

    public void StartBlueBuff()
    {
        buffs[0].StartBuff();
        UpdatePosition();
    }

    public void StartRedBuff()
    {
        buffs[1].StartBuff();
        UpdatePosition();
    }

    public void StartMeadBuff()
    {
        buffs[2].StartBuff();
        UpdatePosition();
    }

    public void StartSixMonthBuff()
    {
        buffs[5].StartBuff();
        UpdatePosition();
    }

    public void StartOutOfMoneyBuff()
    {
        buffs[6].StartBuff();
        UpdatePosition();
    }

    public void StartJackpotBuff()
    {
        buffs[7].StartBuff();
        UpdatePosition();
    }

    public void StartLostAndFoundBuff()
    {
        buffs[8].StartBuff();
        UpdatePosition();
    }

    /// <summary>
    /// The tip text and cycleTime are set before StartBuff because Thread reads cycleTime when a
    /// cycle starts; a buff already mid-cycle keeps its old duration until its next cycle.
    /// </summary>
    public void StartCouponBuff(string _buffTip, float _duration)
    {
        buffs[9].GetComponent<Tip>().tipText = _buffTip;
        buffs[9].cycleTime = _duration;
        buffs[9].StartBuff();
        UpdatePosition();
    }

    public void StartDiscountBuff(string _buffTip, float _duration)
    {
        buffs[10].GetComponent<Tip>().tipText = _buffTip;
        buffs[10].cycleTime = _duration;
        buffs[10].StartBuff();
        UpdatePosition();
    }

    public void StartMagicBuff(string _buffTip, float _duration)
    {
        buffs[11].GetComponent<Tip>().tipText = _buffTip;
        buffs[11].cycleTime = _duration;
        buffs[11].StartBuff();
        UpdatePosition();
    }

    /// <summary>
    /// Packs running icons with no gaps: if only buffs 0 and 2 are running they land at x 0 and x
    /// 28 with the default width. Hidden icons keep their last position.
    /// </summary>
    public void UpdatePosition()
    {
        int spacer = 0;
        for (int i = 0; i < buffs.Length; i++)
        {
            if (buffs[i].midThread)
            {
                buffs[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(spacer * width, 0);
                spacer += 1;
            }
        }
    }
}
