/*
 * Tracks a reception desk's posted receptionist, current guest and readiness, and keeps
 * Global.deskDirector's list of available desks in step. SetReady adds the desk's Item to that
 * list and lights the glow. LeavePost removes the Item, passes it to AddItem and clears the post.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReceptionDesk : MonoBehaviour
{
	public Transform standPoint;
	public AI_receptionist posted;
	public Transform guestStandPoint;
	public AIController currentGuest;
	public bool ready;
	public bool wantsToLeavePost;
	public GameObject glowObj;
	public bool relocating;
	
	public void HaveClient()
	{
		
	}
	
	public void DoneWithCurrentClient()
	{
		// The desk becomes ready again only if a receptionist is still posted and not leaving; the
		// guest is cleared either way.
		if(posted != null && !wantsToLeavePost)
			SetReady();
		currentGuest = null;
	}
	
	public void Post(AI_receptionist _rep)
	{
		posted = _rep;
	}
	
	public void SetReady()
	{
		ready = true;
		glowObj.SetActive(ready);
		Global.deskDirector.io_receptionDeskAvail.Add(GetComponent<Item>());
	}
	
	public void LeavePost()
	{
		ready = false;
		glowObj.SetActive(ready);
		if(Global.deskDirector.io_receptionDeskAvail.Contains(GetComponent<Item>()))
			Global.deskDirector.io_receptionDeskAvail.Remove(GetComponent<Item>());
		Global.deskDirector.AddItem(GetComponent<Item>());
		posted = null;
	}
}
