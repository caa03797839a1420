/*
 * Keeps the player's mail in mailList and drives the mailbox UI: a list of bars plus one detail
 * card per mail type, held in cgType at index type minus one. Mail enters through AddMail,
 * AddMailDelayed or LoadGameStart; AddMail merges status reports, updates the unread badge,
 * refreshes a visible list and plays a throttled sound. ShowMail starts SlideCo, which slides the
 * old card out, fills the new one through ApplyMail and slides it in, while the trash methods
 * slide a card away and remove its mail. The busy flag, currentSelectedMail and currentCG are
 * shared by these coroutines.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class MailController : MonoBehaviour
{

	/// <summary>
	/// Holds both ordinary mail and magazines; RefreshList picks one group or the other depending
	/// on currentPanel.
	/// </summary>
	public List<Mail> mailList = new List<Mail>();
	/// <summary>
	/// Bar widgets reused across refreshes; RefreshList grows or shrinks this list to match the
	/// number of mails shown.
	/// </summary>
	public List<MailBar> mailBarList = new List<MailBar>();
	public Transform mailbarRoot;
	public GameObject mailbarObj;
	public Animator mailCircle;
	public AnimationCurve horizontalPressCurve;
	public AnimationCurve slideCurve;
	/// <summary>
	/// Realtime value from the last new-mail sound, used by AddMail to play that sound at most once
	/// every 1.2 seconds.
	/// </summary>
	public float lastMailSound;

	/// <summary>
	/// 0 shows the mailbox, 1 the magazine archive; set by SetArchiveOrMail and read by
	/// RefreshList.
	/// </summary>
	public int currentPanel;
	public Text panelTitle;

	public GameObject iconObj;
	public Text iconText;

	/// <summary>
	/// One card per mail type, indexed by the Mail.Type value minus one, so the enum value 1 maps
	/// to index 0.
	/// </summary>
	public CanvasGroup[] cgType;
	public Mail currentSelectedMail;
	/// <summary>
	/// Index into cgType of the card currently on screen, or -1 when no card is shown.
	/// </summary>
	int currentCG = -1;
	/// <summary>
	/// Off-screen card positions: cards slide in from leftPos to the centre, leave to rightPos when
	/// replaced or to botPos when trashed, and are parked at leftPos afterwards.
	/// </summary>
	Vector2 rightPos = new Vector2(435f, 0f);
	Vector2 leftPos = new Vector2(-435f, 0f);
	Vector2 botPos = new Vector2(0f, -510f);

	/// <summary>
	/// True while a slide or delete coroutine runs; ShowMail ignores selections until it is
	/// cleared.
	/// </summary>
	[HideInInspector]
	public bool busy;

	public string[] wageRaiseTitle = new string[]
	{
		"Need a raise boss - like now", "A raise would be great.", "Requesting for a raise", "Requesting a pay raise"
	};
	public string[] wageRaiseContent = new string[]
	{
		"I am fed up with the current situation and is requesting for a pay raise. Please let me know how you feel about this", 
		"I really enjoy working for you but really need my payslip figures to match my performance. No hard feelings.", 
		"I would really appreciate a wage negotiation that better reflects my work.",
		"Give me a raise, or I am walking out. No hard feelings but man's gotta put food on his table."
	};

	void Awake()
    {
		// Registers this instance in Global so other components reach the mailbox through
		// Global.mailController.
		Global.mailController = this;
	}
	// Use this for initialization
	void Start()
	{
		// Hides the badge or shows the current unread count, then parks every card off screen so
		// none is visible before a mail is selected.
		RefreshIconNum();
		HideAllPanels();
	}

	/// <summary>
	/// Rebuilds mailList from the saved MailData entries; each branch copies only the fields its
	/// mail types use, and types that match no branch are not added.
	/// </summary>
	void LoadGameStart()
    {
		for (int i = 0; i < Global.currentSaveData.mailArr.Length; i++)
		{
			MailData md = Global.currentSaveData.mailArr[i];
			Mail newMail = new Mail();
			newMail.type = (Mail.Type)md.mailType;
			if (newMail.type == Mail.Type.Letter | newMail.type == Mail.Type.StatusReport | newMail.type == Mail.Type.Magazine)
			{
				newMail.haveRead = md.haveRead;
				newMail.haveBeenTrashed = md.haveBeenTrashed;
				newMail.fromString = md.fromString;
				newMail.titleString = md.titleString;
				newMail.dateString = md.dateString;
				newMail.mainString = md.mainString;
				newMail.secondaryString = md.secondaryString;
				newMail.intAmount = md.intAmount;

				if (newMail.type == Mail.Type.Magazine)
				{
					// The magazine picture is looked up by the saved magazine index and volume
					// index rather than stored in the save data.
					newMail.img = Global.magazineController.m.mags[md.magazine].magImg[md.magVol];
					newMail.magazine = md.magazine;
					newMail.magVol = md.magVol;
				}
				AddMail(newMail);

			}

			if (newMail.type == Mail.Type.Emergency)
			{
				newMail.haveRead = md.haveRead;
				newMail.haveBeenTrashed = md.haveBeenTrashed;
				newMail.fromString = md.fromString;
				newMail.titleString = md.titleString;
				newMail.dateString = md.dateString;
				newMail.mainString = md.mainString;
				newMail.secondaryString = md.secondaryString;
				newMail.intAmount = md.intAmount;
				newMail.emergency = md.emergency;
				AddMail(newMail);
			}
			if (newMail.type == Mail.Type.EndOfRound) {
				newMail.haveRead = md.haveRead;
				newMail.haveBeenTrashed = md.haveBeenTrashed;
				newMail.fromString = md.fromString;
				newMail.titleString = md.titleString;
				newMail.dateString = md.dateString;
				newMail.mainString = md.mainString;
				newMail.secondaryString = md.secondaryString;
				newMail.intAmount = md.intAmount;
				AddMail(newMail);
			}

			if (newMail.type == Mail.Type.StraightScam | newMail.type == Mail.Type.VIPVisit | newMail.type == Mail.Type.ProbailityScam | newMail.type == Mail.Type.RewardScam | newMail.type == Mail.Type.InspectionResults)
			{
				newMail.haveRead = md.haveRead;
				newMail.haveBeenTrashed = md.haveBeenTrashed;
				newMail.fromString = md.fromString;
				newMail.titleString = md.titleString;
				newMail.dateString = md.dateString;
				newMail.mainString = md.mainString;
				newMail.secondaryString = md.secondaryString;
				newMail.yesString = md.yesString;
				newMail.noString = md.noString;
				newMail.intAmount = md.intAmount;
				newMail.scam = md.scam;
				AddMail(newMail);
			}

			if (newMail.type == Mail.Type.Recipe)
			{
				newMail.haveRead = md.haveRead;
				newMail.haveBeenTrashed = md.haveBeenTrashed;
				newMail.fromString = md.fromString;
				newMail.titleString = md.titleString;
				newMail.dateString = md.dateString;
				newMail.mainString = md.mainString;
				newMail.rRecipe = md.rRecipe;
				newMail.rLetterType = md.rLetterType;
				newMail.rLevel = md.rLevel;
				AddMail(newMail);
			}
			// AddMail stamps every mail with the current date, so this reassignment after the
			// branches restores the saved date on the same object that now sits in mailList.
			newMail.dateString = md.dateString;

		}

		RefreshIconNum();
	}

	/// <summary>
	/// Queues a mail to arrive later; the delay runs on scaled time, so it does not advance while
	/// Time.timeScale is 0.
	/// </summary>
	public void AddMailDelayed(Mail _new, float _time)
    {
		StartCoroutine(AddMailDelayedCo(_new, _time));
    }

	public IEnumerator AddMailDelayedCo(Mail _new, float _time)
    {
		// Waits one frame before the timed wait begins, so even a zero delay adds the mail on a
		// later frame.
		yield return null;
		yield return new WaitForSeconds(_time);
		AddMail(_new);
	}

	/// <summary>
	/// Adds a new mail, or folds a status report into the existing one, then updates the badge, the
	/// visible list, the new-mail animation and the sound.
	/// </summary>
	public void AddMail(Mail _new)
	{
		// Every incoming mail is stamped with the current in-game date, overwriting any date it
		// carried.
		_new.dateString = Global.date._exactDate.tipText;
		if (_new.type == Mail.Type.StatusReport)
		{
			bool foundPrevious = false;
			Mail prevMail = null;

			// Only the first untrashed status report is merged into; the loop breaks right after
			// it, so at most one report is kept live.
			for (int i = 0; i < mailList.Count; i++)
			{
				if (mailList[i].type == Mail.Type.StatusReport && !mailList[i].haveBeenTrashed)
				{
					foundPrevious = true;
					prevMail = mailList[i];	
					mailList[i].dateString = _new.dateString;
					mailList[i].haveRead = false;
					string oldTitle = mailList[i].titleString;
					string oldMain = mailList[i].mainString;
					mailList[i].titleString = _new.titleString;
					// Puts the new report on top, followed by the old title in bold and the old
					// body. Example: a 650-character merged body exceeds 600 and is cut to its
					// first 500 characters.
					mailList[i].mainString = _new.mainString + "\n\n<b>" + oldTitle + "\n</b>" + oldMain;
					if (mailList[i].mainString.Length > 600)
                    {
						mailList[i].mainString = mailList[i].mainString.Substring(0, 500);
                    }
				}

				if (foundPrevious)
                {
					break;
                }
			}

			if (!foundPrevious)
			{
				mailList.Add(_new);
			}
			else if (foundPrevious)
			{
				// If the merged report is the one open on screen, its card texts are updated now,
				// because ApplyMail only runs on selection.
				if (currentSelectedMail == prevMail)
				{
					// Uses the same type-minus-one indexing into cgType as ApplyMail.
					Mail_StatusReport msr = cgType[(int)Mail.Type.StatusReport - 1].GetComponent<Mail_StatusReport>();
					msr.titleText.text = currentSelectedMail.titleString;
					msr.dateText.text = currentSelectedMail.dateString;
					msr.fromText.text = currentSelectedMail.fromString;
					msr.contentText.text = currentSelectedMail.mainString;
				}

			}

			RefreshIconNum();
		}

		else if (_new.type != Mail.Type.StatusReport)
		{
			mailList.Add(_new);
			RefreshIconNum();
		}

		// The list is rebuilt only while the mailbox panel is more than half visible; otherwise it
		// is rebuilt when ShowPanel is called.
		if (Global.panel.panels[(int)UIPanelController.Panel.House_Mailbox].alpha > 0.5f)
			RefreshList();

		// Magazines never trigger the new-mail animation or sound, and the animation waits until
		// the animator is initialized.
		if (mailCircle.isInitialized && _new.type != Mail.Type.Magazine)
			mailCircle.SetTrigger("NewMail");

		// Throttles the sound: mails arriving within 1.2 seconds of realtime after the last sound
		// stay silent.
		if(_new.type != Mail.Type.Magazine && Time.realtimeSinceStartup - lastMailSound > 1.2f)
        {
			Global.uiSound.PlayNewMail();
			lastMailSound = Time.realtimeSinceStartup;
        }
	}

	/// <summary>
	/// Values other than 0 or 1 still set currentPanel but leave the title unchanged, and
	/// RefreshList then shows nothing new.
	/// </summary>
	public void SetArchiveOrMail(int _num)
	{
		currentPanel = _num;

		if (_num == 0)
			panelTitle.text = "MAILBOX";
		else if (_num == 1)
			panelTitle.text = "MAGAZINE ARCHIVE";
	}

	public void ShowPanel()
    {

		RefreshList();
    }

	/// <summary>
	/// The badge counts unread non-magazine mails; it is hidden when the list is empty or every
	/// such mail has been read.
	/// </summary>
	void RefreshIconNum()
	{
		if (mailList.Count == 0)
		{
			iconObj.SetActive(false);
		}
		else if (mailList.Count > 0)
		{
			int mailAmount = 0;

			for (int i = 0; i < mailList.Count; i++)
			{
				if (mailList[i].haveRead == false && mailList[i].type != Mail.Type.Magazine)
				{
					mailAmount++;
				}
			}


			if (mailAmount == 0)
			{
				iconObj.SetActive(false);
			}

			else if (mailAmount > 0)
			{
				if (iconObj.activeSelf == false)
					iconObj.SetActive(true);
				iconText.text = mailAmount.ToString();
			}
		}
	}

	/// <summary>
	/// Matches the number of bars to the mails of the current panel, then assigns mails to bars in
	/// list order.
	/// </summary>
	void RefreshList()
	{

		if (currentPanel == 0)
		{
			int mails = 0;

			for (int i = 0; i < mailList.Count; i++)
			{
				if (mailList[i].type != Mail.Type.Magazine)
					mails++;
			}



			// Surplus bars are destroyed from the front of the list. Example: 5 bars and 3 mails
			// removes the first 2 bars, leaving 3.
			if (mails < mailBarList.Count)
			{
				int replicas = (mailBarList.Count - mails);
				for (int i = 0; i < replicas; i++)
				{
					GameObject go = mailBarList[0].gameObject;
					mailBarList.RemoveAt(0);
					Destroy(go);

				}
			}

			else if (mails > mailBarList.Count)
			{
				int counter = mails - mailBarList.Count;
				for (int i = 0; i < counter; i++)
				{
					GameObject newBar = Instantiate(mailbarObj, Vector3.zero, Quaternion.identity, mailbarRoot);
					mailBarList.Add(newBar.GetComponent<MailBar>());
				}
			}


			int currentMail = 0;

			for (int i = 0; i < mailList.Count; i++)
			{
				if (mailList[i].type != Mail.Type.Magazine)
				{
					// currentMail counts only matching mails, so bar indices stay contiguous even
					// though mailList mixes both groups.
					mailBarList[currentMail].SetMail(mailList[i]);
					currentMail++;
				}
			}


			// A magazine left open while switching to the mailbox has its card parked off screen
			// and the selection cleared, so the card never shows mail from the other panel.
			if (currentSelectedMail != null && currentSelectedMail.type == Mail.Type.Magazine)
			{
				cgType[currentCG].interactable = false;
				RectTransform rt = cgType[currentCG].GetComponent<RectTransform>();
				rt.anchoredPosition = leftPos;
				currentCG = -1;
				currentSelectedMail = null;
			}


		}
		else if (currentPanel == 1)
		{
			int mails = 0;

			for (int i = 0; i < mailList.Count; i++)
			{
				if (mailList[i].type == Mail.Type.Magazine)
					mails++;
			}


			if (mails < mailBarList.Count)
			{
				int replicas = (mailBarList.Count - mails);
				for (int i = 0; i < replicas; i++)
				{
					GameObject go = mailBarList[0].gameObject;
					mailBarList.RemoveAt(0);
					Destroy(go);

				}
			}

			else if (mails > mailBarList.Count)
			{
				int counter = mails - mailBarList.Count;
				for (int i = 0; i < counter; i++)
				{
					GameObject newBar = Instantiate(mailbarObj, Vector3.zero, Quaternion.identity, mailbarRoot);
					mailBarList.Add(newBar.GetComponent<MailBar>());
				}
			}

			int currentMail = 0;

			for (int i = 0; i < mailList.Count; i++)
			{
				if (mailList[i].type == Mail.Type.Magazine)
				{
					mailBarList[currentMail].SetMail(mailList[i]);
					currentMail++;
				}
			}

			// Mirror of the mailbox case: a non-magazine mail left open while viewing the archive
			// is deselected and its card parked.
			if (currentSelectedMail != null && currentSelectedMail.type != Mail.Type.Magazine)
			{
				cgType[currentCG].interactable = false;
				RectTransform rt = cgType[currentCG].GetComponent<RectTransform>();
				rt.anchoredPosition = leftPos;
				currentCG = -1;
				currentSelectedMail = null;
			}
		}
	}

	/// <summary>
	/// Selecting the mail that is already shown does nothing, and any selection during a transition
	/// is dropped.
	/// </summary>
	public void ShowMail(Mail _showMail)
	{

		if (!busy)
		{

			if(currentSelectedMail == null)
            {
				// currentSelectedMail is set before the coroutine starts, because ApplyMail reads
				// it to fill the card.
				currentSelectedMail = _showMail;
				StartCoroutine("SlideCo", _showMail);
			}

			else if (currentSelectedMail != null && currentSelectedMail != _showMail)
			{
				currentSelectedMail = _showMail;

				StartCoroutine("SlideCo", _showMail);
			}
		}
	}

	/// <summary>
	/// Fills the card for currentSelectedMail's type with its texts and type-specific values; types
	/// with no case leave every card unchanged.
	/// </summary>
	void ApplyMail()
	{


		switch (currentSelectedMail.type)
		{
			case Mail.Type.StaffRaise:

				Mail_StaffRaise staffRaise = cgType[(int)Mail.Type.StaffRaise - 1].GetComponent<Mail_StaffRaise>();
				staffRaise.titleText.text = currentSelectedMail.titleString;
				staffRaise.fromText.text = currentSelectedMail.fromString;
				staffRaise.dateText.text = currentSelectedMail.dateString;
				staffRaise.contentText.text = currentSelectedMail.mainString;
				// Ability is shown as a fraction of 500. Example: aAbility 250 fills the bar to
				// 0.5.
				staffRaise.abilityBar.fillAmount = (float)currentSelectedMail.targetAI.aAbility / 500f;
				staffRaise.wageText.text = currentSelectedMail.targetAI.aWage.ToString();
				staffRaise.raiseText.text = currentSelectedMail.intAmount.ToString();
				// Shows the wage after the raise. Example: wage 100 with intAmount 20 shows 120.
				staffRaise.newWageText.text = (currentSelectedMail.targetAI.aWage + currentSelectedMail.intAmount).ToString();
				staffRaise.StartCamFollow(currentSelectedMail.targetAI);
				staffRaise.mail = currentSelectedMail;
				break;

			case Mail.Type.AgentOffer:

				Mail_AgentOffer agentOffer = cgType[(int)Mail.Type.AgentOffer - 1].GetComponent<Mail_AgentOffer>();
				agentOffer.titleText.text = currentSelectedMail.titleString;
				agentOffer.fromText.text = currentSelectedMail.fromString;
				agentOffer.dateText.text = currentSelectedMail.dateString;
				agentOffer.contentText.text = currentSelectedMail.mainString;
				// Formats the room as vertical by horizontal size, e.g. "4 x 5 = 20 Units" when
				// roomSize is 20.
				agentOffer.roomSizeText.text = currentSelectedMail.targetRoom.roomVert.ToString() + " x " + currentSelectedMail.targetRoom.roomHori.ToString() + " = " + currentSelectedMail.targetRoom.roomSize.ToString() + " Units";
				agentOffer.ShowRoom(currentSelectedMail.targetRoom);
				break;

			case Mail.Type.VIPVisit:
				Mail_VipVisit vipVisit = cgType[(int)Mail.Type.VIPVisit - 1].GetComponent<Mail_VipVisit>();
				vipVisit.titleText.text = currentSelectedMail.titleString;
				vipVisit.fromText.text = currentSelectedMail.fromString;
				vipVisit.dateText.text = currentSelectedMail.dateString;
				vipVisit.contentText.text = currentSelectedMail.mainString;
				break;

			case Mail.Type.EndOfRound:
				Mail_EndOfRound eor = cgType[(int)Mail.Type.EndOfRound - 1].GetComponent<Mail_EndOfRound>();
				eor.titleText.text = currentSelectedMail.titleString;
				eor.dateText.text = currentSelectedMail.dateString;
				eor.contentText.text = currentSelectedMail.mainString;
				eor.fromText.text = currentSelectedMail.fromString;
				break;

			case Mail.Type.Letter:

				Mail_Letter letter = cgType[(int)Mail.Type.Letter - 1].GetComponent<Mail_Letter>();
				letter.titleText.text = currentSelectedMail.titleString;
				letter.dateText.text = currentSelectedMail.dateString;
				letter.contentText.text = currentSelectedMail.mainString;
				letter.fromText.text = currentSelectedMail.fromString;
				break;

			case Mail.Type.StatusReport:

				Mail_StatusReport statusReport = cgType[(int)Mail.Type.StatusReport - 1].GetComponent<Mail_StatusReport>();
				statusReport.titleText.text = currentSelectedMail.titleString;
				statusReport.dateText.text = currentSelectedMail.dateString;
				statusReport.fromText.text = currentSelectedMail.fromString;
				statusReport.contentText.text = currentSelectedMail.mainString;

				break;

			case Mail.Type.Emergency:

				Mail_Emergency emergency = cgType[(int)Mail.Type.Emergency - 1].GetComponent<Mail_Emergency>();
				emergency.titleText.text = currentSelectedMail.titleString;
				emergency.dateText.text = currentSelectedMail.dateString;
				emergency.fromText.text = currentSelectedMail.fromString;
				emergency.contentText.text = currentSelectedMail.mainString;
				emergency.emergency = currentSelectedMail.emergency;
				break;


			case Mail.Type.Magazine:

				Mail_Magazine magazine = cgType[(int)Mail.Type.Magazine - 1].GetComponent<Mail_Magazine>();
				magazine.titleText.text = currentSelectedMail.titleString;
				magazine.dateText.text = currentSelectedMail.dateString;
				magazine.fromText.text = currentSelectedMail.fromString;
				magazine.contentText.text = currentSelectedMail.mainString;
				magazine.currentMag = currentSelectedMail.magazine;
				magazine.magImg.sprite = currentSelectedMail.img;

				break;

			case Mail.Type.StraightScam:
				Mail_StraightScam ss = cgType[(int)Mail.Type.StraightScam - 1].GetComponent<Mail_StraightScam>();
				ss.titleText.text = currentSelectedMail.titleString;
				ss.dateText.text = currentSelectedMail.dateString;
				ss.fromText.text = currentSelectedMail.fromString;
				ss.contentText.text = currentSelectedMail.mainString;
				ss.buttonText.text = currentSelectedMail.secondaryString;
				ss.scamRef = currentSelectedMail.scam;

				break;

			case Mail.Type.ProbailityScam:
				Mail_ProbabilityScam ps = cgType[(int)Mail.Type.ProbailityScam - 1].GetComponent<Mail_ProbabilityScam>();
				ps.titleText.text = currentSelectedMail.titleString;
				ps.dateText.text = currentSelectedMail.dateString;
				ps.fromText.text = currentSelectedMail.fromString;
				ps.contentText.text = currentSelectedMail.mainString;

				break;

			case Mail.Type.Invasion:
				Mail_Invader invad = cgType[(int)Mail.Type.Invasion - 1].GetComponent<Mail_Invader>();
				invad.titleText.text = currentSelectedMail.titleString;
				invad.dateText.text = currentSelectedMail.dateString;
				invad.fromText.text = currentSelectedMail.fromString;
				invad.contentText.text = currentSelectedMail.mainString;
				// Provoking adds 15 points to the base chance. Example: intAmount 30 shows 45%
				// here and 30% on the reject button.
				invad.btnProvokeText.text = "*" + (currentSelectedMail.intAmount + 15).ToString() + "% chance to scare invaders off.";
				invad.btnRejectText.text = currentSelectedMail.intAmount.ToString() + "% chance to scare invaders off.";
				break;

			case Mail.Type.RewardScam:

				Mail_RewardScam mrs = cgType[(int)Mail.Type.RewardScam - 1].GetComponent<Mail_RewardScam>();
				mrs.titleText.text = currentSelectedMail.titleString;
				mrs.dateText.text = currentSelectedMail.dateString;
				mrs.fromText.text = currentSelectedMail.fromString;
				mrs.contentText.text = currentSelectedMail.mainString;
				mrs.yesButtonText.text = currentSelectedMail.yesString;
				mrs.noButtonText.text = currentSelectedMail.noString;
				break;

			case Mail.Type.InspectionResults:

				Mail_InspectionResult ir = cgType[(int)Mail.Type.InspectionResults - 1].GetComponent<Mail_InspectionResult>();

				ir.titleText.text = currentSelectedMail.titleString;
				ir.dateText.text = currentSelectedMail.dateString;
				ir.contentText.text = currentSelectedMail.mainString;
				ir.resultText.text = currentSelectedMail.secondaryString;
				ir.fromText.text = currentSelectedMail.fromString;
				// Inspection score is shown with one decimal place, e.g. 7.25 prints as "7.3" or
				// "7.2" depending on rounding.
				ir.scoreText.text = currentSelectedMail.floatAmount.ToString("0.0");
				break;


			case Mail.Type.Recipe:

				Mail_Recipe rcp = cgType[(int)Mail.Type.Recipe - 1].GetComponent<Mail_Recipe>();

				rcp.titleText.text = currentSelectedMail.titleString;
				rcp.dateText.text = currentSelectedMail.dateString;
				rcp.contentText.text = currentSelectedMail.mainString;
				rcp.fromText.text = currentSelectedMail.fromString;

				// rLetterType 0 hides both recipe sections, 1 shows the new-recipe section and 2
				// the improvement section.
				if (currentSelectedMail.rLetterType == 0)
				{
					rcp.impRoot.SetActive(false);
					rcp.newRoot.SetActive(false);

				}

				if(currentSelectedMail.rLetterType == 1)
                {
					rcp.impRoot.SetActive(false);
					rcp.newRoot.SetActive(true);
					rcp.recipeIcon.sprite = Global.research.foodHD[currentSelectedMail.rRecipe];
					rcp.nameText.text = Global.research.recipes[currentSelectedMail.rRecipe].rName;
				}

				if(currentSelectedMail.rLetterType == 2)
                {
					rcp.impRoot.SetActive(true);
					rcp.newRoot.SetActive(false);
					rcp.impRecipeIcon[0].sprite = Global.research.foodHD[currentSelectedMail.rRecipe];
					rcp.impRecipeIcon[1].sprite = Global.research.foodHD[currentSelectedMail.rRecipe];
					rcp.impNameText.text = Global.research.recipes[currentSelectedMail.rRecipe].rName;
					// The improvement shows the previous and the new level. Example: rLevel 3
					// shows "Level 2" and "Level 3".
					rcp.levelText[0].text = "Level " + (currentSelectedMail.rLevel - 1).ToString();
					rcp.levelText[1].text = "Level " + currentSelectedMail.rLevel.ToString();
				}


				break;
		}
	}

	/// <summary>
	/// Marks the mail read, swaps the visible card for the card of the mail's type and sets busy
	/// for the whole transition; all timing uses unscaled time, so it also plays while
	/// Time.timeScale is 0.
	/// </summary>
	public IEnumerator SlideCo(Mail _mail)
	{
		busy = true;
		_mail.haveRead = true;
		RefreshList();
		// The badge is refreshed one frame after the list so it counts this mail as read.
		yield return null;

		RefreshIconNum();

		if (currentCG != -1)
		{
			Global.uiSound.PlayReadMail();
			cgType[currentCG].interactable = false;
			RectTransform rt = cgType[currentCG].GetComponent<RectTransform>();

			// Slides the old card to the right over roughly a quarter second (4 times unscaled
			// delta per frame).
			for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime * 4f)
			{
				rt.anchoredPosition = Vector2.Lerp(Vector2.zero, rightPos, i);
				yield return null;
			}

			rt.anchoredPosition = rightPos;
			// Resets the scale left over from the slide-in press effect before the card is parked
			// at leftPos.
			rt.transform.localScale = Vector3.one;
			yield return null;
			rt.anchoredPosition = leftPos;
		}

		// The card at index 0 uses a spot camera, which is stopped when that card is replaced.
		if(currentCG == 0)
        {
			Global.spotCamController.KillSpotCam();
        }

		yield return new WaitForSecondsRealtime(0.2f);

		// Fills the new card while it is still off screen, so its content is ready before it
		// slides in.
		ApplyMail();
		yield return null;
		Global.uiSound.PlayNextMail();

		// currentCG switches to the new card only after the old one has left, since the block
		// above uses it for the old card.
		currentCG = (int)_mail.type - 1;
		RectTransform rect = cgType[currentCG].GetComponent<RectTransform>();
		Vector3 adjV = Vector3.one;

		for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime * 3f)
		{
			rect.anchoredPosition = Vector2.Lerp(leftPos, Vector2.zero, slideCurve.Evaluate(i));
			// LerpUnclamped lets the press curve push the scale below 0.9 or above 1 if the curve
			// leaves the 0 to 1 range.
			adjV = Vector3.one * Mathf.LerpUnclamped(0.9f, 1f, horizontalPressCurve.Evaluate(i));
			rect.transform.localScale = adjV;

			yield return null;
		}

		rect.anchoredPosition = Vector2.zero;
		// The card becomes interactable and busy is cleared only once the slide has finished.
		cgType[currentCG].interactable = true;
		busy = false;

	}

	/// <summary>
	/// Drops the shown card to the bottom over about a quarter second, then removes the selected
	/// mail and clears the selection; it needs currentCG to point at a visible card.
	/// </summary>
	public IEnumerator DeleteMailCo()
	{
		busy = true;
		yield return null;
		Global.uiSound.PlayTrashMail();
		cgType[currentCG].interactable = false;
		

		RectTransform rt = cgType[currentCG].GetComponent<RectTransform>();

		for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime * 4f)
		{
			rt.anchoredPosition = Vector2.Lerp(Vector2.zero, botPos, i);
			yield return null;
		}

		rt.anchoredPosition = leftPos;
		// The mail is removed only after the animation, so the card keeps showing it while it
		// moves away.
		mailList.Remove(currentSelectedMail);
		currentCG = -1;
		currentSelectedMail = null;

		yield return null;
		RefreshList();
		yield return null;

		busy = false;
		RefreshIconNum();
	}

	/// <summary>
	/// Deleting the selected mail is handed to TrashCurrentMail for the animated removal; any other
	/// mail is removed directly without moving a card.
	/// </summary>
	public IEnumerator DeleteThisMailCo(Mail _toDelete)
	{
		if(_toDelete == currentSelectedMail)
        {
			TrashCurrentMail();
        }

		else if (_toDelete != currentSelectedMail)
		{

			busy = true;
			yield return null;
			Global.uiSound.PlayTrashMail();
			mailList.Remove(_toDelete);
			yield return null;

			RefreshList();
			yield return null;

			busy = false;
		}

		// In the selected case this runs before DeleteMailCo has removed the mail; DeleteMailCo
		// refreshes the badge again when it finishes.
		RefreshIconNum();
	}

	void HideAllPanels()
	{
		for (int i = 0; i < cgType.Length; i++)
		{
			cgType[i].GetComponent<RectTransform>().anchoredPosition = leftPos;
			cgType[i].interactable = false;

		}
	}

	/// <summary>
	/// Trashing a VIP visit also refuses the visit through Global.thirdParty before the mail is
	/// deleted.
	/// </summary>
	public void TrashThisMail(Mail _toDelete)
    {
		if (_toDelete.type == Mail.Type.VIPVisit)
		{
			Global.thirdParty.RefuseVisit();
		}

		if (_toDelete.type == Mail.Type.StaffRaise)
		{
		}

		StartCoroutine("DeleteThisMailCo", _toDelete);

	}

	/// <summary>
	/// Does nothing when no mail is selected, since DeleteMailCo indexes cgType with currentCG.
	/// </summary>
	public void TrashCurrentMail()
	{
		if (currentSelectedMail != null)
		{

			StartCoroutine("DeleteMailCo");
		}

	
	}

	/// <summary>
	/// Unlike TrashThisMail, a mail that is not selected is removed at once, with no sound, no busy
	/// flag and no badge update.
	/// </summary>
	public void TrashMail(Mail _mail)
    {
		if(currentSelectedMail == _mail)
        {
			TrashCurrentMail();

		}

		else if(currentSelectedMail != _mail)
        {
			mailList.Remove(_mail);
			RefreshList();
        }
		

    }



   






}
