using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

public class NavMeshObstacleController : MonoBehaviour {

	public List<NavMeshObstacle> list = new List<NavMeshObstacle>();

	/// <summary>
	/// Only toilets are handled. Going by the checks below, list[1] is the right-side obstacle and
	/// list[2] the left. For a neighbouring toilet exactly 2 units away with the same rotation,
	/// this toilet's facing obstacle is turned off when the neighbour still has its own facing
	/// obstacle on, so only one of the pair keeps it.
	/// </summary>
	public void ReviseNavMesh() {
		// only for toilets
		if (CompareTag("Toilet")) {
			RaycastHit hit;

			// if the point to the right has furniture
			if (Physics.Raycast(transform.position + transform.right * 2f + Vector3.up, Vector3.down, out hit, 2f, (int)Global.deskDirector.gridMask)) {
				GridPanel gp = hit.transform.GetComponent<GridPanel>();
				if (gp.furnitured) {
					// find which furniture is that
					Room room = Global.zone.currentRoom.GetComponent<Room>();
					for (int i = 0; i < room.roomFurniture.Count; i++) {
						// if found the toilet
						if (room.roomFurniture[i].CompareTag("Toilet") && room.roomFurniture[i].transform.position == transform.position + transform.right * 2f && room.roomFurniture[i].transform.rotation == transform.rotation) {
							// then see if that other toilet has something on its right
							if (room.roomFurniture[i].GetComponent<NavMeshObstacleController>().list[2].enabled) {
								list[1].enabled = false;
							}
							break;
						}
					}
				}
			}


			// if the point to the left has furniture
			if (Physics.Raycast(transform.position + transform.right * -2f + Vector3.up, Vector3.down, out hit, 2f, (int)Global.deskDirector.gridMask)) {
				GridPanel gp = hit.transform.GetComponent<GridPanel>();
				if (gp.furnitured) {
					// find which furniture is that
					Room room = Global.zone.currentRoom.GetComponent<Room>();
					for (int i = 0; i < room.roomFurniture.Count; i++) {
						// if found the toilet
						if (room.roomFurniture[i].CompareTag("Toilet") && room.roomFurniture[i].transform.position == transform.position + transform.right * -2f && room.roomFurniture[i].transform.rotation == transform.rotation) {
							// then see if that other toilet has something on its left
							if (room.roomFurniture[i].GetComponent<NavMeshObstacleController>().list[1].enabled) {
								list[2].enabled = false;
							}
							break;
						}
					}
				}
			}
		}
	}

}
