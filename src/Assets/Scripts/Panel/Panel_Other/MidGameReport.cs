/*
 * Shows a two-page annual ranking of competing taverns on top of the game. QueueForAnnualReport
 * waits until no other UI is in the way. Then CurtainCo(true) fades a curtain in, pauses the game
 * and fills the first page with the nine taverns of highest value; once the curtain fades out,
 * that page animates in. MoveToSecondPanel swaps to a page of four top-four lists: finance,
 * reputation, guest count and staff salary. ReturnToGame runs CurtainCo(false), which hides the
 * report behind the same curtain and then restores normal speed. Every ranking sorts a copy of
 * Global.competition.compList and shows the player's tavern in green.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MidGameReport : MonoBehaviour
{
    public Animator firstPanel;
    public Animator secondPanel;

    /// <summary>
    /// True from the start of either curtain transition until the report has been closed again.
    /// </summary>
    public bool isMidReporting = false;
    [HideInInspector]
    public bool midAnnualReport = false;
    /// <summary>
    /// Full-screen fade layer; it blocks clicks while a transition runs.
    /// </summary>
    public CanvasGroup curtain;
    public Text[] listName;
    public Text[] listNumber;
    public Transform listObj;
    /// <summary>
    /// Wraps the report itself; it is shown and hidden only while the curtain is opaque.
    /// </summary>
    public CanvasGroup cg;
    public Text richTavern;
    public Text richTavernNum;
    public Text popularTavern;
    public Text popularTavernNum;
    public Text mostGuestTavern;
    public Text mostGuestTavernNum;
    public Text staffSalary;
    public Text staffSalaryNum;

    void Awake()
    {
        Global.midGameReport = this;
    }

    public void QueueForAnnualReport()
    {
        StartCoroutine(CheckQueue());
    }

    /// <summary>
    /// Polls once per frame until, in a single frame, no menu, panel, blueprint panel, item placer
    /// or selected staff member is active. It then restores normal speed and starts the show
    /// transition.
    /// </summary>
    public IEnumerator CheckQueue()
    {
        bool safeToShowReport = false;

        while (safeToShowReport == false)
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
            if(Global.panel.blueprintPanelOn)
            {
                breakOut = false;
            }
            if(Global.panel.itemPlacerPanelOn)
            {
                breakOut = false;
            }
            if (Global.staff.currentAI != null)
            {
                breakOut = false;
            }

            if (breakOut == true)
            {
                safeToShowReport = true;
            }

            yield return null;
        }

        Global.controller.SetNormalSpeed();
        StartCoroutine(CurtainCo(true));
    }

    [ContextMenu("SetFirstList")]
    public void SetList()
    {
        for (int i = 0; i < 9; i++)
        {
            listName[i] = listObj.GetChild(i).GetChild(1).GetComponent<Text>();
            listNumber[i] = listObj.GetChild(i).GetChild(2).GetComponent<Text>();
        }
    }

    void UpdateReport()
    {
        Global.competition.ApplyPlayerTavern();

        List<Comp> compSort = new List<Comp>();

        // Ranks a copy, so the order of compList itself is left alone.
        for (int i = 0; i < Global.competition.compList.Count; i++)
        {
            compSort.Add(Global.competition.compList[i]);
        }

        // Exchange sort into descending tavernValue: position i swaps with every later entry that
        // is larger, so after pass i it holds the largest remaining value. Values 3,7,5 become
        // 7,3,5 and then 7,5,3.
        for (int i = 0; i < compSort.Count; i++)
		{
			for (int j = i + 1; j < compSort.Count; j++)
			{
                if (compSort[j].tavernValue > compSort[i].tavernValue)
				{
					Comp tmp = compSort[i];
					compSort[i] = compSort[j];
					compSort[j] = tmp;
				}
			}
		}

        // Fills exactly nine rows, so compList needs at least nine entries; the player's row is
        // wrapped in green rich-text color tags.
        for (int i = 0; i < 9; i++)
        {
            if(!compSort[i].playerTavern)
            {
                listName[i].text = compSort[i].nameOfComp;
                listNumber[i].text = compSort[i].tavernValue.ToString("F0");
            }
            else if(compSort[i].playerTavern)
            {
                listName[i].text = "<color=#00ff00ff>" + compSort[i].nameOfComp + "</color>";
                listNumber[i].text = "<color=#00ff00ff>" + compSort[i].tavernValue.ToString("F0") + "</color>";
            }
        }
    }

    public IEnumerator CurtainCo(bool _show)
    {
        // Shrinks both panels to 80% on screens 800 pixels tall or less.
        if (Screen.height <= 800)
        {
            firstPanel.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
            secondPanel.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }

        else if (Screen.height > 800)
        {
            firstPanel.GetComponent<RectTransform>().localScale = Vector3.one;
            secondPanel.GetComponent<RectTransform>().localScale = Vector3.one;
        }

        
        isMidReporting = true;
        curtain.blocksRaycasts = true;

        // When hiding, the second page starts its hide animation before the fade begins.
        if (_show == false)
        {
            secondPanel.SetBool("Show", false);
        }

        if (_show == true)
        {
            Global.track.PlayMidReport();
        }

        // The fade uses unscaled time and the wait uses WaitForSecondsRealtime, so the transition
        // runs whatever Time.timeScale is. The loop takes about one real second and stops short of
        // 1, so alpha is then set to exactly 1.
        for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime)
		{
			curtain.alpha = i;
			yield return null;
		}

        curtain.alpha = 1f;

        // The game is paused, and the report filled and made clickable, only while the curtain is
        // opaque, so the player never sees the swap.
        if (_show == true)
        {
            Global.controller.SetPauseSpeed();

            UpdateReport();

            cg.alpha = 1f;
            cg.interactable = true;
            cg.blocksRaycasts = true;
        }

        if (_show == false)
        {
            Global.track.StopMidReport();

            cg.alpha = 0f;
            cg.interactable = false;
            cg.blocksRaycasts = false;
        }

        yield return new WaitForSecondsRealtime(1f);

        // Fades back out over about a second, ending at exactly 0 and letting clicks through
        // again.
        for (float i = 1f; i > 0f; i -= Time.unscaledDeltaTime)
		{
			curtain.alpha = i;
			yield return null;
		}

        curtain.alpha = 0f;
        curtain.blocksRaycasts = false;

        // The first page animates in only after the curtain is gone.
        if(_show == true)
        {
            firstPanel.SetBool("Show", true);
        }

        // Only the hide path clears isMidReporting and restores normal speed.
        if(_show == false)
        {
            isMidReporting = false;
            Global.controller.SetNormalSpeed();
        }
    }



    public void MoveToSecondPanel()
    {
        StartCoroutine(SecondPanelCo());
    }

    public IEnumerator SecondPanelCo()
    {
        // Waits a frame, hides the first page and fills the second, then after half a real second
        // animates the second page in.
        yield return null;

        firstPanel.SetBool("Show", false);
        UpdateSecondPanel();

        yield return new WaitForSecondsRealtime(0.5f);

        secondPanel.SetBool("Show", true);
    }

    public void ReturnToGame()
    {
        StartCoroutine(CurtainCo(false));
    }

    public void UpdateSecondPanel()
    {
        // Each list shows the top four of its own ranking, so compList needs at least four
        // entries.
        SortRich();
        SortReputation();
        SortGuestCount();
        SortSalary();
    }

    /// <summary>
    /// Same descending exchange sort as UpdateReport, here by finance; the player's row is shown in
    /// green.
    /// </summary>
    void SortRich()
    {
        List<Comp> compSort = new List<Comp>();

        for (int i = 0; i < Global.competition.compList.Count; i++)
        {
            compSort.Add(Global.competition.compList[i]);
        }

        for (int i = 0; i < compSort.Count; i++)
		{
			for (int j = i + 1; j < compSort.Count; j++)
			{
                if (compSort[j].finance > compSort[i].finance)
				{
					Comp tmp = compSort[i];
					compSort[i] = compSort[j];
					compSort[j] = tmp;
				}
			}
		}

        string list1 = string.Empty;
        string list2 = string.Empty;

        for (int i = 0; i < 4; i++)
        {
            if (!compSort[i].playerTavern)
            {
                list1 = list1 + compSort[i].nameOfComp + "\n";
                list2 = list2 + compSort[i].finance.ToString("F0") + "\n";
            }
            else if (compSort[i].playerTavern)
            {
                list1 = list1 + "<color=#00ff00ff>" + compSort[i].nameOfComp + "</color>" + "\n";
                list2 = list2 + "<color=#00ff00ff>" + compSort[i].finance.ToString("F0") + "</color>" + "\n";
            }
        }

        richTavern.text = list1;
        richTavernNum.text = list2;
    }

    /// <summary>
    /// Ranks by reputation in the same way.
    /// </summary>
    void SortReputation()
    {
        List<Comp> compSort = new List<Comp>();

        for (int i = 0; i < Global.competition.compList.Count; i++)
        {
            compSort.Add(Global.competition.compList[i]);
        }

        for (int i = 0; i < compSort.Count; i++)
		{
			for (int j = i + 1; j < compSort.Count; j++)
			{
                if (compSort[j].reputation > compSort[i].reputation)
				{
					Comp tmp = compSort[i];
					compSort[i] = compSort[j];
					compSort[j] = tmp;
				}
			}
		}

        string list1 = string.Empty;
        string list2 = string.Empty;

        for (int i = 0; i < 4; i++)
        {
            if (!compSort[i].playerTavern)
            {
                list1 = list1 + compSort[i].nameOfComp + "\n";
                list2 = list2 + compSort[i].reputation.ToString("F0") + "\n";
            }
            else if (compSort[i].playerTavern)
            {
                list1 = list1 + "<color=#00ff00ff>" + compSort[i].nameOfComp + "</color>" + "\n";
                list2 = list2 + "<color=#00ff00ff>" + compSort[i].reputation.ToString("F0") + "</color>" + "\n";
            }
        }

        popularTavern.text = list1;
        popularTavernNum.text = list2;
    }

    /// <summary>
    /// Ranks by guestCount; only the player's count goes through ToString with F0.
    /// </summary>
    void SortGuestCount()
    {
        List<Comp> compSort = new List<Comp>();

        for (int i = 0; i < Global.competition.compList.Count; i++)
        {
            compSort.Add(Global.competition.compList[i]);
        }

        for (int i = 0; i < compSort.Count; i++)
		{
			for (int j = i + 1; j < compSort.Count; j++)
			{
                if (compSort[j].guestCount > compSort[i].guestCount)
				{
					Comp tmp = compSort[i];
					compSort[i] = compSort[j];
					compSort[j] = tmp;
				}
			}
		}

        string list1 = string.Empty;
        string list2 = string.Empty;

        for (int i = 0; i < 4; i++)
        {
            if (!compSort[i].playerTavern)
            {
                list1 = list1 + compSort[i].nameOfComp + "\n";
                list2 = list2 + compSort[i].guestCount + "\n";
            }
            else if (compSort[i].playerTavern)
            {

                list1 = list1 + "<color=#00ff00ff>" + compSort[i].nameOfComp + "</color>" + "\n";
                list2 = list2 + "<color=#00ff00ff>" + compSort[i].guestCount.ToString("F0") + "</color>" + "\n";
            }
        }

        mostGuestTavern.text = list1;
        mostGuestTavernNum.text = list2;
    }

    /// <summary>
    /// Ranks by staffSalary, with the same formatting as SortGuestCount.
    /// </summary>
    void SortSalary()
    {
        List<Comp> compSort = new List<Comp>();

        for (int i = 0; i < Global.competition.compList.Count; i++)
        {
            compSort.Add(Global.competition.compList[i]);
        }

        for (int i = 0; i < compSort.Count; i++)
		{
			for (int j = i + 1; j < compSort.Count; j++)
			{
                if (compSort[j].staffSalary > compSort[i].staffSalary)
				{
					Comp tmp = compSort[i];
					compSort[i] = compSort[j];
					compSort[j] = tmp;
				}
			}
		}

        string list1 = string.Empty;
        string list2 = string.Empty;

        for (int i = 0; i < 4; i++)
        {
            if (!compSort[i].playerTavern)
            {
                list1 = list1 + compSort[i].nameOfComp + "\n";
                list2 = list2 + compSort[i].staffSalary + "\n";
            }
            else if (compSort[i].playerTavern)
            {
                list1 = list1 + "<color=#00ff00ff>" + compSort[i].nameOfComp + "</color>" + "\n";
                list2 = list2 + "<color=#00ff00ff>" + compSort[i].staffSalary.ToString("F0") + "</color>" + "\n";
            }
        }

        staffSalary.text = list1;
        staffSalaryNum.text = list2;
    }
}
