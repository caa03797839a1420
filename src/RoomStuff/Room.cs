/*
 * Manages one placed or previewed room: it ties grid panels, furniture, a door and the AIs
 * involved to a single RoomType and config. Placement goes through SetBlue or SetRed during
 * preview, then SetRoomed, which claims the panels and binds the furniture. NotifyInteruption
 * undoes the room's presence for AI work: it pulls each furniture interaction point out of the
 * matching availability lists on Global.deskDirector, reopens doors, clears postings and finally
 * resets every related AI. CalculateRoomValue derives value from the config's per-unit value and
 * the furniture prices.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Room : MonoBehaviour {

    public bool firstTimeDoorPlaced;

    public GameObject[] zoneFloorArr;
    public GridPanel roomDoorGrid;
    public GridPanel innerRoomDoorGrid;
    public Door door;

    /// <summary>
    /// Panels this room covers; SetRoomed, the colour setters and the flush methods all walk this
    /// list.
    /// </summary>
    public List<GridPanel> roomGrid = new List<GridPanel>();
    public List<Furniture> roomFurniture = new List<Furniture>();

    public RoomType type;
    public Vector3 centralPos;

    public Vector3 gridCubeScale;
    public Vector3 buildCubeScale;
    public Vector3 boxScale;
    public Roombox roomBox;

    public GameObject client;

    /// <summary>
    /// AIs that have an interest in this room; NotifyRelatedAIC resets each non-null entry, and
    /// SetRoomed empties the list.
    /// </summary>
    public List<AIController> relatedAIC = new List<AIController>();

    public ZoneConfig rootConfig;

    public AIController takenBy;
    public GameObject zoneFloorCombined;
    public bool placed;
    public int roomSize;
    public int roomVert;
    public int roomHori;
    public bool isBlue;

    public int value;

	public GameObject floorDecal;

    #region Animation
    [HeaderAttribute("Animation")]
    MeshDistort.Distort distort;
    MeshDistort.AnimatedDistort dAnimation;
    #endregion Animation
	public bool relocating;

    #region Qieck Show Wall
    /// <summary>
    /// Started by name, so StopCoroutine("WallAnimCo") can stop it.
    /// </summary>
    public void PlayWallAnimation()
    {
        StartCoroutine("WallAnimCo");
    }

    /// <summary>
    /// Drives the wall distortion force along Global.zone.wallCurve while i climbs from 0 to 1 in
    /// unscaled time, so it runs even when Time.timeScale is 0; with wallAnimSpeed 2 it lasts about
    /// half a second. The force is then set to 0, one more frame passes, and both distort
    /// components are disabled and destroyed, so they must be present on the object when this
    /// starts.
    /// </summary>
    public IEnumerator WallAnimCo()
    {
        distort = GetComponent<MeshDistort.Distort>();
        dAnimation = GetComponent<MeshDistort.AnimatedDistort>();
        distort.enabled = true;
        dAnimation.enabled = true;
        for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime * Global.zone.wallAnimSpeed)
        {
            distort.distort[0].force = Global.zone.wallCurve.Evaluate(i);
            yield return null;
        }
        distort.distort[0].force = 0f;
        yield return null;
        dAnimation.enabled = false;
        distort.enabled = false;
        Destroy(dAnimation);
        Destroy(distort);
    }

    #endregion Quick show wall

    public void AddAI(AIController _ai)
    {
		if(_ai == null)
		{
			Debug.LogError("Empty");
		}
        // The Contains check keeps each AI in the list at most once.
        if(!relatedAIC.Contains(_ai))
        {
            relatedAIC.Add(_ai);
        }
    }

	public void RemoveAI(AIController _ai)
	{
		if(relatedAIC.Contains(_ai))
		{
			relatedAIC.Remove(_ai);
		}
	}

    public void SetBlue()
    {
        foreach(GridPanel g in roomGrid)
        {
            // Assigning sharedMaterial swaps the material on every panel without creating a
            // per-renderer copy; isBlue records which preview colour is showing.
            g.previewFloor.GetComponent<Renderer>().sharedMaterial = Global.grid.enabledMat;
        }
        isBlue = true;
    }

    public void SetRed()
    {
        foreach (GridPanel g in roomGrid)
        {
            g.previewFloor.GetComponent<Renderer>().sharedMaterial = Global.grid.disabledMat;
        }
        isBlue = false;
    }

    /// <summary>
    /// Commits the room: every panel is marked roomed and pointed at this room, the door panels are
    /// flagged, each furniture piece is bound to this room before its SetFurniture runs, and the AI
    /// list starts empty.
    /// </summary>
    public void SetRoomed()
    {
        foreach(GridPanel g in roomGrid)
        {
            g.roomed = true;
            g.room = this;
        }
        if(roomDoorGrid != null)
        {
            roomDoorGrid.doored = true;
        }
        innerRoomDoorGrid.doored = true;

        for(int i = 0; i < roomFurniture.Count; i++)
        {
            roomFurniture[i].root = this;
            roomFurniture[i].SetFurniture();
        }
        placed = true;
        relatedAIC.Clear();
    }

    /// <summary>
    /// Only empties the list; the panels keep whatever roomed, room or occupied values they already
    /// hold.
    /// </summary>
    public void FlushPanelList()
    {
        roomGrid.Clear();
    }

    /// <summary>
    /// Resets the per-panel furniture and item markers so occupancy can be computed again from
    /// scratch.
    /// </summary>
    public void FlushInsideRoomCheck()
    {
        for (int i = 0; i < roomGrid.Count; i++)
        {
            roomGrid[i].furnitured = false;
            roomGrid[i].additionalFurnituredCount = 0;
            roomGrid[i].itemed = false;
        }
    }

    /// <summary>
    /// Removes ri from a paired pair of availability lists; List.Remove drops only the first
    /// matching entry.
    /// </summary>
    void RemoveRI(RoomInt ri, List<RoomInt> _list, List<RoomInt> _listObj)
    {
        if(_list.Contains(ri))
        {
            _list.Remove(ri);
        }
        if(_listObj.Contains(ri))
        {
            _listObj.Remove(ri);
        }
    }

    /// <summary>
    /// Takes the room out of service. Furniture with a RoomIntMulti has each of its points removed
    /// from the lists for Spa, Kitchen, GamblingDen, ItemShop, SharedGuestRoom or Storage;
    /// furniture with a single RoomInt is handled for the other listed types. Spa, GamblingDen and
    /// ItemShop appear in both branches, so furniture with either component is covered there. Room
    /// types with no case here change no lists.
    /// </summary>
    public void NotifyInteruption()
    {
        door.DecommissionDoor();
        foreach (Furniture f in roomFurniture)
        {
            RoomInt ri = f.GetComponent<RoomInt>();
            RoomIntMulti rim = f.GetComponent<RoomIntMulti>();
            if(rim != null)
            {
                for(int i = 0; i < rim.roomInts.Length; i++)
                {
                    if (type == RoomType.Spa)
                    {
                        RemoveRI(rim.roomInts[i], Global.deskDirector.hs_Bath, Global.deskDirector.hs_BathObj);
                    }
                    if (type == RoomType.Kitchen)
                    {
                        RemoveRI(rim.roomInts[i], Global.deskDirector.kr_PrepTable, Global.deskDirector.kr_PrepTableObj);
                        // Kitchen prep tables also stop their particle emission.
                        SyleTor.EnableEmission(rim.roomInts[i].fx, false);
                    }
                    if (type == RoomType.GamblingDen)
                    {
                        RemoveRI(rim.roomInts[i], Global.deskDirector.gd_GamblingServe, Global.deskDirector.gd_GamblingServeObj);
                        RemoveRI(rim.roomInts[i], Global.deskDirector.gd_GamblingTable, Global.deskDirector.gd_GamblingTableObj);
                    }
                    if (type == RoomType.ItemShop)
                    {
                        RemoveRI(rim.roomInts[i], Global.deskDirector.is_ShopTable, Global.deskDirector.is_ShopTableObj);
                    }
                    if (type == RoomType.SharedGuestRoom)
                    {
                        RemoveRI(rim.roomInts[i], Global.deskDirector.sg_BunkBed, Global.deskDirector.sg_BunkBedObj);
                    }
                    if (type == RoomType.Storage)
                    {
                        RemoveRI(rim.roomInts[i], Global.deskDirector.sr_Shelf, Global.deskDirector.sr_ShelfObj);
                    }
                }
            }
            if(ri != null)
            {
                if (type == RoomType.GuestRoom)
                {
                    RemoveRI(ri, Global.deskDirector.gr_Bed, Global.deskDirector.gr_BedObj);
                }
                if (type == RoomType.RestRoom)
                {
                    RemoveRI(ri, Global.deskDirector.rr_Toilet, Global.deskDirector.rr_ToiletObj);
                }
                if (type == RoomType.Study)
                {
                    RemoveRI(ri, Global.deskDirector.as_Desk, Global.deskDirector.as_DeskObj);
                    RemoveRI(ri, Global.deskDirector.as_RuneStage, Global.deskDirector.as_RuneStageObj);
                }
                if (type == RoomType.Gymnasium)
                {
                    RemoveRI(ri, Global.deskDirector.wg_Gear, Global.deskDirector.wg_GearObj);
                }
                if (type == RoomType.ArcheryRange)
                {
                    RemoveRI(ri, Global.deskDirector.ar_Pad, Global.deskDirector.ar_PadObj);
                    RemoveRI(ri, Global.deskDirector.ar_Target, Global.deskDirector.ar_TargetObj);
                }
                if (type == RoomType.Spa)
                {
                    RemoveRI(ri, Global.deskDirector.hs_Booth, Global.deskDirector.hs_BoothObj);
                }
                if (type == RoomType.GamblingDen)
                {
                    RemoveRI(ri, Global.deskDirector.gd_GamblingBox, Global.deskDirector.gd_GamblingBoxObj);
                }
                if (type == RoomType.Workshop)
                {
                    RemoveRI(ri, Global.deskDirector.rw_oven, Global.deskDirector.rw_ovenObj);
                    RemoveRI(ri, Global.deskDirector.rw_barrel, Global.deskDirector.rw_barrelObj);
                }
                if (type == RoomType.ItemShop)
                {
                    RemoveRI(ri, Global.deskDirector.is_ShopCounter, Global.deskDirector.is_ShopCounterObj);
                }
                if (type == RoomType.Suite)
                {
                    RemoveRI(ri, Global.deskDirector.vs_Bed, Global.deskDirector.vs_BedObj);
                }
                if (type == RoomType.StaffRoom)
                {
                    RemoveRI(ri, Global.deskDirector.sr_Couch, Global.deskDirector.sr_CouchObj);
                }
                if (type == RoomType.StaffTrainingRoom)
                {
                    RemoveRI(ri, Global.deskDirector.st_Cubicle, Global.deskDirector.st_CubicleObj);
                }
            }
        }

        // Second pass over the same furniture: opens interaction doors, sends bench presses back
        // by coroutine, and clears the AI posted at each point.
        foreach (Furniture f in roomFurniture)
        {
            RoomInt ri = f.GetComponent<RoomInt>();
            if(ri != null)
            {
                if (ri.doorAnim != null)
                {
                    ri.DecommissionDoor();
                }
                BenchPress a = ri.GetComponent<BenchPress>();
                if (a != null)
                {
                    a.StartCoroutine("SmoothReturn");
                }
                ri.posted = null;
            }
        }

        // Related AIs are reset last, after their interaction points have left the lists.
        NotifyRelatedAIC();
    }

    public void RunTaskScript()
    {
        foreach (Furniture f in roomFurniture)
        {
            TaskScript ri = f.GetComponent<TaskScript>();
            if (ri != null)
            {
                ri.PerformAllActions();
            }
        }
    }

    public void NotifyRelatedAIC()
    {
        for(int i = 0; i < relatedAIC.Count; i++)
        {
            if (relatedAIC[i] != null)
            {
                Global.aiReset.Reset(relatedAIC[i]);
            }
        }
    }

    /// <summary>
    /// Worked example: roomUnitValue 10 and roomSize 6 give 60; furniture priced 25 and 15 bring
    /// value to 100. With no furniture the value is the unit value times the size.
    /// </summary>
    public void CalculateRoomValue()
    {
        int result = rootConfig.roomUnitValue * roomSize;
        for (int i = 0; i < roomFurniture.Count; i++)
        {
            result += roomFurniture[i].GetComponent<Furniture>().price;
        }
        value = result;
    }

    public void SetGridUnoccupied()
    {
        foreach(GridPanel gp in roomGrid)
        {
            gp.occupied = false;
        }
    }

    /// <summary>
    /// Unity stores enum fields by their integer value, so inserting a member above existing ones
    /// would shift saved values.
    /// </summary>
    public enum RoomType
    {
        None, GuestRoom, RestRoom, StaffRoom, Kitchen, Study, Gymnasium, Workshop, Office, Spa, ItemShop, GamblingDen, Blacksmith, Suite, Storage, Portal, Distillery, StaffTrainingRoom, SharedGuestRoom, ArcheryRange
    };
}
