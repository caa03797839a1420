/*
 * Tracks the player's gold and animates the on-screen total. Every change adds to gold, stops any
 * running UpdateGold coroutine held in GoldCo and starts a new one, then updates the text color.
 * All changes except starting gold also log income or expenditure and run the bail-out check. The
 * variants that take a position also launch a Goldbar, taking one from availableGoldbar before
 * instantiating a new one, and ask the tavern whether the level is cleared.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class Money : MonoBehaviour
{
    public AnimationCurve goldBarCurve;
    public TMP_Text goldText;
    /// <summary>
    /// Secondary labels that show the exact total with a " Gold" suffix at once, while goldText
    /// counts toward it.
    /// </summary>
    public UnityEngine.UI.Text[] subGoldText;

    public int gold;
    /// <summary>
    /// Value currently shown in goldText; it trails gold while UpdateGold runs and equals it when
    /// the coroutine finishes.
    /// </summary>
    public float showGold;

    public GameObject goldbarPrefab;
    public Transform goldbarRoot;
    public GameObject notEnoughGoldMessage;


    public Color[] moneyTextColor;
    /// <summary>
    /// Index into moneyTextColor: 0 for zero or negative gold, 1 for positive; kept so the color is
    /// only reassigned when the sign changes.
    /// </summary>
    public int moneyColor = 0;

    /// <summary>
    /// The running display coroutine; each change stops it before starting another, so only one
    /// coroutine writes goldText at a time.
    /// </summary>
    private IEnumerator GoldCo;
    /// <summary>
    /// Pool of idle Goldbar instances, filled through AddGoldbarToQueue; the front entry is always
    /// used first.
    /// </summary>
    public List<Goldbar> availableGoldbar = new List<Goldbar>();

    /// <summary>
    /// Set once the level's one-time bail-out has been paid and restored from save data on load, so
    /// the payment is not repeated.
    /// </summary>
    public bool haveBailedOut;

    void Awake ()
    {
        // Registers this instance globally; GameStart reads Global.money.gold, which is this
        // object's gold.
        Global.money = this;
    }

    /// <summary>
    /// Starting gold is the level amount plus the difficulty bonus: 500 plus startingAmount[1] of
    /// 200 gives 700, which is then recorded as the month's starting money.
    /// </summary>
    public void GameStart ()
    {
        // Give Starting Gold.
        AddStartGold (Global.currentLevel.levelStartingGold + Global.difficulty.startingAmount[Global.currentDifficulty]);

        // Update Statics
        Global.policy.thisMonth.moneyStarted = Global.money.gold;

        Global.tavern.CalculateTavernValue ();
    }

    void LoadGameStart ()
    {
        // Adds the saved amount to the current gold rather than replacing it, and skips statistics
        // and the bail-out check.
        AddStartGold (Global.currentSaveData.money);
        haveBailedOut = Global.currentSaveData.haveBailedOut;
    }

    //Shows "Not Enough Gold" Message Above Staff
    public void ShowNotEnoughGoldMsg (Vector3 _screenPos)
    {
        // Deactivating before moving and reactivating makes Unity run the message's enable logic
        // again, even if it is already showing.
        notEnoughGoldMessage.SetActive (false);
        notEnoughGoldMessage.transform.position = _screenPos;
        notEnoughGoldMessage.SetActive (true);
    }

    public void AddGoldbarToQueue (Goldbar _incoming)
    {
        availableGoldbar.Add (_incoming);
    }

    /// <summary>
    /// Same flow as the positioned AddGold, but passes 1 to Initialize and plays the tip sound; a
    /// zero amount does nothing.
    /// </summary>
    public void AddTipGold (int _amount, Vector3 _position)
    {
        if (_amount != 0)
        {
            gold = gold + _amount;

            if (GoldCo != null)
                StopCoroutine (GoldCo);
            
            GoldCo = UpdateGold ();
            StartCoroutine (GoldCo);
            
            // Reuses a pooled bar when one is idle; otherwise a new one is instantiated under
            // goldbarRoot.
            if (availableGoldbar.Count == 0)
            {
                GameObject x = Instantiate (goldbarPrefab, new Vector3(0,0,0), Quaternion.identity, goldbarRoot);
                Goldbar goldbar = x.GetComponent<Goldbar> ();
                goldbar.Initialize (_position, _amount, 1);
            }
            else if (availableGoldbar.Count != 0)
            {
                availableGoldbar[0].Initialize (_position, _amount, 1);
                availableGoldbar.RemoveAt (0);
            }

            AddStatistics (_amount);
            CheckBailOut ();
            CheckGoldTextColor ();
            Global.tavern.CheckLevelClear ();

            Global.uiSound.PlayTipByGuest ();
        }
    }

    /// <summary>
    /// A zero amount is ignored entirely: no display update, bar, statistics or sound.
    /// </summary>
    public void AddGold (int _amount, Vector3 _position)
    {
        if (_amount != 0)
        {
            gold = gold + _amount;

            if (GoldCo != null)
                StopCoroutine (GoldCo);
            
            GoldCo = UpdateGold ();
            StartCoroutine (GoldCo);

            if (availableGoldbar.Count == 0)
            {
                GameObject x = Instantiate (goldbarPrefab , new Vector3(0,0,0), Quaternion.identity, goldbarRoot);
                Goldbar goldbar = x.GetComponent<Goldbar> ();
                goldbar.Initialize (_position, _amount, 0);
            }
            else if (availableGoldbar.Count != 0)
            {
                availableGoldbar[0].Initialize (_position, _amount, 0);
                availableGoldbar.RemoveAt (0);
            }

            AddStatistics (_amount);
            CheckBailOut ();
            CheckGoldTextColor ();
            Global.tavern.CheckLevelClear ();

            Global.uiSound.PlayMoneyPaidByGuest ();
        } 
    }

    public void AddRefundGold (float _amountF, Vector3 _position)
    {
        // The cast truncates toward zero, so 12.9 becomes 12 and -3.7 becomes -3; unlike AddGold,
        // a zero amount still restarts the display and launches a bar.
        int _amount = (int)_amountF;
        gold = gold + _amount;

        if (GoldCo != null)
            StopCoroutine (GoldCo);
        
        GoldCo = UpdateGold ();
        StartCoroutine (GoldCo);
        
        if (availableGoldbar.Count == 0)
        {
            GameObject x = Instantiate (goldbarPrefab, new Vector3(0,0,0), Quaternion.identity, goldbarRoot);
            Goldbar goldbar = x.GetComponent<Goldbar> ();
            goldbar.InitializeRefund (_position, _amount);
        }
        else if (availableGoldbar.Count != 0)
        {
            availableGoldbar[0].InitializeRefund (_position, _amount);
            availableGoldbar.RemoveAt (0);
        }

        AddStatistics (_amount);
        CheckBailOut ();
        CheckGoldTextColor ();
        Global.tavern.CheckLevelClear ();
    }

    /// <summary>
    /// Only updates gold, display and color; starting gold is not counted as income and cannot
    /// trigger a bail-out.
    /// </summary>
    public void AddStartGold (int _amount)
    {
        gold = gold + _amount;

        if (GoldCo != null)
            StopCoroutine (GoldCo);
        
        GoldCo = UpdateGold ();
        StartCoroutine (GoldCo);

        CheckGoldTextColor ();
    }

    /// <summary>
    /// No goldbar, sound or level-clear check; only the total, statistics, bail-out and color are
    /// updated.
    /// </summary>
    public void AddGold (int _amount)
    {
        gold = gold + _amount;

        if (GoldCo != null)
            StopCoroutine (GoldCo);
        
        GoldCo = UpdateGold ();
        StartCoroutine (GoldCo);
        AddStatistics (_amount);
        CheckBailOut ();
        CheckGoldTextColor ();
    }

    public void RemoveGold (int _amount)
    {
        gold = gold - _amount;

        if (GoldCo != null)
            StopCoroutine (GoldCo);
        
        GoldCo = UpdateGold ();
        StartCoroutine (GoldCo);
        // Negating the amount makes AddStatistics log it as expenditure.
        AddStatistics (-_amount);
        CheckBailOut ();
        CheckGoldTextColor ();
    }

    void CheckBailOut ()
    {
        if (gold < 0)
        {
            // haveBailedOut is set before AddGold because AddGold calls CheckBailOut again; the
            // flag makes that inner call skip this block.
            if (Global.currentLevel.oneTimeFinancialBailOut && !haveBailedOut)
            {
                haveBailedOut = true;
                Mail mail = new Mail ();
                mail.type = Mail.Type.Letter;
                mail.fromString = Global.currentLevel.lordName;
                mail.titleString = "I am bailing you out.";
                mail.dateString = Global.date._exactDate.tipText;
                mail.mainString = Global.currentLevel.bailOutLetterFromLord;
                Global.mailController.AddMail (mail);

                AddGold (Global.currentLevel.financialBailOutAmount);

                QuickMsg quickMsg = new QuickMsg ();
                quickMsg.colorRef = 0;
                quickMsg.textContent = Global.currentLevel.lordName + " has sent you a one time " + Global.currentLevel.financialBailOutAmount.ToString () + " Gold to bail you out.";
                Global.quickMsgController.AddMsg (quickMsg);
            }
            
            // Reached whenever the check found gold below zero, even right after a bail-out paid
            // in the block above.
            Global.buffController.StartOutOfMoneyBuff ();
        }
    }

    void CheckGoldTextColor ()
    {
        if (gold <= 0)
        {
            if (moneyColor != 0)
            {
                moneyColor = 0;
                goldText.color = moneyTextColor[moneyColor];
            }
        } 
        else if (gold > 0)
        {
            if (moneyColor != 1)
            {
                moneyColor = 1;
                goldText.color = moneyTextColor[moneyColor];
            }
        }
    }

    public void AddStatistics (int _amount)
    {
        // Zero changes neither total; -50 adds 50 to expenditure, 80 adds 80 to income.
        if (_amount < 0)
        {
            Global.statistics.expenditure += Mathf.Abs(_amount);
        }
        else if (_amount > 0)
        {
            Global.statistics.income += Mathf.Abs(_amount);
        }
    }

    public IEnumerator UpdateGold ()
    {
        string gString = ToStringComma (gold);
        foreach (UnityEngine.UI.Text subText in subGoldText)
        {
            subText.text = gString + " Gold";
        }

        // i grows by a fifth of the unscaled frame time, so the loop lasts about five seconds
        // whatever Time.timeScale is; because each step lerps from the already moved showGold with
        // a growing i, most of the gap closes early.
        for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime * 0.2f)
        {
            showGold = Mathf.Lerp (showGold, gold, i);
            goldText.text = ToStringComma (showGold);

            yield return null;
        }

        // Snaps to the exact value, since the lerp can stop just short of it.
        showGold = gold;
        goldText.text = ToStringComma (showGold);
    }

    //////////////////////////////////////

    public string ToStringComma (float _i)
    {
        // F0 rounds to a whole number, and one comma goes before the last three digits: 12345
        // gives "12,345", 999 stays "999".
        string orginalString = _i.ToString ("F0");
        string thisNumber = string.Empty;

        if (_i >= 0)
        {
            if (orginalString.Length > 3)
            {
                int decimalPoint = orginalString.Length - 3;
                thisNumber = orginalString.Insert (decimalPoint, ",");
            } else if (orginalString.Length <= 3)
            {
                thisNumber = orginalString;
            }
        } else if (_i < 0)
        {
            // The minus sign counts toward the length, so "-1234" becomes "-1,234" while "-123"
            // stays unchanged.
            if (orginalString.Length > 4)
            {
                int decimalPoint = orginalString.Length - 3;
                thisNumber = orginalString.Insert (decimalPoint, ",");
            } else if (orginalString.Length <= 4)
            {
                thisNumber = orginalString;
            }
        }
        return thisNumber;
    }
}
