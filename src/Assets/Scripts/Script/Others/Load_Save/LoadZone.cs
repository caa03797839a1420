/*
 * Rebuilds the rooms of a loaded save. RoomCo walks Global.currentSaveData.roomArr in order and
 * runs BuildRoom for each entry to completion before starting the next. BuildRoom places the
 * shared cubeGridSelector at the saved room bounds, then adds walls through BuildWallModules,
 * columns, the door, one merged floor mesh and the saved furniture, and registers the finished
 * room. While a room is built, its config and transform sit in Global.zone.currentZone and
 * currentRoom and are cleared at the end, so only one room may be built at a time. Saved floats
 * become Unity vectors and rotations through Loader.ConvertFToV3 and ConvertFToQ.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadZone : MonoBehaviour {

	public Transform roomRoot;
	/// <summary>
	/// Parent of each newly created room object.
	/// </summary>
	public Transform internRoomRoot;
	/// <summary>
	/// Shared selector moved to each room's saved bounds during BuildRoom and reset to
	/// Global.defaultVector afterwards.
	/// </summary>
	public Transform cubeGridSelector;
	public GameObject roomBoxObj;	
	public Transform boxRoot;
    /// <summary>
    /// Indexed by the saved roomType of each room.
    /// </summary>
    public ZoneConfig[] zcArr;
    
    public LayerMask gridLayer;

    void Awake()
    {
        // Registers this instance as Global.lz.
        Global.lz = this;
    }

    public IEnumerator RoomCo()
	{
		yield return null;

		for (int i = 0; i < Global.currentSaveData.roomArr.Length; i++)
		{
            // roomType selects the ZoneConfig here and is also cast to Room.RoomType inside
            // BuildRoom.
            ZoneConfig zc = zcArr[Global.currentSaveData.roomArr[i].roomType];
            // Waiting on the nested coroutine keeps the builds sequential, because every build
            // shares the selector and the Global.zone fields.
            yield return StartCoroutine(BuildRoom(zc, Global.currentSaveData.roomArr[i]));
			yield return null;
		}

		yield return null;

	}

    /// <summary>
    /// Gives each edge panel of the room a wall on each side that lies on the room boundary. Side
    /// indices of nextTo and walls are 0 for -x, 1 for +z, 2 for +x and 3 for -z, shown by the
    /// offsets and rotations used below. A corner panel matches two sides and gets two walls.
    /// </summary>
    void BuildWallModules(Vector3 _pos, Vector3 _scale, Transform currentRoom, ZoneConfig currentZone)
    {
        Room r = currentRoom.GetComponent<Room>();

        List<GridPanel> moduleArr = new List<GridPanel>();
       

        foreach (var stuff in r.roomGrid)
        {
            if (stuff.IsEdge(r.roomGrid))
            {
                moduleArr.Add(stuff);
            }   
        }

        foreach (var stuff in moduleArr)
        {
            // occupied marks a panel already handled, so it is skipped here; it is set even when
            // no side matched.
            if(stuff.occupied == false)
            {
                Vector3 difference = stuff.transform.position - _pos;

                // Half extents of the room, from the center. For example, a scale x of 6 gives
                // xSpace 3, so a panel at center x + 3 sits on the +x boundary.
                float xSpace = _scale.x / 2;
                float zSpace = _scale.z / 2;

                // Picked from currentZone's wall count but instantiated from
                // Global.zone.currentZone, which BuildRoom sets to the same config before calling.
                int wallRef = Random.Range(0, currentZone.wall.Length);

                if (difference.x == xSpace)
                {

                    if (stuff.nextTo[2] != null)
                    {
                        // A neighbor already in a room has built the wall between them, so its
                        // opposite-side wall (walls[0] of the +x neighbor) is reused and this
                        // panel is added as its second owner instead of stacking a second wall.
                        if (stuff.nextTo[2].roomed)
                        {
                            stuff.walls[2] = stuff.nextTo[2].walls[0];
                            stuff.nextTo[2].walls[0].SetSecondOwner(stuff);
                        }
                        else if (!stuff.nextTo[2].roomed)
                        {
                            // A new wall sits one unit past the panel toward +x, slightly lowered,
                            // turned 90 degrees, owned by this room and flagged alongX.
                            GameObject w = Instantiate(Global.zone.currentZone.wall[wallRef], stuff.transform.position + new Vector3(1, -0.1f, 0),
                                Quaternion.Euler(new Vector3(0, 90, 0)), currentRoom);
                            w.GetComponent<WallOwner>().AddOwners(r);
                            w.GetComponent<WallOwner>().alongX = true;
                            stuff.walls[2] = w.GetComponent<WallOwner>();

                            
                        }
                    }
                    else if(stuff.nextTo[2] == null && Global.currentLevel.hasNoOuterWall == true)                    
                    {
                        // With no neighbor panel at all, a wall is built only when hasNoOuterWall
                        // is true.
                        GameObject w = Instantiate(Global.zone.currentZone.wall[wallRef], stuff.transform.position + new Vector3(1, -0.1f, 0),
                                Quaternion.Euler(new Vector3(0, 90, 0)), currentRoom);
                        w.GetComponent<WallOwner>().AddOwners(r);
                        w.GetComponent<WallOwner>().alongX = true;
                        stuff.walls[2] = w.GetComponent<WallOwner>();

                        

                    }
                }

                // Mirror of the +x case: the wall goes one unit toward -x at -90 degrees and
                // reuses walls[2] of a roomed neighbor.
                if (difference.x == -xSpace)
                {

                    if (stuff.nextTo[0] != null)
                    {
                        if (stuff.nextTo[0].roomed)
                        {
                            stuff.walls[0] = stuff.nextTo[0].walls[2];
                            stuff.nextTo[0].walls[2].SetSecondOwner(stuff);
                        }
                        else if (!stuff.nextTo[0].roomed)
                        {
                            GameObject w = Instantiate(Global.zone.currentZone.wall[wallRef], stuff.transform.position + new Vector3(-1, -0.1f, 0),
                                Quaternion.Euler(new Vector3(0, -90, 0)), currentRoom);
                            w.GetComponent<WallOwner>().AddOwners(r);
                            w.GetComponent<WallOwner>().alongX = true;
                            stuff.walls[0] = w.GetComponent<WallOwner>();

                         
                        }
                    }
                    else if (stuff.nextTo[0] == null && Global.currentLevel.hasNoOuterWall == true)
                    {
                        GameObject w = Instantiate(Global.zone.currentZone.wall[wallRef], stuff.transform.position + new Vector3(-1, -0.1f, 0),
                                Quaternion.Euler(new Vector3(0, -90, 0)), currentRoom);
                        w.GetComponent<WallOwner>().AddOwners(r);
                        w.GetComponent<WallOwner>().alongX = true;
                        stuff.walls[0] = w.GetComponent<WallOwner>();
 
                    }
                }

                // Walls on z sides have alongX false; -z uses rotation 180 and reuses walls[1] of
                // a roomed neighbor.
                if (difference.z == -zSpace)
                {

                    if (stuff.nextTo[3] != null)
                    {
                        if (stuff.nextTo[3].roomed)
                        {
                            stuff.walls[3] = stuff.nextTo[3].walls[1];
                            stuff.nextTo[3].walls[1].SetSecondOwner(stuff);
                        }
                        else if (!stuff.nextTo[3].roomed)
                        {
                            GameObject w = Instantiate(Global.zone.currentZone.wall[wallRef], stuff.transform.position + new Vector3(0, -0.1f, -1),
                                Quaternion.Euler(new Vector3(0, 180, 0)), currentRoom);
                            w.GetComponent<WallOwner>().AddOwners(r);
                            w.GetComponent<WallOwner>().alongX = false;
                            stuff.walls[3] = w.GetComponent<WallOwner>();

                           
                        }
                    }
                    else if (stuff.nextTo[3] == null && Global.currentLevel.hasNoOuterWall == true)
                    {
                        GameObject w = Instantiate(Global.zone.currentZone.wall[wallRef], stuff.transform.position + new Vector3(0, -0.1f, -1),
                                Quaternion.Euler(new Vector3(0, 180, 0)), currentRoom);
                        w.GetComponent<WallOwner>().AddOwners(r);
                        w.GetComponent<WallOwner>().alongX = false;
                        stuff.walls[3] = w.GetComponent<WallOwner>();

                        
                    }
                }

                // +z uses rotation 0 and reuses walls[3] of a roomed neighbor.
                if (difference.z == zSpace)
                {

                    if (stuff.nextTo[1] != null)
                    {
                        if (stuff.nextTo[1].roomed)
                        {
                            stuff.walls[1] = stuff.nextTo[1].walls[3];
                            stuff.nextTo[1].walls[3].SetSecondOwner(stuff);
                        }
                        else if (!stuff.nextTo[1].roomed)
                        {
                            GameObject w = Instantiate(Global.zone.currentZone.wall[wallRef], stuff.transform.position + new Vector3(0, -0.1f, 1),
                                Quaternion.Euler(new Vector3(0, 0, 0)), currentRoom);
                            w.GetComponent<WallOwner>().AddOwners(r);
                            w.GetComponent<WallOwner>().alongX = false;
                            stuff.walls[1] = w.GetComponent<WallOwner>();

                           
                        }
                    }
                    else if (stuff.nextTo[1] == null && Global.currentLevel.hasNoOuterWall == true)
                    {
                        GameObject w = Instantiate(Global.zone.currentZone.wall[wallRef], stuff.transform.position + new Vector3(0, -0.1f, 1),
                                Quaternion.Euler(new Vector3(0, 0, 0)), currentRoom);
                        w.GetComponent<WallOwner>().AddOwners(r);
                        w.GetComponent<WallOwner>().alongX = false;
                        stuff.walls[1] = w.GetComponent<WallOwner>();

                        
                    }
                }


                stuff.occupied = true;
            }
        }
    }

    /// <summary>
    /// The yields spread the build over many frames; the selector's scale and position are read
    /// back only after two frames have passed.
    /// </summary>
    public IEnumerator BuildRoom(ZoneConfig currentZone, RoomData _rd)
	{
        // Do not delete yield regardless
        yield return null;

        GameObject newRoom = new GameObject();
        newRoom.transform.SetParent(internRoomRoot);
        // The room object takes its name from the config.
        newRoom.name = currentZone.roomName;
        newRoom.AddComponent<Room>();
        Room room = newRoom.GetComponent<Room>();
        Transform currentRoom = newRoom.transform;

        // Published before BuildWallModules runs, which reads Global.zone.currentZone.
        Global.zone.currentZone = currentZone;
        Global.zone.currentRoom = currentRoom;

        cubeGridSelector.localScale = Loader.ConvertFToV3(_rd.gridCubeScale);
        cubeGridSelector.position = Loader.ConvertFToV3(_rd.centralPos);

        yield return null;
        yield return null;

        Global.zone.protectRoom = true;
                        
        room.gridCubeScale = cubeGridSelector.localScale;
        room.buildCubeScale = cubeGridSelector.localScale;

        // Captured before the reset below, because BuildWallModules needs the room's center and
        // size.
        Vector3 _pos = cubeGridSelector.position;
        Vector3 _scale = cubeGridSelector.localScale;

        cubeGridSelector.position = Global.defaultVector;
        cubeGridSelector.localScale = Vector3.one;

        yield return null;
        yield return null;
        yield return null;

        room.centralPos = Loader.ConvertFToV3(_rd.centralPos);
        // The box is linked both ways with the room. The room's boxScale takes the saved
        // buildCubeScale, while the box object takes the saved boxScale.
        GameObject box = Instantiate(roomBoxObj, Loader.ConvertFToV3(_rd.boxPos), Quaternion.identity, boxRoot);
        room.roomBox = box.GetComponent<Roombox>();
        box.GetComponent<Roombox>().rootRoom = room;
        room.rootConfig = currentZone;

        box.transform.localScale = Loader.ConvertFToV3(_rd.boxScale);                                    
        room.boxScale = Loader.ConvertFToV3(_rd.buildCubeScale);

        BuildWallModules(_pos, _scale, currentRoom, currentZone);

        yield return null;

        // Every column is parented to its wall, not to currentRoom, so the set of children being
        // iterated does not grow. Wall colliders are moved three units down and their
        // DetectionCube is removed.
        foreach (Transform child in currentRoom)
        {            
            Instantiate(currentZone.column, child.position + child.TransformDirection(Vector3.right), child.rotation, child);

            if (child.CompareTag("Wall"))
            {
                child.GetComponent<BoxCollider>().center = new Vector3(0, -3, 0);
                Destroy(child.GetComponent<DetectionCube>());
            }
        }

        yield return null;
        yield return null;

        // At this point the direct children of currentRoom are the walls, so each is expected to
        // have a MeshRenderer.
        Vector3 doorPos = Loader.ConvertFToV3(_rd.doorPos);
        Transform wallToBeReplaced = null;

        foreach (Transform child in currentRoom)
        {
            child.GetComponent<MeshRenderer>().enabled = true;

            // A wall within 0.1 of the saved door position is the one the door replaces; if
            // several match, the last one wins.
            if (Mathf.Abs(Vector3.Distance(child.position, doorPos)) <= 0.1f)
            {
                wallToBeReplaced = child;
            }
        }

        // The wall is only deactivated, and the door takes its exact position and rotation.
        wallToBeReplaced.gameObject.SetActive(false);
        GameObject dr = Instantiate(currentZone.door, wallToBeReplaced.position , wallToBeReplaced.rotation, currentRoom);
        room.door = dr.GetComponent<Door>();
        dr.GetComponent<Door>().ShowDoor();

        RaycastHit rhit;
               
        // Casts down from two units above the door, one unit along its local +z, to find the grid
        // panel on that side (roomDoorGrid); the -z cast below gives innerRoomDoorGrid.
        if (Physics.Raycast(dr.transform.position + dr.transform.TransformDirection(new Vector3(0, 2, 1)), Vector3.down, out rhit, 3, gridLayer))
        {
            GridPanel g = rhit.transform.GetComponent<GridPanel>();

            if (g != null)
                room.roomDoorGrid = g;
        }


        if (Physics.Raycast(dr.transform.position + dr.transform.TransformDirection(new Vector3(0, 2, -1)), Vector3.down, out rhit, 3, gridLayer))
        {
            GridPanel g = rhit.transform.GetComponent<GridPanel>();

            if (g != null)
                room.innerRoomDoorGrid = g;
        }

        // Builds one floor piece per grid panel and merges them into one mesh on a new object.
        if (currentZone != null && currentZone.zoneFloor != null)
        {
            currentRoom.GetComponent<Room>().zoneFloorArr = new GameObject[currentRoom.GetComponent<Room>().roomGrid.Count];

            int i = 0;

            // Build Floor
            GameObject floorCombinerDump = new GameObject();

            floorCombinerDump.transform.position = room.centralPos;
            floorCombinerDump.AddComponent<MeshFilter>();
            floorCombinerDump.transform.GetComponent<MeshFilter>().mesh = new Mesh();
            floorCombinerDump.AddComponent<MeshRenderer>();

            foreach (var stuff in room.roomGrid)
            {
                GameObject instantiatedFloor = Instantiate(currentZone.zoneFloor, stuff.transform.position, Quaternion.identity, floorCombinerDump.transform);
                // Each piece is dropped to y 0, whatever the panel's height.
                Vector3 flpos = instantiatedFloor.transform.position;
                flpos.y = 0;
                instantiatedFloor.transform.position = flpos;

                currentRoom.GetComponent<Room>().zoneFloorArr[i] = instantiatedFloor;
                i++;
            }

            MeshFilter[] meshList = new MeshFilter[room.zoneFloorArr.Length];

            for (int x = 0; x < room.zoneFloorArr.Length; x++)
            {
                meshList[x] = room.zoneFloorArr[x].GetComponent<MeshFilter>();
            }

            CombineInstance[] combiner = new CombineInstance[meshList.Length];
            int j = 0;
            
            // The parent is moved to the origin so that each piece's localToWorldMatrix equals its
            // offset from the parent. For example, with center (4,0,6), a piece at (2,0,6) goes
            // into the mesh at (-2,0,0), and moving the parent back to (4,0,6) draws it at (2,0,6)
            // again.
            floorCombinerDump.transform.position = Vector3.zero;

            for (; j < meshList.Length; j++)
            {
                combiner[j].mesh = meshList[j].sharedMesh;
                combiner[j].transform = meshList[j].transform.localToWorldMatrix;
                // The single pieces are hidden; only the merged mesh is drawn.
                meshList[j].gameObject.SetActive(false);

            }

            floorCombinerDump.transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combiner);

            // The merged floor uses the material of the floor prefab.
            floorCombinerDump.GetComponent<MeshRenderer>().sharedMaterial = currentZone.zoneFloor.GetComponent<MeshRenderer>().sharedMaterial;
            floorCombinerDump.name = currentZone.zoneFloor.name;

            floorCombinerDump.transform.position = currentRoom.GetComponent<Room>().centralPos;
            floorCombinerDump.transform.gameObject.SetActive(true);
            room.zoneFloorCombined = floorCombinerDump;

            
        }
        
        room.type = (Room.RoomType)_rd.roomType;
        room.firstTimeDoorPlaced = true;

        room.roomSize = _rd.roomSize;
        room.roomVert = _rd.roomVert;
        room.roomHori = _rd.roomHori;

        for (int i = 0; i < _rd.furnitures.Length; i++)
        {
            FurnitureData fD = _rd.furnitures[i];
            // furnitureRef indexes the config's furniture array; pieces are not parented to the
            // room but are added to roomFurniture and point back through root.
            GameObject _go = Instantiate(currentZone.furniture[fD.furnitureRef], Loader.ConvertFToV3(fD.furniturePos), Loader.ConvertFToQ(fD.furnitureRot));
            Furniture f = _go.GetComponent<Furniture>();
            f.furnitureRef = fD.furnitureRef;
            room.roomFurniture.Add(f);
            f.SetFurnitureLayer();
            f.furnitureSpacer.SetActive(false);
            f.root = room;
        }
        
        room.SetRoomed();
        Global.deskDirector.AddRoomBox(room.roomBox);

        // Runs after the furniture list is filled.
        room.CalculateRoomValue();


        yield return null;

        if (Global.zone.sharedIntWallRoot.childCount > 0)
        {
            // SetParent removes the child from sharedIntWallRoot, so taking child 0 each time
            // empties it. For example, 3 children take 3 iterations.
            while(Global.zone.sharedIntWallRoot.childCount != 0)
            {
                Global.zone.sharedIntWallRoot.GetChild(0).SetParent(Global.zone.sharedWallRoot);
            }
        }



        yield return null;
        yield return null;

        room.roomBox.EnableCollider(true);

        // Clearing these globals ends this room's build; the next BuildRoom sets them again.
        Global.zone.currentRoom = null;

        Global.zone.protectRoom = false;
        Global.grid.currentGrid = null;
        Global.zone.currentZone = null;

        yield return null;

        Global.zone.AcceptInternRooms();
    }
}
