/*
 * Places a room's door with the mouse. Hovering a door-setting cube moves the preview door held in
 * Global.zone onto the cube and tests whether the floor grid under the door is free. Clicking
 * commits the door only if that test passed. The result is held in insideFurnitureCollisionCheck,
 * which OnMouseEnter sets and OnMouseExit clears.
 */
using UnityEngine;

public class DetectionCube : MonoBehaviour {
    public bool isDoorSetting;
    public MeshRenderer mesh;
    public GameObject obs;
    public bool insideFurnitureCollisionCheck;
    public LayerMask gridLayer;

    private void OnMouseEnter() {
        // Cleared first, so a click on a cube without isDoorSetting never places the door.
        insideFurnitureCollisionCheck = false;
        if (isDoorSetting) {
            mesh.enabled = false;

            //create door when selecting suitable location - better for workflow, having constant doors generated
            if (Global.zone.previewDoor == null) {
                // The preview door is created once, parented under the current room, and then
                // reused for every hover.
                Global.zone.previewDoor = Instantiate(Global.zone.currentZone.door, transform.position, transform.rotation, Global.zone.currentRoom);
            }

            Global.zone.previewDoor.GetComponent<MeshRenderer>().enabled = true;
            Global.zone.previewDoor.transform.position = transform.position;
            Global.zone.previewDoor.transform.rotation = transform.rotation;

            bool packFine = true;

            foreach (Transform t in Global.zone.previewDoor.GetComponent<Door>().furnitureDetectQuad) {
                RaycastHit h;
                // Casts from 1 unit above each detection point, 3 units down onto the grid layer.
                // Any panel marked furnitured or itemed rejects the spot; a point with no grid
                // below it does not.
                if (Physics.Raycast(t.position + Vector3.up, Vector3.down, out h, 3f, gridLayer)) {
                    GridPanel g = h.transform.GetComponent<GridPanel>();
                    if (g != null) {
                        if (g.furnitured || g.itemed) {
                            packFine = false;
                        }
                    }
                }
            }
            insideFurnitureCollisionCheck = packFine;
        }
    }

    private void OnMouseDown() {
        if (Global.zone.previewDoor != null) {
            if (insideFurnitureCollisionCheck) {
                transform.GetChild(0).SetParent(Global.zone.previewDoor.transform);
                //this gets the grid of the door just in case the door generation is in the way for the doorroamcheck script that assign grids by door position, not door's child position 

                RaycastHit h;

                // Probes 1 unit ahead of the cube along its local z for roomDoorGrid, and 1 unit
                // behind for innerRoomDoorGrid. Each cast starts 2 units up and reaches 3 units
                // down.
                if (Physics.Raycast(transform.position + transform.TransformDirection(new Vector3(0, 2, 1)), Vector3.down, out h, 3f, gridLayer)) {
                    GridPanel g = h.transform.GetComponent<GridPanel>();
                    if (g != null) {
                        Global.zone.currentRoom.GetComponent<Room>().roomDoorGrid = g;
                    }
                }

                if (Physics.Raycast(transform.position + transform.TransformDirection(new Vector3(0, 2, -1)), Vector3.down, out h, 3f, gridLayer)) {
                    GridPanel g = h.transform.GetComponent<GridPanel>();
                    if (g != null) {
                        Global.zone.currentRoom.GetComponent<Room>().innerRoomDoorGrid = g;
                    }
                }


                Global.zone.currentRoom.GetComponent<Room>().door = Global.zone.previewDoor.GetComponent<Door>();
                obs.SetActive(false);
                Global.zone.DoorSet();

                Global.uiSound.PlayFurniturePlacementSound();
                gameObject.SetActive(false);
            }
            else if (!insideFurnitureCollisionCheck) {
                Global.uiSound.PlayError();
            }
        }
    }

    private void OnMouseExit() {
        if (isDoorSetting) {
            mesh.enabled = true;
            insideFurnitureCollisionCheck = false;
            if (Global.zone.previewDoor != null) {
                Global.zone.previewDoor.GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }
}
