/*
 * Inbox row for one Mail. SetMail fills the title and unread marker and shows the delete button
 * for every type except EndOfRound. Hovering starts a sideways title scroll that runs until the
 * pointer leaves; clicking opens the mail through the mail controller, and the delete button asks
 * it to trash the mail.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MailBar : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IEventSystemHandler
{
	public Text titleText;

	public Image haveReadImg;

	private Mail mail;

	public Image deleteBtn;

	/// <summary>
	/// Local copy of the trashed flag, so a second delete click on this row does nothing.
	/// </summary>
	private bool trashed;

	public void SetMail(Mail _incoming)
	{
		trashed = _incoming.haveBeenTrashed;
		mail = _incoming;
		titleText.text = mail.titleString;
		haveReadImg.enabled = !mail.haveRead;
		if (mail.type == Mail.Type.EndOfRound)
		{
			deleteBtn.gameObject.SetActive(false);
		}
		else
		{
			deleteBtn.gameObject.SetActive(true);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// Ends SlideCo's endless loop and snaps the title back; without this it would keep
		// scrolling after the pointer leaves.
		StopAllCoroutines();
		titleText.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		StartCoroutine("SlideCo");
	}

	public IEnumerator SlideCo()
	{
		yield return null;
		// Hover delay before scrolling starts, timed in real seconds so a timeScale of 0 does not
		// stall it.
		yield return new WaitForSecondsRealtime(0.4f);
        RectTransform rt = titleText.GetComponent<RectTransform>();
		yield return null;
		while (true)
		{
            // Moves left 20 units per unscaled second; once it has travelled a full width it jumps
            // back to zero, so a 200-wide title loops every 10 seconds.
            rt.anchoredPosition -= new Vector2(Time.unscaledDeltaTime * 20f, 0f);
			yield return null;
			if (rt.anchoredPosition.x <= -rt.sizeDelta.x)
			{
				titleText.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			}
		}
	}

	public void ClickBar()
	{
		if (mail != null)
		{
			Global.mailController.ShowMail(mail);
		}
	}

	public void DeleteMailThroughBar()
	{
		// Nothing happens while the controller is busy.
		if (!trashed && !Global.mailController.busy)
		{
			trashed = true;
			Global.mailController.TrashThisMail(mail);
		}
	}
}
