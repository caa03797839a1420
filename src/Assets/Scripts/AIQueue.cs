/*
 * Keeps one first-come waiting line per guest activity (table, bar, study, gym, spa, restroom,
 * range, item shop, gambling den, guest room, shared room, reception desk) and admits one NPC at a
 * time to each. Every activity uses three members: a "last" slot holding the NPC currently
 * admitted, a list of waiting NPCs, and (all but shared room) a flag saying whether NPCs may queue
 * while nothing is available. An NPC calls the Add method to join, polls the Check method until it
 * returns true, then calls the Have method to free the slot for the next NPC. The public methods
 * differ only in which availability source they read and which want flag they reset; the shared
 * logic sits in the helper region. The instance registers itself as Global.aiQueue in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIQueue : MonoBehaviour {

	/// <summary>
	/// The NPC that won the table queue and has not yet confirmed with HaveTable; null means the
	/// next queued NPC may be admitted. The same pattern holds for every other last*AIC field
	/// below.
	/// </summary>
	public AIController lastTableAIC;
	/// <summary>
	/// Waiting NPCs in arrival order; only index 0 can be admitted by CheckQueue, and the admitted
	/// NPC is removed from the list when it moves into lastTableAIC.
	/// </summary>
	public List<AIController> tableQueue = new List<AIController>();
	/// <summary>
	/// When true, NPCs still queue even with no free table; when false they are turned away by
	/// clearing their want flag instead.
	/// </summary>
	public bool waitForTable = true;

	public AIController lastBarAIC;
	public List<AIController> barQueue = new List<AIController>();
	public bool waitForBar = true;

	public AIController lastStudyAIC;
	public List<AIController> studyQueue = new List<AIController>();
	public bool waitForStudy = true;

	public AIController lastGymAIC;
	public List<AIController> gymQueue = new List<AIController>();
	public bool waitForGym = true;

	public AIController lastSpaAIC;
	public List<AIController> spaQueue = new List<AIController>();
	public bool waitForSpa = true;

	public AIController lastRestroomAIC;
	public List<AIController> restroomQueue = new List<AIController>();
	public bool waitForRestroom = true;

	public AIController lastRangeAIC;
	public List<AIController> rangeQueue = new List<AIController>();
	public bool waitForRange = true;

	public AIController lastShopBuyAIC;
	public List<AIController> shopBuyQueue = new List<AIController>();
	public bool waitForShopBuy = true;

	public AIController lastGamblingDenAIC;
	public List<AIController> gamblingDenQueue = new List<AIController>();
	public bool waitForGamblingDen = true;

	public AIController lastGuestRoomAIC;
	public List<AIController> guestRoomQueue = new List<AIController>();
	public bool waitForGuestRoom = true;

	public AIController lastSharedRoomAIC;
	public List<AIController> sharedRoomQueue = new List<AIController>();

	public AIController lastReceptionDeskAIC;
	public List<AIController> receptionDeskQueue = new List<AIController>();
	public bool waitForReceptionDesk = true;

	void Awake()
	{
		// Other scripts reach this queue through Global.aiQueue, so it is set in Awake, before any
		// Start method could try to enqueue.
		Global.aiQueue = this;
	}

	public void TurnQueuedAI(List<AIController> _list)
	{

	}

	/// <summary>
	/// Availability here is judged by the count of io_tableAvail entries; either with a free table
	/// or with waitForTable set, the NPC is appended, and only the no-table, no-wait case rejects
	/// it.
	/// </summary>
	public void AddTableQueue(AIController _aic)
	{
		bool tableAvail = false;
		if (Global.deskDirector.io_tableAvail.Count > 0) tableAvail = true;

		if (tableAvail)
		{
			AddToQueue("Table", lastTableAIC, tableQueue, _aic);
		}
		else if (!tableAvail)
		{
			if (waitForTable)
			{
				AddToQueue("Table", lastTableAIC, tableQueue, _aic);
			}
			else if (!waitForTable)
			{
				// Turning the NPC away is done by clearing its wish rather than queuing it, so it
				// is not added to any list.
				_aic.wantsFood = false;
			}
		}
	}

	public bool CheckTableQueue(AIController _aic)
	{
		// A Count can never be negative, so the two branches cover every case; with zero tables
		// the admitted NPC is demoted back into the queue.
		int tableAvail = Global.deskDirector.io_tableAvail.Count;
		if (tableAvail > 0)
		{
			return CheckQueue("Table", ref lastTableAIC, tableQueue, _aic);
		}
		else if (tableAvail == 0)
		{
			CleanUpQueue(ref lastTableAIC, tableQueue, _aic);
		}

		return false;
	}

	public void HaveTable(AIController _aic)
	{
		// The four-argument HaveQueue overload is used, which stays silent if nothing was
		// admitted.
		HaveQueue("Last Table", ref lastTableAIC, _aic, tableQueue);
	}

	public void AddBarQueue(AIController _aic)
	{
		bool barAvail = false;
		if (Global.deskDirector.io_barAvail.Count > 0) barAvail = true;

		if (barAvail)
		{
			AddToQueue("Bar", lastBarAIC, barQueue, _aic);
		}
		else if (!barAvail)
		{
			if (waitForBar)
			{
				AddToQueue("Bar", lastBarAIC, barQueue, _aic);
			}
			else if (!waitForBar)
			{
				_aic.wantsDrink = false;
			}
		}
	}

	public bool CheckBarQueue(AIController _aic)
	{
		// The check counts io_barSeats, while AddBarQueue counts io_barAvail, so joining and being
		// admitted can depend on different collections.
		int barAvail = Global.deskDirector.io_barSeats.Count;
		if (barAvail > 0)
		{
			return CheckQueue("Bar", ref lastBarAIC, barQueue, _aic);
		}
		else if (barAvail == 0)
		{
			CleanUpQueue(ref lastBarAIC, barQueue, _aic);
		}

		return false;
	}

	public void HaveBar(AIController _aic)
	{
		HaveQueue("Last Bar", ref lastBarAIC, _aic, barQueue);
	}

	public void AddStudyQueue(AIController _aic)
	{
		bool studyAvail = false;
		// Joining depends on a Study room existing via FindRoom, whereas admission in
		// CheckStudyQueue depends on the as_Desk count.
		if (Global.objectNavigation.FindRoom(Room.RoomType.Study)) studyAvail = true;

		if (studyAvail)
		{
			// The name string is not read by AddToQueue, so the label passed here has no effect on
			// queuing.
			AddToQueue("Bar", lastStudyAIC, studyQueue, _aic);
		}
		else if (!studyAvail)
		{
			if (waitForStudy)
			{
				AddToQueue("Study", lastStudyAIC, studyQueue, _aic);
			}
			else if (!waitForStudy)
			{
				_aic.wantsStudy = false;
			}
		}
	}

	public bool CheckStudyQueue(AIController _aic)
	{
		int studyAvail = Global.deskDirector.as_Desk.Count;
		if (studyAvail > 0)
		{
			return CheckQueue("Study", ref lastStudyAIC, studyQueue, _aic);
		}
		else if (studyAvail == 0)
		{
			CleanUpQueue(ref lastStudyAIC, studyQueue, _aic);
		}

		return false;
	}

	public void HaveStudy(AIController _aic)
	{
		HaveQueue("Last Study", ref lastStudyAIC, _aic, studyQueue);
	}


	public void AddGymQueue(AIController _aic)
	{
		bool gymAvail = false;
		if (Global.objectNavigation.FindRoom(Room.RoomType.Gymnasium)) gymAvail = true;

		if (gymAvail)
		{
			AddToQueue("Gym", lastGymAIC, gymQueue, _aic);
		}
		else if (!gymAvail)
		{
			if (waitForGym)
			{
				AddToQueue("Gym", lastGymAIC, gymQueue, _aic);
			}
			else if (!waitForGym)
			{
				_aic.wantsWorkout = false;
			}
		}
	}

	public bool CheckGymQueue(AIController _aic)
	{
		// Admission depends on wg_Gear entries, not on the room lookup used when joining.
		int gymAvail = Global.deskDirector.wg_Gear.Count;
		if (gymAvail > 0)
		{
			return CheckQueue("Gym", ref lastGymAIC, gymQueue, _aic);
		}
		else if (gymAvail == 0)
		{
			CleanUpQueue(ref lastGymAIC, gymQueue, _aic);
		}

		return false;
	}

	public void HaveGym(AIController _aic)
	{
		HaveQueue("Last Gym", ref lastGymAIC, _aic, gymQueue);
	}

	public void AddSpaQueue(AIController _aic)
	{
		bool spaAvail = false;
		if (Global.objectNavigation.FindRoom(Room.RoomType.Spa)) spaAvail = true;

		if (spaAvail)
		{
			AddToQueue("Spa", lastSpaAIC, spaQueue, _aic);
		}
		else if (!spaAvail)
		{
			if (waitForSpa)
			{
				AddToQueue("Spa", lastSpaAIC, spaQueue, _aic);
			}
			else if (!waitForSpa)
			{
				_aic.wantsSpa = false;
			}
		}
	}

	public bool CheckSpaQueue(AIController _aic)
	{
		// Admission depends on hs_Bath entries being present.
		int spaAvail = Global.deskDirector.hs_Bath.Count;

		if (spaAvail > 0)
		{
			return CheckQueue("Spa", ref lastSpaAIC, spaQueue, _aic);
		}
		else if (spaAvail == 0)
		{
			CleanUpQueue(ref lastSpaAIC, spaQueue, _aic);
		}

		return false;
	}

	public void HaveSpa(AIController _aic)
	{
		HaveQueue("Last Spa", ref lastSpaAIC, _aic, spaQueue);
	}

	public void AddRestroomQueue(AIController _aic)
	{
		bool restroomAvail = false;
		if (Global.objectNavigation.FindRoom(Room.RoomType.RestRoom)) restroomAvail = true;

		if (restroomAvail)
		{
			AddToQueue("Restroom", lastRestroomAIC, restroomQueue, _aic);
		}
		else if (!restroomAvail)
		{
			if (waitForRestroom)
			{
				AddToQueue("Restroom", lastRestroomAIC, restroomQueue, _aic);
			}
			else if (!waitForRestroom)
			{
				_aic.wantsRestroom = false;
			}
		}
	}

	public bool CheckRestroomQueue(AIController _aic)
	{
		// Admission depends on rr_Toilet entries being present.
		int restroomAvail = Global.deskDirector.rr_Toilet.Count;
		if (restroomAvail > 0)
		{
			return CheckQueue("Restroom", ref lastRestroomAIC, restroomQueue, _aic);
		}
		else if (restroomAvail == 0)
		{
			CleanUpQueue(ref lastRestroomAIC, restroomQueue, _aic);
		}

		return false;
	}

	public void HaveRestroom(AIController _aic)
	{
		HaveQueue("Last Restroom", ref lastRestroomAIC, _aic, restroomQueue);
	}

	public void AddRangeQueue(AIController _aic)
	{
		bool rangeAvail = false;
		if (Global.objectNavigation.FindRoom(Room.RoomType.ArcheryRange)) rangeAvail = true;

		if (rangeAvail)
		{
			AddToQueue("Range", lastRangeAIC, rangeQueue, _aic);
		}
		else if (!rangeAvail)
		{
			if (waitForRange)
			{
				AddToQueue("Range", lastRangeAIC, rangeQueue, _aic);
			}
			else if (!waitForRange)
			{
				_aic.wantsRange = false;
			}
		}
	}

	public bool CheckRangeQueue(AIController _aic)
	{
		// Admission depends on ar_Pad entries being present.
		int rangeAvail = Global.deskDirector.ar_Pad.Count;
		if (rangeAvail > 0)
		{
			return CheckQueue("Range", ref lastRangeAIC, rangeQueue, _aic);
		}
		else if (rangeAvail == 0)
		{
			CleanUpQueue(ref lastRangeAIC, rangeQueue, _aic);
		}

		return false;
	}

	public void HaveRange(AIController _aic)
	{
		HaveQueue("Last Range", ref lastRangeAIC, _aic, rangeQueue);
	}

	public void AddShopBuyQueue(AIController _aic)
	{
		bool shopBuyAvail = false;
		if (Global.objectNavigation.FindRoom(Room.RoomType.ItemShop)) shopBuyAvail = true;

		if (shopBuyAvail)
		{
			AddToQueue("Item Shop", lastShopBuyAIC, shopBuyQueue, _aic);
		}
		else if (!shopBuyAvail)
		{
			if (waitForShopBuy)
			{
				AddToQueue("Item Shop", lastShopBuyAIC, shopBuyQueue, _aic);
			}
			else if (!waitForShopBuy)
			{
				_aic.wantsBuy = false;
			}
		}
	}

	public bool CheckShopBuyQueue(AIController _aic)
	{
		// Admission depends on is_ShopTable entries being present.
		int shopBuyAvail = Global.deskDirector.is_ShopTable.Count;
		if (shopBuyAvail > 0)
		{
			return CheckQueue("Item Shop", ref lastShopBuyAIC, shopBuyQueue, _aic);
		}
		else if (shopBuyAvail == 0)
		{
			CleanUpQueue(ref lastShopBuyAIC, shopBuyQueue, _aic);
		}

		return false;
	}

	public void HaveShopBuy(AIController _aic)
	{
		HaveQueue("Last Item Shop", ref lastShopBuyAIC, _aic, shopBuyQueue);
	}

	public void AddGamblingDenQueue(AIController _aic)
	{
		bool gamblingDenAvail = false;
		if (Global.objectNavigation.FindRoom(Room.RoomType.GamblingDen)) gamblingDenAvail = true;

		if (gamblingDenAvail)
		{
			AddToQueue("Gambling Den", lastGamblingDenAIC, gamblingDenQueue, _aic);
		}
		else if (!gamblingDenAvail)
		{
			if (waitForGamblingDen)
			{
				AddToQueue("Gambling Den", lastGamblingDenAIC, gamblingDenQueue, _aic);
			}
			else if (!waitForGamblingDen)
			{
				_aic.wantsGamble = false;
			}
		}
	}

	public bool CheckGamblingDenQueue(AIController _aic)
	{
		// Admission depends on gd_GamblingBox entries being present.
		int gamblingDenAvail = Global.deskDirector.gd_GamblingBox.Count;
		if (gamblingDenAvail > 0)
		{
			return CheckQueue("Gambling Den", ref lastGamblingDenAIC, gamblingDenQueue, _aic);
		}
		else if (gamblingDenAvail == 0)
		{
			CleanUpQueue(ref lastGamblingDenAIC, gamblingDenQueue, _aic);
		}

		return false;
	}

	public void HaveGamblingDen(AIController _aic)
	{
		HaveQueue("Last Gambling Den", ref lastGamblingDenAIC, _aic, gamblingDenQueue);
	}

	public void AddGuestRoomQueue(AIController _aic)
	{
		bool guestRoomAvail = false;
		if (Global.objectNavigation.FindRoom(Room.RoomType.GuestRoom)) guestRoomAvail = true;

		if (guestRoomAvail)
		{
			AddToQueue("GuestRoom", lastGuestRoomAIC, guestRoomQueue, _aic);
		}
		else if (!guestRoomAvail)
		{
			if (waitForGuestRoom)
			{
				AddToQueue("GuestRoom", lastGuestRoomAIC, guestRoomQueue, _aic);
			}
			else if (!waitForGuestRoom)
			{
				// A guest-room rejection is signalled through bookedRoom rather than a want flag.
				_aic.bookedRoom = false;
			}
		}
	}

	public bool CheckGuestRoomQueue(AIController _aic)
	{
		int guestRoomAvail = Global.deskDirector.gr_Bed.Count;
		if (guestRoomAvail > 0)
		{
			return CheckQueue("Guestroom", ref lastGuestRoomAIC, guestRoomQueue, _aic);
		}
		else if (guestRoomAvail == 0)
		{
			CleanUpQueue(ref lastGuestRoomAIC, guestRoomQueue, _aic);
		}

		return false;
	}

	public void HaveGuestRoom(AIController _aic)
	{
		HaveQueue("Last GuestRoom", ref lastGuestRoomAIC, _aic, guestRoomQueue);
	}

	public void AddSharedRoomQueue(AIController _aic)
	{
		bool sharedRoomAvail = false;
		if (Global.objectNavigation.FindRoom(Room.RoomType.SharedGuestRoom)) sharedRoomAvail = true;

		if (sharedRoomAvail)
		{
			AddToQueue("SharedRoom", lastSharedRoomAIC, sharedRoomQueue, _aic);
		}
		else if (!sharedRoomAvail)
		{
			// No wait flag exists for the shared room, so waitForGuestRoom also decides whether
			// NPCs may wait for a shared room.
			if (waitForGuestRoom)
			{
				AddToQueue("SharedRoom", lastSharedRoomAIC, sharedRoomQueue, _aic);
			}
			else if (!waitForGuestRoom)
			{
				_aic.bookedRoom = false;
			}
		}
	}

	public bool CheckSharedRoomQueue(AIController _aic)
	{
		// Admission depends on sg_BunkBed entries being present.
		int sharedRoomAvail = Global.deskDirector.sg_BunkBed.Count;
		if (sharedRoomAvail > 0)
		{
			return CheckQueue("Sharedroom", ref lastSharedRoomAIC, sharedRoomQueue, _aic);
		}
		else if (sharedRoomAvail == 0)
		{
			CleanUpQueue(ref lastSharedRoomAIC, sharedRoomQueue, _aic);
		}

		return false;
	}

	public void HaveSharedRoom(AIController _aic)
	{
		HaveQueue("Last SharedRoom", ref lastSharedRoomAIC, _aic, sharedRoomQueue);
	}

	public void AddReceptionDeskQueue(AIController _aic)
	{
		bool receptionDeskAvail = false;
		// Both joining and admission read io_receptionDeskAvail, so unlike most activities the two
		// checks agree.
		if (Global.deskDirector.io_receptionDeskAvail.Count > 0) receptionDeskAvail = true;

		if (receptionDeskAvail)
		{
			AddToQueue("Reception Desk", lastReceptionDeskAIC, receptionDeskQueue, _aic);
		}
		else if (!receptionDeskAvail)
		{
			if (waitForReceptionDesk)
			{
				AddToQueue("Reception Desk", lastReceptionDeskAIC, receptionDeskQueue, _aic);
			}
			else if (!waitForReceptionDesk)
			{
				_aic.wantsRoom = false;
			}
		}
	}

	public bool CheckReceptionDeskQueue(AIController _aic)
	{
		int receptionDeskAvail = Global.deskDirector.io_receptionDeskAvail.Count;
		if (receptionDeskAvail > 0)
		{
			return CheckQueue("Reception Desk", ref lastReceptionDeskAIC, receptionDeskQueue, _aic);
		}
		else if (receptionDeskAvail == 0)
		{
			CleanUpQueue(ref lastReceptionDeskAIC, receptionDeskQueue, _aic);
		}

		return false;
	}

	public void HaveReceptionDesk(AIController _aic)
	{
		HaveQueue("Last ReceptionDesk", ref lastReceptionDeskAIC, _aic, receptionDeskQueue);
	}

	/// <summary>
	/// Removes an NPC from whichever list is passed without touching any last slot, so an NPC
	/// already admitted stays in its slot until it calls a Have method.
	/// </summary>
	public void ForceRemoveFromQueue(AIController _ai, List<AIController> _list)
	{
		if (_list.Contains(_ai))
		{
			_list.Remove(_ai);
		}
	}

	#region Helper

	/// <summary>
	/// Appends the NPC unless it is already the admitted NPC or already waiting, so repeated calls
	/// from the same NPC never create duplicates or requeue an NPC that is already being served.
	/// </summary>
	void AddToQueue(string _refName, AIController _last, List<AIController> _list, AIController _aic)
	{
		bool addNPC = true;

		if (_last != null && _last == _aic)
		{
			addNPC = false;
		}

		if (_list.Contains(_aic))
		{
			addNPC = false;
		}

		if (addNPC)
		{
			_list.Add(_aic);
		}
	}

	/// <summary>
	/// Grants access only to the admitted NPC or, when the slot is empty, to the NPC at the head of
	/// the list. Example with queue [A, B] and no last: B checks and gets false; A checks, becomes
	/// last, the queue becomes [B] and A gets true; A checking again still gets true; B keeps
	/// getting false until A calls its Have method and the slot is empty again.
	/// </summary>
	bool CheckQueue(string _refName, ref AIController _last, List<AIController> _list, AIController _aic)
	{
		bool confirm = false;

		//step 1: make sure last is empty 
		if (_last == null)
		{
			//failsafe: make sure we don't have an empty entry
			if (_list.Count > 0 && _list[0] == null)
			{
				// Only one null head is removed per call, so a list like [null, null, B] needs two
				// calls before B can be admitted.
				_list.RemoveAt(0);
				Debug.Log("Removed non-existing NPC from queue: " + _refName);
			}

			//if everything is fine we are allowed to enter
			if (_list.Count > 0 && _list[0] == _aic)
			{
				// The slot is written through the ref parameter, so the caller's last*AIC field
				// itself changes, not a copy.
				_last = _aic;
				_list.Remove(_aic);

				confirm = true;
			}
		}
		else if (_last != null)
		{
			// Repeated polls by the admitted NPC keep returning true until it confirms, so it does
			// not lose its turn while walking to the activity.
			if (_last == _aic)
			{
				confirm = true;
			}
		}

		return confirm;
	}

	/// <summary>
	/// Runs when the availability count is zero: if this NPC had been admitted, it loses the slot
	/// but goes back to the head of the list, so it is first in line once something becomes
	/// available. NPCs that were never admitted are left unchanged.
	/// </summary>
	void CleanUpQueue(ref AIController _last, List<AIController> _list, AIController _aic)
	{
		if (_last == _aic)
		{
			_last = null;
			if (!_list.Contains(_aic))
			{
				// Insert at index 0 keeps its priority, and the Contains check prevents a second
				// entry if it was somehow already waiting.
				_list.Insert(0, _aic);
			}

			Debug.Log("Int not avail, pushing back to list: " + _aic.gameObject);
		}
	}

	/// <summary>
	/// Same as the overload below, except that an empty slot is reported as an error; the public
	/// Have methods call the four-argument version instead.
	/// </summary>
	void HaveQueue(string _refName, ref AIController _last, AIController _aic)
	{
		if (_last != null)
		{
			if (_aic == _last)
			{
				_aic.GetComponent<AI_guest>().ClearQueue();
				_last = null;
			}
			else if (_aic != _last)
			{
				Debug.LogError(_refName + " is not equal to NPC but is trying to confirm having queue", _aic.gameObject);
			}
		}
		else if (_last == null)
		{

			Debug.LogError(_refName + " is empty but NPC is trying to confirm having queue", _aic.gameObject);
		}
	}

	/// <summary>
	/// The list parameter is not read; only the slot is checked. When the admitted NPC confirms,
	/// its AI_guest component is told to clear its queue state and the slot is emptied so
	/// CheckQueue can admit the next head. An empty slot is ignored silently.
	/// </summary>
	void HaveQueue(string _refName, ref AIController _last, AIController _aic, List<AIController> _list)
	{
		if (_last != null)
		{
			if (_aic == _last)
			{
				// GetComponent assumes the NPC's GameObject carries an AI_guest component.
				_aic.GetComponent<AI_guest>().ClearQueue();
				_last = null;
			}
			else if (_aic != _last)
			{
				Debug.Log("Error: " + _refName + " is not equal to NPC but is trying to confirm having queue", _aic.gameObject);
			}
		}
	}

	#endregion 
}
