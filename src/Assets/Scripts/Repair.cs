/*
 * Keeps a first-in, first-out queue of RepairControllers. AddRepairJob accepts only broken items
 * that are not yet queued or assigned. GetRepairJob pops the head of the queue and assigns it to
 * the AI that asked. ItemReplacedCheckIfQueuedForRepair removes a replaced item from the queue.
 */
using System.Collections.Generic;
using UnityEngine;

public class Repair : MonoBehaviour
{
	public GameObject damageFXObj;
	public List<RepairController> repairList = new List<RepairController>();
	
	void Awake()
	{
		Global.repair = this;
	}
	
	public RepairController GetRepairJob(AIController _incoming)
	{
		RepairController ret = null;
		if(repairList.Count > 0) {
			if(repairList[0] != null)
				ret = repairList[0];
			
			// The head is removed even when it is a destroyed null entry; the caller then gets
			// null and nothing is assigned.
			repairList.RemoveAt(0);
		}
		
		if(ret != null)
			ret.assigned = _incoming;
		
		return ret;
	}
	
	public void AddRepairJob(RepairController _rc)
	{
	    if(_rc.GetComponent<Item>().itemState != Item.State.Broken) {
	        Debug.Log("Tried to add non broken item to repair queue, not adding.", _rc.gameObject);
	        return;
	    }
		if(!repairList.Contains(_rc))
		{
			if (_rc.assigned == null)
			{
				repairList.Add(_rc);
			}
			else if (_rc.assigned != null)
			{
				Debug.Log("Tried to add already assigned item to repair queue, not adding.", _rc.gameObject);
			}
		}
	}
	
	public void ItemReplacedCheckIfQueuedForRepair(RepairController _item)
	{
		if(repairList.Contains(_item))
		{
			Debug.Log("Item was queued for repairs, removed from queue");
			repairList.Remove(_item);	
		}
	}
}
