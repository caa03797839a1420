/*
 * Tracks the receptionist posted at this desk and whether it is ready. SetReady lights the glow
 * and lists the desk's Item as available in Global.deskDirector. LeavePost reverses this, hands
 * the Item back through AddItem, and clears the posting.
 */
using UnityEngine;

public class InfoDesk : MonoBehaviour{
	public AI_receptionist posted;
	public Transform[] guestPoint;
	public Transform standPoint;
	public bool ready;
	public GameObject glowObj;

	public void Post(AI_receptionist _rep){
		posted = _rep;
	}

	public void SetReady(){
		ready = true;
		glowObj.SetActive(ready);
		// There is no duplicate check, so a second call lists the Item again.
		Global.deskDirector.io_infoDeskAvail.Add(GetComponent<Item>());
	}

	public void LeavePost(){
		ready = false;
		glowObj.SetActive(ready);
		if(Global.deskDirector.io_infoDeskAvail.Contains(GetComponent<Item>()))
			Global.deskDirector.io_infoDeskAvail.Remove(GetComponent<Item>());
		Global.deskDirector.AddItem(GetComponent<Item>());
		posted = null;
	}
}
