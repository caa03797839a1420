using Apex.AI;
using Apex.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectNavigation : MonoBehaviour {

	public GameObject destinationDetectorObj;
	public GameObject navArriveDetectorObj;
	[HideInInspector]
	public int restRoomIntObj;

	public List<PotPlant> potPlantQueue = new List<PotPlant>();
	public List<StaffPodium> staffPodiumQueue = new List<StaffPodium>();
	public List<PotPlant> plantObjQueue = new List<PotPlant>();

	void Awake() {
		Global.objectNavigation = this;
	}

	/// <summary>
	/// Gives this handyman the nearest unclaimed plant, limited to its cover area when it has one.
	/// The chosen plant is marked posted and removed from the queue so no other handyman gets it.
	/// Returns null when no plant qualifies.
	/// </summary>
	public PotPlant GetPot(AI_handyman aih) {

		PotPlant pp = null;
		if (potPlantQueue.Count > 0) {
			// if this handyman has an area to cover
			if (aih.GetComponent<AI_staff>().haveAreaToCover) {

				// make a list of all the plants dispersed in the cover area
				List<GameObject> areaPPQ = new List<GameObject>();
				AI_staff aiStaff = aih.GetComponent<AI_staff>();
				foreach (PotPlant q in potPlantQueue) {
					if (aiStaff.coverArea.Contains(q.nearestGP)) {
						areaPPQ.Add(q.gameObject);
					}
				}

				// find nearest pot plant available from the list
				float comparer = 10000f;
				foreach (GameObject ppqo in areaPPQ) {
					// if plant is not taken
					if (ppqo.GetComponent<PotPlant>().posted == null) {
						float dis = Vector3.Distance(aih.transform.position, ppqo.transform.position);
						if (dis < comparer) {
							pp = ppqo.GetComponent<PotPlant>();
							comparer = dis;
						}
					}
				}
			}
			// if the handyman does not have an area to cover
			else if (!aih.GetComponent<AI_staff>().haveAreaToCover) {

				// find nearest pot plant available from the queue
				float comparer = 10000f;
				foreach (PotPlant q in potPlantQueue) {
					// if plant is not taken
					if (q.posted == null) {
						float dis = Vector3.Distance(aih.transform.position, q.transform.position);
						if (dis < comparer) {
							pp = q.GetComponent<PotPlant>();
							comparer = dis;
						}
					}
				}
			}
		}

		if (pp != null) {
			pp.posted = aih.GetComponent<AIController>();
			// remove this pot from the main queue so others won't collide
			potPlantQueue.Remove(pp);

		}

		return pp;
	}

	/// <summary>
	/// Counts toilets across all rest rooms. All the work happens before the single yield.
	/// </summary>
	public IEnumerator UpdateInt() {
		int temp = 0;

		foreach (Transform room in Global.zone.roomRoot) {
			if (room.GetComponent<Room>().type == Room.RoomType.RestRoom) {
				foreach (Furniture f in room.GetComponent<Room>().roomFurniture) {
					if (f.CompareTag("Toilet")) {
						temp++;
					}
				}
			}
		}

		restRoomIntObj = temp;

		yield return null;
	}

	#region RoomFinding
	/// <summary>
	/// Unlike FindRoom and FindRooms, rooms that are relocating count here.
	/// </summary>
	public bool RoomExists(Room.RoomType _type) {
		bool find = false;

		foreach (Transform room in Global.zone.roomRoot) {
			var r = room.GetComponent<Room>();
			if (r.type == _type) {
				find = true;
				break;
			}
		} // end for each

		return find;
	}

	/// <summary>
	/// Picks at random among rooms of this type that are not relocating. Returns null when there
	/// are none.
	/// </summary>
	public Room FindRoom(Room.RoomType _type) {

		Room sr = null;

		List<Room> rl = new List<Room>();
		foreach (Transform room in Global.zone.roomRoot) {
			Room r = room.GetComponent<Room>();
			if (r.type == _type && !r.relocating) {
				rl.Add(r);
			}
		}

		// randomly pick one from the list
		if (rl.Count > 0) {
			int r = UnityEngine.Random.Range(0, rl.Count);
			sr = rl[r];
		}

		return sr;
	}

	// finds all the rooms of a certain type
	public Room[] FindRooms(Room.RoomType _type) {

		// find Count of the type
		int c = 0;
		// First pass counts the rooms, the second fills an array of exactly that size. Returns
		// null, not an empty array, when nothing matches.
		foreach (Transform room in Global.zone.roomRoot) {
			var r = room.GetComponent<Room>();
			if (!r.relocating && r.type == _type) {
				c++;
			}
		} // end for each

		Room[] sr = null;

		// set the size
		if (c > 0) {
			sr = new Room[c];
			int i = 0;
			foreach (Transform room in Global.zone.roomRoot) {
				Room r = room.GetComponent<Room>();
				if (r.type == _type && !r.relocating) {
					sr[i] = r;
					i++;
				}
			} // end for each
		}

		return sr;
	}

	#endregion RoomFinding
}
