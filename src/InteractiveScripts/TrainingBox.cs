/*
 * Shows which perk a staff member is training, with their face and a radial bar for the time left.
 * SetTrainingBox sets the icons and shows the box, UpdateTimeRemaining refreshes the bar and text,
 * and HideTrainingBox hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TrainingBox : MonoBehaviour
{
    public Image perkIcon;
    public Image staffFace;
    public Image timeFill;
    public TMP_Text timeText;
    public void SetTrainingBox(int _perk, int _staff)
    {
        perkIcon.sprite = Global.staff.staffPerkData.perks[_perk].icon;
        staffFace.sprite = Global.staff.staffFaceIcon[_staff];
        if (!gameObject.activeSelf) { gameObject.SetActive(true); }
    }

    public void HideTrainingBox()
    {
        if (gameObject.activeSelf) { gameObject.SetActive(false); }
    }

    public void UpdateTimeRemaining(float _remaining, float _total)
    {
        // The fill shrinks as time runs out: 15 seconds left of 60 gives 0.25. A _total of 0 makes
        // the division non-finite.
        timeFill.fillAmount = _remaining/_total;
        // F0 rounds to whole seconds, so 14.6 shows as "15s".
        timeText.text = _remaining.ToString("F0") + "s";
    }
}
