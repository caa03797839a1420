/*
 * Runs relocate mode. RelocateCo marks every placed item and room box as relocatable, switches the
 * UI camera to the door mask, and waits until SelectRelocateItem or SelectRelocateRoom sets a
 * target or right-click cancels. It then turns the marks off and restores the mask and cursor. A
 * chosen item goes to Global.itemPlacer and a chosen room to Global.blueprint. Finally the
 * selection is cleared and the four-bar panel is reactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Relocate : MonoBehaviour
{
	/// <summary>
	/// Set by ClickRelocate and cleared at the end of RelocateCo; KeyboardRelocate will not start a
	/// run while it is set.
	/// </summary>
	bool relocateCo;
	public bool isRelocating;
	Transform tobeRelocated;
	public Item tobeReItem;
	Room tobeReRoom;
	
	void Awake()
	{
		Global.relocate = this;
	}
	
	public void KeyboardRelocate()
	{
		if(!relocateCo)
		{
			Global.cursorAnimator.SetEditCursor();
			Global.panel.fourBar.interactable = false;
			Global.panel.fourBar.blocksRaycasts = false;
			Global.tooltip.HideTooltip();
			StartCoroutine("RelocateCo");
		}
	}
	
	public void ClickRelocate()
	{	
		relocateCo = true;
		Global.cursorAnimator.SetEditCursor();
		Global.panel.fourBar.interactable = false;
		Global.panel.fourBar.blocksRaycasts = false;
		Global.tooltip.HideTooltip();
		StartCoroutine("RelocateCo");
	}
	
	public IEnumerator RelocateCo()
	{
		// Items are cached in an array so that exactly the items marked here are unmarked later.
		Item[] item = new Item[Global.itemPlacer.itemRoot.childCount];
		int i = 0;
		foreach(Transform t in Global.itemPlacer.itemRoot)
		{
			item[i] = t.GetComponent<Item>();
			item[i].SetRelocateOn();
			i++;
		}
		
		foreach(Transform t in Global.zone.roomRoot)
		{
			t.GetComponent<Room>().roomBox.SetRelocateOn();
		}
		
		isRelocating = true;
		Global.zone.uiCam.cullingMask = Global.zone.uiDoorMask;
		while(tobeRelocated == null)
		{
			// Right-click cancels with nothing selected, and the cleanup below still runs.
			if(Input.GetButtonDown("Fire2"))
			{
				isRelocating = false;
				break;
			}
			yield return null;
		}
	
		Global.zone.uiCam.cullingMask = Global.zone.uiMask;
		for(int j = 0; j < item.Length; ++j) {
			item[j].SetRelocateOff();
		}
		yield return null;
		foreach(Transform t in Global.zone.roomRoot)
		{
			t.GetComponent<Room>().roomBox.SetRelocateOff();
		}
		
		// The panel is unblocked here only on cancel; ActivateFourBar below runs either way.
		if(tobeRelocated == null)
		{
			Global.panel.fourBar.interactable = true;
			Global.panel.fourBar.blocksRaycasts = true;
		}
		
		Global.cursorAnimator.SetIdleCursor();
		
		if(tobeReItem != null)
			Global.itemPlacer.RelocateItem(tobeReItem);
		if(tobeReRoom != null)
			Global.blueprint.RelocateRoom(tobeReRoom);
			
		// Clearing the selection fields lets the next run's wait loop start empty.
		tobeRelocated = null;
		tobeReItem = null;
		tobeReRoom = null;
		
		isRelocating = false;
		Global.panel.ActivateFourBar();
		
		relocateCo = false;
	}
	
	public void SelectRelocateItem(Item _incoming)
	{
		tobeRelocated = _incoming.transform;
		tobeReItem = _incoming;
	}
	
	public void SelectRelocateRoom(Room _incoming)
	{
		tobeRelocated = _incoming.transform;
		tobeReRoom = _incoming;
	}
}
