/*
 * Drives a three-tab roster screen for hired staff, bards and champions, registering itself in
 * Global on Awake. SelectPanel shows one tab and starts that tab's update coroutine. Each
 * coroutine resizes a pool of bar prefabs to match the number of entries, fills the bars in
 * display order, then moves separator bars to the head of each group. The vertical layout group is
 * turned off while siblings are reordered. The counter field is shared between UpdateCo and
 * SetStaff, so SetStaff has to run right after counter is reset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class StaffManager : MonoBehaviour
{

/// <summary>
/// Index of the active tab: 0 is staff, 1 is bards, 2 is champions. UpdatePanel reads it to choose
/// which coroutine to start.
/// </summary>
public int selectedPanel;
/// <summary>
/// Parallel to selectedBtn and selectedNumText by tab index, so all of them need at least as many
/// entries as there are tabs.
/// </summary>
public CanvasGroup[] panels;
public Image[] selectedBtn;
public Text[] selectedNumText;

[Header("Staff Management")]
public Transform root;
public GameObject staffBarObj;
/// <summary>
/// Pooled staff bars, sized by UpdateCo to TotalNumberToShow. SetStaff fills them in order using
/// the shared counter.
/// </summary>
public List<StaffBar> sb = new List<StaffBar>();
/// <summary>
/// Per-category visibility, indexed 0 Maiden, 1 Bartender, 2 Handyman, 3 Receptionist. ToggleView
/// flips one entry.
/// </summary>
public bool[] show = new bool[4];
/// <summary>
/// One header bar per staff category, in the same order as show.
/// </summary>
public SeparatorBar[] separatorObj;

/// <summary>
/// Next free index in sb while SetStaff runs. UpdateCo resets it before the four category passes.
/// </summary>
int counter;

[Header("Maestro Management")]
public GameObject maestroBarObj;
public List<MaestroBar> mb = new List<MaestroBar>();
public RectTransform rootMaestro;
public SeparatorBar contractedSB;
public SeparatorBar availableSB;
/// <summary>
/// Number of contracted bards found by SetMaestro. UpdateMaestroCo uses it to place the "available"
/// separator.
/// </summary>
int contractedCount;
public Sprite[] bardColor;
public int lastBardCount;

[Header("Champion Management")]
public GameObject champSelectionBtn;
public GameObject championBarObj;
public List<ChampionBar> cb = new List<ChampionBar>();
public RectTransform rootChampion;
public SeparatorBar contractedChampionSB;
public SeparatorBar availableChampionSB;
/// <summary>
/// Number of contracted champions found by SetChampion. UpdateChampionCo uses it to place the
/// "available" separator.
/// </summary>
int contractedChampCount;
public Color[] champContractedColor;
public Color[] champAvailableColor;

void Awake() 
{
    Global.staffManager = this;
}

public void SelectPanelViaButton(int _num) 
{
    selectedPanel = _num;
}

void Start()
{
    // With no champions at all, the champion tab button is hidden. UpdatePanel likewise never
    // starts the champion update.
    if (Global.championController.list.Count == 0) 
    {
        champSelectionBtn.SetActive(false);
    }
}
/// <summary>
/// Writes the badge count on each tab. The bard figure counts only bards with canBeContracted set.
/// The champion figure counts those that have appeared.
/// </summary>
public void UpdateNumText()
{
    selectedNumText[0].text = Global.staff.staffList.Count.ToString();

    int contractedBardCounter = 0;

    for (int i = 0; i < Global.guest.guestList.Count; i++)
    {
        AI_guest ai = Global.guest.guestList[i].GetComponent<AI_guest>();

        if (ai.aiClass == AI_guest.AIClass.bard && ai.canBeContracted == true)
        {
            contractedBardCounter++;
        }
    }
    selectedNumText[1].text = contractedBardCounter.ToString();

    int totalChamp = TotalChampionToShow();

    selectedNumText[2].text = totalChamp.ToString();
}

/// <summary>
/// Shows the chosen panel and hides the others by alpha, interaction and raycast blocking, then
/// refreshes that panel's contents and all tab counts.
/// </summary>
public void SelectPanel(int _incoming)
{
    for (int i = 0; i < panels.Length; i++)
    {
        if (i == _incoming)
        {
            panels[i].alpha = 1;
            panels[i].interactable = true;
            panels[i].blocksRaycasts = true;
            selectedBtn[i].enabled = true;
        }
        else if (i != _incoming)
        {
            panels[i].alpha = 0;
            panels[i].interactable = false;
            panels[i].blocksRaycasts = false;
            selectedBtn[i].enabled = false;
        }
    }

    selectedPanel = _incoming;
    UpdatePanel();
    UpdateNumText();
}

public void UpdateCurrentPanel() 
{
    SelectPanel(selectedPanel);
}

/// <summary>
/// Starts only the coroutine for the current tab. The champion coroutine also needs a non-empty
/// champion list.
/// </summary>
public void UpdatePanel() 
{
    if (selectedPanel == 0) 
    {
        StartCoroutine(UpdateCo());
    }

    if (selectedPanel == 1) 
    {
        StartCoroutine(UpdateMaestroCo());
    }

    if (Global.championController.list.Count > 0) 
    {
        if (selectedPanel == 2)
        {
            StartCoroutine(UpdateChampionCo());
        }
    }
}

/// <summary>
/// The bar pool is resized first, so sb has exactly as many entries as SetStaff will fill. Bars are
/// then filled category by category, and the four separators are placed in front of their groups.
/// </summary>
public IEnumerator UpdateCo() 
{
    int toShow = TotalNumberToShow();

    if (toShow > sb.Count)
    {
        int diff = toShow - sb.Count;

        SpawnStaffBar(diff);
    }
    else if (toShow < sb.Count)
    {
        int diff = sb.Count - toShow;

        DeleteStaffBar(diff);
    }

    counter = 0;

    // The order of these calls sets the visible group order. counter carries over between them, so
    // each category continues after the previous one.
    SetStaff("Maiden", 0);
    SetStaff("Bartender", 1);
    SetStaff("Handyman", 2);
    SetStaff("Receptionist", 3);

    root.GetComponent<VerticalLayoutGroup>().enabled = false;

    // Moves all separators to the end before the one-frame wait, then reinserts each at its
    // computed index.
    separatorObj[0].transform.SetAsLastSibling ();
    separatorObj[1].transform.SetAsLastSibling ();
    separatorObj[2].transform.SetAsLastSibling ();
    separatorObj[3].transform.SetAsLastSibling ();
    yield return null;

    // Separator indices count the bars before them plus the separators already placed. For
    // example, 2 maidens and 3 bartenders put separator 0 at 0, separator 1 at 3 (2+1) and
    // separator 2 at 7 (2+3+2). Hidden categories count 0, so their separator sits right after the
    // previous group.
    int waitressCounter = StaffCounter("Maiden", 0);

    separatorObj[0].SetText(waitressCounter);
    separatorObj[0].transform.SetAsFirstSibling ();

    int bartenderCounter= StaffCounter("Bartender", 1);

    separatorObj[1].SetText(bartenderCounter);
    separatorObj[1].transform.SetSiblingIndex (waitressCounter + 1);

    int handymanCounter = StaffCounter("Handyman", 2);

    separatorObj[2].SetText(handymanCounter);
    separatorObj[2].transform.SetSiblingIndex (waitressCounter + bartenderCounter + 2);

    int receptionistCounter = StaffCounter("Receptionist", 3);

    separatorObj[3].SetText(receptionistCounter);
    separatorObj[3].transform.SetSiblingIndex (waitressCounter + bartenderCounter + handymanCounter + 3);

    // Turns the layout group back on to match this component's own enabled state, so the layout is
    // rebuilt with the new sibling order.
    root.GetComponent<VerticalLayoutGroup>().enabled = enabled;
}

/// <summary>
/// Gives each staff member whose tag matches the next pooled bar, with a 1-based display number.
/// Nothing happens if the category is hidden.
/// </summary>
void SetStaff(string _tag, int _ref) 
{
    if (show[_ref] == true)
    {
        for (int i = 0; i < Global.staff.staffList.Count; i++)
        {
            if (Global.staff.staffList[i].CompareTag(_tag))
            {
                sb[counter].SetStaff(Global.staff.staffList[i], counter + 1);

                counter++;
            }
        }
    }
}

/// <summary>
/// Flips one category's visibility and rebuilds the current tab.
/// </summary>
public void ToggleView(int _ref) 
{
    show[_ref] = !show[_ref];
    UpdatePanel();
}

void SpawnStaffBar(int _num) 
{
    for (int i = 0; i < _num; i++) 
    {
        GameObject obj = Instantiate (staffBarObj, Vector3.zero, Quaternion.identity, root);
        sb.Add(obj.GetComponent<StaffBar>());
    }
}

/// <summary>
/// Indices are taken from the unchanged Count during the loop, and the list is shortened only
/// afterwards. For example, with Count 5 and _num 2, elements 4 and 3 are destroyed, then
/// RemoveRange(3, 2) runs.
/// </summary>
void DeleteStaffBar(int _num) 
{
    for (int i = 0; i < _num; i++) 
    {
        Destroy(sb[sb.Count-i-1].gameObject);
    }

    sb.RemoveRange(sb.Count-_num, _num);
}

/// <summary>
/// Sum of the per-category counts. StaffCounter already returns 0 for hidden categories, so the
/// show checks here give the same result.
/// </summary>
int TotalNumberToShow()
{
    int toShow = 0;

    if (show[0] == true)
    {
        toShow += StaffCounter("Maiden", 0);
    }

    if (show[1] == true)
    {
        toShow += StaffCounter("Bartender", 1);
    }

    if (show[2] == true)
    {
        toShow += StaffCounter("Handyman", 2);
    }

    if (show[3] == true)
        toShow += StaffCounter("Receptionist", 3);
    return toShow;
}

/// <summary>
/// Counts staff whose tag matches. It returns 0 when the category's show flag is off.
/// </summary>
int StaffCounter(string _tag, int _ref) 
{
    int counter = 0;

    if (show[_ref] == true)
    {
        for (int i = 0; i < Global.staff.staffList.Count; i++)
        {
            if (Global.staff.staffList[i].CompareTag(_tag))
            {
                counter++;
            }
        }
    }

    return counter;
}

/// <summary>
/// Stops a coroutine by its method name. In Unity this only affects a coroutine that was started
/// with the string overload of StartCoroutine.
/// </summary>
public void StopUpdate()
{
    StopCoroutine("UpdateStateThread");
}

/// <summary>
/// Endless loop that refreshes one staff bar per frame, spreading UpdateState calls across frames
/// instead of running them all at once.
/// </summary>
public IEnumerator UpdateStateThread()
{
    yield return null;

    while (true)
    {
        for (int i = 0; i < sb.Count; i++)
        {
            sb[i].UpdateState();
            yield return null;
        }

        yield return null;
    }
}

public void AddBardCount() 
{
    lastBardCount++;
}

/// <summary>
/// Lowers the bard count and keeps it within 0–40.
/// </summary>
public void RemoveDardCount() 
{
    lastBardCount--;
    lastBardCount = Mathf.Clamp(lastBardCount, 0, 40);
}

/// <summary>
/// A bard is listed when it can be contracted or is already contracted. Every bard guest needs an
/// AI_Maestro component, because it is read without a null check.
/// </summary>
public int TotalMaestroToShow()
{
    int toShow = 0;

    for (int i = 0; i < Global.guest.guestList.Count; i++)
    {
        AI_guest ai = Global.guest.guestList[i].GetComponent<AI_guest>();

        if (ai.aiClass == AI_guest.AIClass.bard)
        {
            bool show = false;

            if (ai.canBeContracted == true)
            {
                show = true;
            }
            if (ai.GetComponent<AI_Maestro>().contracted == true)
            {
                show = true;
            }

            if (show == true)
            {
                toShow++;
            }
        }
    }
    return toShow;
}

public void SpawnMaestroBar(int _num) 
{
    for (int i = 0; i < _num; i++)
    {
        GameObject obj = Instantiate (maestroBarObj, Vector3.zero, Quaternion.identity, rootMaestro);
        mb.Add(obj.GetComponent<MaestroBar>());
    }
}

public void DeleteMaestroBar(int _num) 
{
    for (int i = 0; i < _num; i++) 
    {
        Destroy(mb[mb.Count-i-1].gameObject);
    }

    mb.RemoveRange(mb.Count - _num, _num);
}

/// <summary>
/// Resizes the maestro bar pool, waits a frame, fills the bars with contracted bards first, then
/// puts the "contracted" separator on top and the "available" separator after the contracted group.
/// </summary>
public IEnumerator UpdateMaestroCo()
{
    int toShow = TotalMaestroToShow();


    if (toShow > mb.Count)
    {
        int diff = toShow - mb.Count;

        SpawnMaestroBar(diff);
    }
    else if (toShow < mb.Count)
    {
        int diff = mb.Count - toShow;

        DeleteMaestroBar(diff);
    }

    yield return null;

    SetMaestro();

    rootMaestro.GetComponent<VerticalLayoutGroup>().enabled = false;

    contractedSB.SetText(contractedCount);
    contractedSB.transform.SetAsFirstSibling ();

    availableSB.SetText(toShow - contractedCount);
    // contractedCount bars sit below the top separator, so the next separator goes at
    // contractedCount + 1.
    availableSB.transform.SetSiblingIndex (contractedCount + 1);

    rootMaestro.GetComponent<VerticalLayoutGroup>().enabled = true;
}

/// <summary>
/// Collects the bars to list, in guest order, and counts the contracted ones. It then fills bars in
/// two passes: contracted first, then the rest, numbering from 1. aiCache holds exactly total
/// entries because it uses the same filter as TotalMaestroToShow.
/// </summary>
void SetMaestro() 
{
    int total = TotalMaestroToShow();

    contractedCount = 0;
    List<AI_Maestro> aiCache = new List<AI_Maestro>();
    for (int i = 0; i < Global.guest.guestList.Count; i++)
    {
        AI_guest ai = Global.guest.guestList[i].GetComponent<AI_guest>();

        if (ai.aiClass == AI_guest.AIClass.bard)
        {
            if (ai.canBeContracted == true || ai.GetComponent<AI_Maestro>().contracted == true)
            {
                aiCache.Add(ai.GetComponent<AI_Maestro>());

                if (ai.GetComponent<AI_Maestro>().contracted == true)
                {
                    contractedCount++;
                }
            }
        }

    }

    int counter = 0;

    for (int i = 0; i < total; i++)
    {
        if (aiCache[i].contracted == true)
        {
            mb[counter].SetMaestro(aiCache[i], counter + 1);
            counter++;
        }
    }

    for (int i = 0; i < total; i++)
    {
        if (aiCache[i].contracted == false)
        {
            mb[counter].SetMaestro(aiCache[i], counter + 1);
            counter++;
        }
    }

}

/// <summary>
/// Counts champions with appeared set. This sets the size of the champion bar pool.
/// </summary>
public int TotalChampionToShow()
{
    int value = 0;

    for (int i = 0; i < Global.championController.list.Count; i++)
    {
        if (Global.championController.list[i].appeared == true)
        {
            value++;
        }
    }

    return value;
}

/// <summary>
/// Same resize, wait, fill and separator sequence as UpdateMaestroCo, applied to champions.
/// </summary>
public IEnumerator UpdateChampionCo()
{
    int toShow = TotalChampionToShow();


    if (toShow > cb.Count)
    {
        int diff = toShow - cb.Count;
        SpawnChampionBar(diff);
    }
    else if (toShow < cb.Count)
    {
        int diff = cb.Count - toShow;
        DeleteChampionBar(diff);
    }

    yield return null;

    SetChampion();

    rootChampion.GetComponent<VerticalLayoutGroup>().enabled = false;

    contractedChampionSB.SetText(contractedChampCount);
    contractedChampionSB.transform.SetAsFirstSibling ();

    availableChampionSB.SetText(toShow - contractedChampCount);
    availableChampionSB.transform.SetSiblingIndex (contractedChampCount + 1);

    rootChampion.GetComponent<VerticalLayoutGroup>().enabled = true;
}


public void SpawnChampionBar(int _num)
{
    for (int i = 0; i < _num; i++)
    {
        GameObject obj = Instantiate (championBarObj, Vector3.zero, Quaternion.identity, rootChampion);
        cb.Add(obj.GetComponent<ChampionBar>());
    }
}
public void DeleteChampionBar(int _num)
{
    for (int i = 0; i < _num; i++)
    {
        Destroy(cb[cb.Count - i - 1].gameObject);
    }

    cb.RemoveRange(cb.Count - _num, _num);
}
/// <summary>
/// Fills contracted champions first, then appeared but uncontracted ones. Row backgrounds alternate
/// between index 0 and 1 of the colour arrays. bckgCounter carries over from the first group into
/// the second, so the stripes stay alternating across the split.
/// </summary>
void SetChampion()
{
    int counter = 0;

    contractedChampCount = 0;
    int bckgCounter = 0;

    for (int i = 0; i < Global.championController.list.Count; i++)
    {
        if (Global.championController.list[i].contracted == true)
        {
            cb[counter].SetChampion(Global.championController.list[i]);

            cb[counter].bar.color = champContractedColor[bckgCounter];

            if (bckgCounter == 0)
            {
                bckgCounter = 1;
            }
            else if (bckgCounter == 1)
            {
                bckgCounter = 0;
            }

            counter++;
            contractedChampCount++;
        }
    }

    for (int i = 0; i < Global.championController.list.Count; i++)
    {
        if (Global.championController.list[i].contracted == false && Global.championController.list[i].appeared == true)
        {
            cb[counter].SetChampion(Global.championController.list[i]);

            cb[counter].bar.color = champAvailableColor[bckgCounter];

            if (bckgCounter == 0)
            {
                bckgCounter = 1;
            }
            else if (bckgCounter == 1)
            {
                bckgCounter = 0;
            }

            counter++;
        }
    }
}
}
