/*
 * Keeps the player's pricing, staff tolerance and loan settings plus a monthly finance ledger, and
 * drives the policy window that shows them. Values go out to the UI through UpdatePanelOne, which
 * pushes fields into sliders and ClickBoxes and recomputes the loan figures, and come back through
 * SetSliderChange and SetClickboxChange when the player edits them. Loan actions move gold through
 * Global.money and book the amounts into thisMonth, so thisMonth must hold a record before
 * GameStart or any loan call. NextMonth closes thisMonth into the fr history, and UpdatePanelTwo
 * reads the last two entries of fr for the previous-month columns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Policy : MonoBehaviour
{
    public RectTransform feeScroll;
    /// <summary>
    /// panels and selectedBtn are parallel arrays: SelectPanel indexes selectedBtn with every panel
    /// index, so it needs at least as many entries as panels.
    /// </summary>
    public CanvasGroup[] panels;
    public Image[] selectedBtn;
    public int selectedPanel;

    [Header("[Staff] ===========================================================================")]
    public Slider maidenSlider;
    public Slider bartenderSlider;
    public Slider handymanSlider;
    public Slider receptionistSlider;
    /// <summary>
    /// Tolerances are stored at five times the slider value: UpdatePanelOne divides by 5 and
    /// SetSliderChange multiplies back, so a tolerance of 25 shows as a slider value of 5.
    /// </summary>
    public float maidenTolerance;
    public float bartenderTolerance;
    public float handymanTolerance;
    public float receptionistTolerance;

    [Header("[Pricing] ========================================================================================")]
    public int guestRoomFee = 100;
    public int sharedRoomFee = 30;
    public int liquorFee = 10;
    public int foodFee = 30;
    public int spaFee = 40;

    public int studyFee;
    public int studyDesk;
    public int studyStage;

    public int gymFee;
    public int gymBenchPress;
    public int gymTrainingDummy;
    public int gymExerciseMat;

    public int gamblingDenFee;
    public int gamblingDenJackPot;
    public int gamblingDenWinProbability;
    public int gamblingDenDealerShare;
    public int gamblingDenSmokingCouch;

    public int restRoomFee;

    public int itemShopFee = 50;
    public int itemShopHealthPotion = 20;
    public int itemShopManaPotion = 20;
    public int itemShopRuneScrolls = 30;
    public int itemShopHuntingKit = 30;

    public int rangeFee = 40;
    public int entryFee;

    public int staffBonus = 10;

    /// <summary>
    /// Each ClickBox mirrors the fee field of the same name: UpdatePanelOne writes the fields into
    /// the boxes, and SetClickboxChange reads every box back at once.
    /// </summary>
    public ClickBox _guestRoom;
    public ClickBox _sharedRoom;
    public ClickBox _liquor;
    public ClickBox _food;
    public ClickBox _spa;

    public ClickBox _study;
    public ClickBox _studyDesk;
    public ClickBox _studyStage;

    public ClickBox _gym;
    public ClickBox _gymBenchPress;
    public ClickBox _gymTrainingDummy;
    public ClickBox _gymExerciseMat;

    public ClickBox _range;

    public ClickBox _gamblingDen;
    public ClickBox _gamblingDenJackpot;
    public ClickBox _gamblingDenWin;
    public ClickBox _gamblingDenDealerShare;
    public ClickBox _gamblingDenSmokingCouch;
    
    public ClickBox _restRoom;

    public ClickBox _itemShop;
    public ClickBox _itemShopHealthPotion;
    public ClickBox _itemShopManaPotion;
    public ClickBox _itemShopRuneScrolls;
    public ClickBox _itemShopHuntingKit;

    public ClickBox _entryFee;

    public ClickBox _staffBonus;

    [Header("[Loan] ========================================================================")]
    public int totalLoan;
    public int remainingLoan;
    /// <summary>
    /// A percentage, displayed with one decimal and "% p.m."; UpdatePanelOne divides it by 100 when
    /// computing the repayment.
    /// </summary>
    public float interestRate;
    /// <summary>
    /// Recomputed on every UpdatePanelOne, so PayMonthly uses the value from the most recent
    /// refresh.
    /// </summary>
    public int monthlyRepayment;
    public float loanPortion;
    public Text _total;
    public Text _remaining;
    public Text _ir;
    public Text _mr;
    public Text _lp;

    /// <summary>
    /// Every entry in both arrays is told to Reflect at the end of UpdatePanelOne.
    /// </summary>
    public WaitLeaveController[] wl;
    public Subscription[] sub;

    [Header("[Panel 2 (Finance)] ========================================================================")]
    public Text[] dateText;
    public Text[] textLine;

    /// <summary>
    /// Closed months in the order they ended; NextMonth appends to it, and only the last two
    /// entries are ever displayed.
    /// </summary>
    public List<FinanceRecord> fr = new List<FinanceRecord>();
    public FinanceRecord thisMonth;

    [Header("Admin")]
    public bool canDoubleTable;

    private void Awake()
    {
        // Other code reaches this instance through Global.policy, which is also how the loan
        // methods below write into thisMonth.
        Global.policy = this;

        Vector2 newSizeDelta = feeScroll.sizeDelta;
        newSizeDelta.y = 800;
        feeScroll.sizeDelta = newSizeDelta;
    }

    public void SelectPanel(int _incoming)
    {
        // Exactly one panel stays visible and clickable; all others are faded out and stop
        // receiving input, and each panel's button highlight follows the same state.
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
        // Only indices 0 and 1 have content to refresh; any other index only changes visibility.
        UpdatePanel();
    }

    public void UpdateCurrentPanel()
    {
        // Reapplies the current selection so the open panel is redrawn with fresh figures.
        SelectPanel(selectedPanel);
    }

    public void UpdatePanel()
    {
        if (selectedPanel == 0)
        {
            UpdatePanelOne();
        }
        if (selectedPanel == 1)
        {
            UpdatePanelTwo();
        }
    }

    public void GameStart()
    {
        // The starting loan is granted only when the level defines one and the existing balance is
        // still below the level's cap. It is booked as loan income for the current month, just
        // like a loan the player applies for.
        if (Global.currentLevel.startingLoan > 0 && remainingLoan < Global.currentLevel.maxLoan)
        {
            totalLoan = totalLoan + Global.currentLevel.startingLoan;
            remainingLoan = remainingLoan + Global.currentLevel.startingLoan;
            Global.money.AddGold(Global.currentLevel.startingLoan);
            Global.policy.thisMonth.loan = Global.policy.thisMonth.loan + Global.currentLevel.startingLoan;
            UpdatePanelOne();
        }
    }

    public void LoadGameStart()
    {
        // Every saved setting overwrites the field defaults, and the panel is redrawn at the end
        // so the sliders and boxes show the loaded values.
        maidenTolerance = Global.currentSaveData.maidenTol;
        bartenderTolerance = Global.currentSaveData.bartenderTol;
        handymanTolerance = Global.currentSaveData.handymanTol;
        receptionistTolerance = Global.currentSaveData.receptionistTol;
        guestRoomFee = Global.currentSaveData.guestRoomFee;
        sharedRoomFee  = Global.currentSaveData.sharedRoomFee;
        liquorFee = Global.currentSaveData.liquorFee;
        foodFee = Global.currentSaveData.foodFee;
        spaFee = Global.currentSaveData.spaFee;
        studyFee = Global.currentSaveData.studyFee;
        studyDesk = Global.currentSaveData.studyDesk;
        studyStage = Global.currentSaveData.studyStage;
        gymFee = Global.currentSaveData.gymFee;
        gymBenchPress = Global.currentSaveData.gymBenchPress;
        gymExerciseMat = Global.currentSaveData.gymExerciseMat;
        gymTrainingDummy = Global.currentSaveData.gymTrainingDummy;
        gamblingDenFee = Global.currentSaveData.gamblingDenFee;
        rangeFee = Global.currentSaveData.rangeFee;
        // The jackpot and rune scroll fields are filled from save fields that carry different
        // names.
        gamblingDenJackPot = Global.currentSaveData.gamblingDenSlotMachine;
        gamblingDenWinProbability = Global.currentSaveData.gamblingDenWinProbability;
        gamblingDenSmokingCouch = Global.currentSaveData.gamblingDenSmokingCouch;
        gamblingDenDealerShare = Global.currentSaveData.gamblingDenDealerShare;
        restRoomFee = Global.currentSaveData.restRoomFee;
        itemShopFee = Global.currentSaveData.itemShopFee;
        itemShopHealthPotion = Global.currentSaveData.itemShopHealthPotion;
        itemShopManaPotion = Global.currentSaveData.itemShopManaPotion;
        itemShopRuneScrolls = Global.currentSaveData.itemShopScroll;
        itemShopHuntingKit = Global.currentSaveData.itemShopHuntingKit;
        entryFee = Global.currentSaveData.entryFee;
        staffBonus = Global.currentSaveData.staffBonus;

        // Slot 0 of the saved records is the month in progress.
        thisMonth = Global.currentSaveData.financeRecord[0];

        // Slots 1 and 2 are appended in that order, and a slot is skipped if it is null or its
        // starting money is not positive. When both are kept, slot 2 is last in fr, so
        // UpdatePanelTwo shows it as the previous month.
        if (Global.currentSaveData.financeRecord[1] != null && Global.currentSaveData.financeRecord[1].moneyStarted > 0)
        {
            fr.Add(Global.currentSaveData.financeRecord[1]);
        }

        if (Global.currentSaveData.financeRecord[2] != null && Global.currentSaveData.financeRecord[2].moneyStarted > 0)
        {
            fr.Add(Global.currentSaveData.financeRecord[2]);
        }

        totalLoan = Global.currentSaveData.totalLoan;
        remainingLoan = Global.currentSaveData.remainingLoan;
        interestRate = Global.currentSaveData.interestRate;
        monthlyRepayment = Global.currentSaveData.monthlyPayment;
        loanPortion = Global.currentSaveData.loanPortion;

        // Saved subscription flags are copied only when their count matches the subscription
        // widgets; on a mismatch the magazine controller keeps its current flags.
        if (Global.currentSaveData.subscriptions.Length == sub.Length)
        {
            for (int i = 0; i < sub.Length; i++)
            {
                Global.magazineController.subscribed[i] = Global.currentSaveData.subscriptions[i];
            }
        }

        // Wait
        Global.aiQueue.waitForGuestRoom = Global.currentSaveData.guestRoomWait;
        Global.aiQueue.waitForTable = Global.currentSaveData.foodWait;
        Global.aiQueue.waitForBar = Global.currentSaveData.liquorWait;
        Global.aiQueue.waitForSpa = Global.currentSaveData.spaWait;
        Global.aiQueue.waitForStudy = Global.currentSaveData.studyWait;
        Global.aiQueue.waitForGym = Global.currentSaveData.gymWait;
        Global.aiQueue.waitForGamblingDen = Global.currentSaveData.gamblingDenWait;
        Global.aiQueue.waitForRestroom = Global.currentSaveData.restRoomWait;
        Global.aiQueue.waitForShopBuy = Global.currentSaveData.itemShopWait;
        Global.aiQueue.waitForRange = Global.currentSaveData.rangeWait;

        UpdatePanelOne();
    }

    public void ReflectWaitPolicy()
    {

    }

    public void SelectPanelViaButton(int _num)
    {
        // Records the index only; visibility and content stay unchanged until SelectPanel or
        // UpdateCurrentPanel runs.
        selectedPanel = _num;
    }

    public void UpdatePanelOne()
    {
        maidenSlider.value = maidenTolerance / 5;
        // Each slider's SliderPolicy is given the slider after its value has changed.
        maidenSlider.GetComponent<SliderPolicy>().SetSlider(maidenSlider);

        bartenderSlider.value = bartenderTolerance / 5;
        bartenderSlider.GetComponent<SliderPolicy>().SetSlider(bartenderSlider);

        handymanSlider.value = handymanTolerance / 5;
        handymanSlider.GetComponent<SliderPolicy>().SetSlider(handymanSlider);

        receptionistSlider.value = receptionistTolerance / 5;
        receptionistSlider.GetComponent<SliderPolicy>().SetSlider(receptionistSlider);

        _guestRoom.SetValue(guestRoomFee);
        _sharedRoom.SetValue(sharedRoomFee);
        _liquor.SetValue(liquorFee);
        _food.SetValue(foodFee);
        _study.SetValue(studyFee);
        _studyDesk.SetValue(studyDesk);
        _studyStage.SetValue(studyStage);
        _gym.SetValue(gymFee);
        _range.SetValue(rangeFee);
        _gymBenchPress.SetValue(gymBenchPress);
        _gymTrainingDummy.SetValue(gymTrainingDummy);
        _gymExerciseMat.SetValue(gymExerciseMat);
        _spa.SetValue(spaFee);
        _gamblingDen.SetValue(gamblingDenFee);
        _gamblingDenDealerShare.SetValue(gamblingDenDealerShare);
        _gamblingDenJackpot.SetValue(gamblingDenJackPot);
        _gamblingDenSmokingCouch.SetValue(gamblingDenSmokingCouch);
        _gamblingDenWin.SetValue(gamblingDenWinProbability);
        _restRoom.SetValue(restRoomFee);
        _itemShop.SetValue(itemShopFee);
        _itemShopHealthPotion.SetValue(itemShopHealthPotion);
        _itemShopManaPotion.SetValue(itemShopManaPotion);
        _itemShopRuneScrolls.SetValue(itemShopRuneScrolls);
        _itemShopHuntingKit.SetValue(itemShopHuntingKit);
        _entryFee.SetValue(entryFee);
        _staffBonus.SetValue(staffBonus);

        // Principal is spread over 24 months with integer division, and interest is charged on
        // that monthly slice. For example, totalLoan 10000 gives 416; at 2.5% the interest is
        // 10.4, truncated to 10, so the repayment is 426.
        monthlyRepayment = (totalLoan / 24) + (int)((totalLoan / 24) * interestRate / 100f);
        // The balance as a percentage of current gold, so remaining 4000 against 8000 gold shows
        // as 50.0%.
        loanPortion = ((float)remainingLoan / (float)Global.money.gold) * 100f;

        _total.text = ToStringComma(totalLoan.ToString()) + " Gold";
        _remaining.text = ToStringComma(remainingLoan.ToString()) + " Gold";
        _ir.text = interestRate.ToString("F1") + "% p.m.";
        _mr.text = ToStringComma(monthlyRepayment.ToString()) + " Gold";
        _lp.text = "(" + loanPortion.ToString("F1") + "%)";

        foreach (WaitLeaveController i in wl) { i.Reflect(); }
        foreach (Subscription i in sub) { i.Reflect(); }
    }

    /// <summary>
    /// Inserts a single comma three characters from the end, so "12000" becomes "12,000". Strings
    /// of three characters or fewer come back unchanged.
    /// </summary>
    public string ToStringComma(string _s)
    {
        string incoming = _s;

        if (_s.Length > 3)
        {
            int charIndex = _s.Length - 3;
            incoming = incoming.Insert(charIndex, ",");
        }

        return incoming;
    }

    public void SetSliderChange(int _ref)
    {
        // Indices 0 to 3 map to maiden, bartender, handyman and receptionist; any other index
        // changes nothing. The factor of 5 reverses the division in UpdatePanelOne.
        if (_ref == 0)
        {
            maidenTolerance = maidenSlider.value * 5;
        }
        if (_ref == 1)
        {
            bartenderTolerance = bartenderSlider.value * 5;
        }
        if (_ref == 2)
        {
            handymanTolerance = handymanSlider.value * 5;
        }
        if (_ref == 3)
        {
            receptionistTolerance = receptionistSlider.value * 5;
        }
    }

    public void SetClickboxChange()
    {
        // Every fee is reread whichever box changed, so one handler can serve all the ClickBoxes.
        guestRoomFee = _guestRoom.currentValue;
        sharedRoomFee = _sharedRoom.currentValue;
        liquorFee = _liquor.currentValue;
        foodFee = _food.currentValue;

        studyFee = _study.currentValue;
        studyDesk = _studyDesk.currentValue;
        studyStage = _studyStage.currentValue;

        gymFee = _gym.currentValue;
        gymBenchPress = _gymBenchPress.currentValue;
        gymTrainingDummy = _gymTrainingDummy.currentValue;
        gymExerciseMat = _gymExerciseMat.currentValue;

        rangeFee = _range.currentValue;

        spaFee = _spa.currentValue;

        gamblingDenFee = _gamblingDen.currentValue;
        gamblingDenJackPot = _gamblingDenJackpot.currentValue;
        gamblingDenWinProbability = _gamblingDenWin.currentValue;
        gamblingDenDealerShare = _gamblingDenDealerShare.currentValue;
        gamblingDenSmokingCouch = _gamblingDenSmokingCouch.currentValue;

        restRoomFee = _restRoom.currentValue;

        itemShopFee = _itemShop.currentValue;
        itemShopHealthPotion = _itemShopHealthPotion.currentValue;
        itemShopManaPotion = _itemShopManaPotion.currentValue;
        itemShopRuneScrolls = _itemShopRuneScrolls.currentValue;
        itemShopHuntingKit = _itemShopHuntingKit.currentValue;

        entryFee = _entryFee.currentValue;

        staffBonus = _staffBonus.currentValue;
    }

    public void ApplyForLoan()
    {
        // Only the balance before the draw is compared with maxLoan. A balance of 9000 against a
        // cap of 10000 still draws the fixed 2000 and ends at 11000.
        if (remainingLoan < Global.currentLevel.maxLoan)
        {
            // The player receives 2000 and then pays a flat 100. Only the 2000 is booked in
            // thisMonth; the 100 shows up in the current month only through the gold difference
            // that RecordToString turns into the expense total.
            Global.money.AddGold(2000);
            Global.policy.thisMonth.loan = Global.policy.thisMonth.loan + 2000;
            totalLoan += 2000;
            remainingLoan += 2000;
            Global.money.AddGold(-100);
            UpdatePanelOne();
        }
    }

    public void PayBackLoan()
    {
        if (remainingLoan > 0)
        {
            // Above 2000 the balance is repaid in fixed 2000 steps, each with the same flat 100
            // charge; totalLoan is left alone, so the monthly repayment does not shrink.
            if (remainingLoan > 2000)
            {
                remainingLoan -= 2000;
                remainingLoan = Mathf.Clamp(remainingLoan, 0, 500000);
                Global.money.AddGold(-2000);
                Global.money.AddGold(-100);
                Global.policy.thisMonth.loanPayback += 2000;
            }
            else if (remainingLoan <= 2000)
            {
                // The final payment settles exactly the rest of the balance. It also resets
                // totalLoan, so the next UpdatePanelOne computes a monthly repayment of 0.
                int checkMoney = remainingLoan;

                remainingLoan = 0;
                remainingLoan = Mathf.Clamp(remainingLoan, 0, 500000);
                totalLoan = 0;
                Global.money.AddGold(-checkMoney);
                Global.money.AddGold(-100);
                Global.policy.thisMonth.loanPayback += checkMoney;
            }
        }

        // The panel refreshes even when there was no balance and nothing was paid.
        UpdatePanelOne();
    }

    public void PayMonthly()
    {
        // Gold is charged the full monthlyRepayment and the whole of it is booked as loanInterest,
        // but the balance drops only by the principal slice totalLoan / 24. With the figures
        // above, 426 gold is paid and the balance falls by 416.
        if (remainingLoan > monthlyRepayment)
        {
            remainingLoan -= totalLoan / 24;
            remainingLoan = Mathf.Clamp(remainingLoan, 0, 500000);
            Global.money.AddGold(-monthlyRepayment);
            Global.policy.thisMonth.loanInterest += monthlyRepayment;
        }
        else if (remainingLoan <= monthlyRepayment)
        {
            // Once the balance is no larger than one repayment, only the balance itself is charged
            // and the loan is closed; with no balance, the charge is 0.
            int checkMoney = remainingLoan;

            remainingLoan -= checkMoney;
            remainingLoan = Mathf.Clamp(remainingLoan, 0, 500000);
            totalLoan = 0;

            Global.money.AddGold(-checkMoney);
            Global.policy.thisMonth.loanInterest += checkMoney;
        }
        
        UpdatePanelOne();
    }

    public void UpdatePanelTwo()
    {
        // The current month's column is always filled; the two older columns are only written once
        // fr has enough entries, otherwise they keep their previous text.
        textLine[2].text = RecordToString(thisMonth, true);
        dateText[2].text = Global.date.fullMonthName[Global.date.month];

        if (fr.Count > 0)
        {
            textLine[1].text = RecordToString(fr[fr.Count - 1], false);
            // Date.month is used as a 0-based index into fullMonthName, so the previous month
            // wraps from index 0 to 11.
            int i = Global.date.month - 1;
            if (i == -1)
            {
                i = 11;
            }
            dateText[1].text = Global.date.fullMonthName[i];
        }
        if (fr.Count > 1)
        {
            textLine[0].text = RecordToString(fr[fr.Count - 2], false);
            // Two months back wraps the same way: month 1 gives -1, which becomes 11, and month 0
            // gives -2, which becomes 10.
            int i = Global.date.month - 2;
            if (i == -1)
            {
                i = 11;
            }
            if (i == -2)
            {
                i = 10;
            }
            dateText[0].text = Global.date.fullMonthName[i];
        }
    }

    /// <summary>
    /// Builds one number per line in a fixed order: income items, loan, refund and award, total
    /// income, then the expense items. Blank and "&lt;size=12&gt;" rich-text lines make the gaps
    /// between groups, so the order and number of lines must stay in step with the label text shown
    /// beside this column.
    /// </summary>
    public string RecordToString(FinanceRecord _f, bool _thisMonth)
    {
        // Accommodation is formatted with F0 directly instead of going through
        // Global.money.ToStringComma like the other amounts.
        string returnString = _f.accomodation.ToString("F0") + "\n";
        returnString += Global.money.ToStringComma(_f.drink) + "\n";
        returnString += Global.money.ToStringComma(_f.restRoom) + "\n";
        returnString += Global.money.ToStringComma(_f.food) + "\n";
        returnString += Global.money.ToStringComma(_f.study) + "\n";
        returnString += Global.money.ToStringComma(_f.gym) + "\n";
        returnString += Global.money.ToStringComma(_f.range) + "\n";
        returnString += Global.money.ToStringComma(_f.spa) + "\n";
        returnString += Global.money.ToStringComma(_f.gamblingDen) + "\n";
        returnString += Global.money.ToStringComma(_f.itemShop) + "\n<size=12>\n</size>";
        returnString += Global.money.ToStringComma(_f.loan) + "\n";
        returnString += Global.money.ToStringComma(_f.refund) + "\n";
        returnString += Global.money.ToStringComma(_f.award) + "\n\n";
        returnString += Global.money.ToStringComma(GetTotalIncome(_f)) + "\n\n";

        returnString += Global.money.ToStringComma(_f.construction) + "\n";
        returnString += Global.money.ToStringComma(_f.furnitureConstruction) + "\n<size=12>\n</size>";
        returnString += Global.money.ToStringComma(_f.masterContract) + "\n";
        returnString += Global.money.ToStringComma(_f.staffWage) + "\n";
        returnString += Global.money.ToStringComma(_f.staffBonus) + "\n<size=12>\n</size>";
        // loanInterest is shown as a positive amount whatever its sign; loanPayback has no line of
        // its own but is still counted in the expense total.
        returnString += Global.money.ToStringComma(Mathf.Abs(_f.loanInterest)) + "\n";

        if (_thisMonth == false)
        {
            // A closed month uses its stored figures: the expense total from GetTotalExpense, and
            // the net line as income minus expenses.
            returnString += Global.money.ToStringComma(_f.misc) + "\n\n";
            returnString += Global.money.ToStringComma(GetTotalExpense(_f)) + "\n<size=15>\n</size>";

            returnString += Global.money.ToStringComma(_f.moneyStarted) + "\n";
            returnString += Global.money.ToStringComma(GetTotalIncome(_f) - GetTotalExpense(_f)) + "\n<size=12>\n</size>";
            returnString += Global.money.ToStringComma(_f.moneyEnded);
        }
        else if (_thisMonth == true)
        {
            // For the month in progress, the expense line is derived from the gold balance rather
            // than summed, so charges not booked in any category are still included. Started 5000,
            // gold now 6200 and income 3000 give a change of 1200 and expenses of 1800.
            float currentPrice = Global.money.gold;
            float changed = currentPrice - _f.moneyStarted;
            float inbetween = GetTotalIncome(_f) - changed;

            returnString += Global.money.ToStringComma(thisMonth.misc) + "\n\n";
            returnString += Global.money.ToStringComma(Mathf.Abs(inbetween)) + "\n<size=15>\n</size>";

            returnString += Global.money.ToStringComma(_f.moneyStarted) + "\n";
            returnString += Global.money.ToStringComma(changed) + "\n<size=12>\n</size>";
            returnString += Global.money.ToStringComma(currentPrice);
        }
        

        return returnString;
    }

    public void NextMonth()
    {
        // Order matters: the ending balance is stamped before the record is archived, and the new
        // record starts from that same balance, so consecutive months chain without a gap.
        thisMonth.moneyEnded = Global.money.gold;
        fr.Add(thisMonth);
        thisMonth = new FinanceRecord();
        thisMonth.moneyStarted = Global.money.gold;
    }

    private float GetTotalIncome(FinanceRecord i)
    {
        // Sums all thirteen income fields, including loan money received.
        float returnFloat = i.accomodation;
        returnFloat += i.drink;
        returnFloat += i.restRoom;
        returnFloat += i.food;
        returnFloat += i.study;
        returnFloat += i.gym;
        returnFloat += i.range;
        returnFloat += i.spa;
        returnFloat += i.gamblingDen;
        returnFloat += i.itemShop;
        returnFloat += i.loan;
        returnFloat += i.refund;
        returnFloat += i.award;

        return returnFloat;
    }

    private float GetTotalExpense(FinanceRecord i)
    {
        // Sums every expense field, including loanPayback, which has no display line, and misc.
        float returnFloat = i.construction;
        returnFloat += i.furnitureConstruction;
        returnFloat += i.masterContract;
        returnFloat += i.staffWage;
        returnFloat += i.staffBonus;
        returnFloat += i.loanPayback;
        returnFloat += i.loanInterest;
        returnFloat += i.misc;

        return returnFloat;
    }

    private float GetTotalExpenseThisMonth(FinanceRecord i)
    {
        // The same sum as GetTotalExpense but without misc.
        float returnFloat = i.construction;
        returnFloat += i.furnitureConstruction;
        returnFloat += i.masterContract;
        returnFloat += i.staffWage;
        returnFloat += i.staffBonus;
        returnFloat += i.loanPayback;
        returnFloat += i.loanInterest;

        return returnFloat;
    }
}
