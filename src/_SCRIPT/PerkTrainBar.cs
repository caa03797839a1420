/*
 * Shows one perk from the staff perk data as a UI row. SetPerk stores the index, fills the icon,
 * name, description and train time, and shows the row. ClickTrain passes the stored index to the
 * quick panel's TrainPerk.
 */
using UnityEngine;

public class PerkTrainBar : MonoBehaviour
{

    public UnityEngine.UI.Image perkIcon;
    public UnityEngine.UI.Text perkNameText;
    public UnityEngine.UI.Text perkDescription;
    public UnityEngine.UI.Text perkTimeText;

    public int perkRef;

    public void SetPerk(int _num)
    {
        perkRef = _num;
        perkIcon.sprite = Global.staff.staffPerkData.perks[_num].icon;
        perkNameText.text = Global.staff.staffPerkData.perks[_num].perkName;
        perkDescription.text = Global.staff.staffPerkData.perks[_num].description;

        // "F0" rounds to a whole number, so 12.6 is shown as "13s".
        perkTimeText.text = Global.staff.staffPerkData.perks[_num].trainTime.ToString("F0") + "s";
        this.gameObject.SetActive(true);
    }

    public void HideBar()
    {
        this.gameObject.SetActive(false);
    }

    public void ClickTrain()
    {
        //notify quick panel
        Global.aiQuickPanel.TrainPerk(perkRef);
    }
}
