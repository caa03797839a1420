/*
 * Keeps a registry of furniture (RoomInt) and items, each kind held in a pair of lists. The Obj
 * list holds every registered piece and the plain list holds those still free to claim. Furniture
 * enters through AddFurnitureRoomInt, which routes by GameObject tag. Items enter through AddItem,
 * which routes by itemRef code, and bar items with seats also enter through AddItemMulti. The Find
 * methods choose a piece by distance, and some also by room or facing; most remove what they
 * return from the plain list, so it stays out until it is added again. Awake publishes the
 * instance as Global.deskDirector.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeskDirector : MonoBehaviour {
    public LayerMask gridMask;
    public LayerMask dynamicObstacleMask;

    /// <summary>
    /// AddRI puts a RoomInt into both lists of its pair, but the RoomInt finders remove only from
    /// the plain list. So the Obj list keeps every registered piece and the plain list only the
    /// unclaimed ones. CheckRoomIntList relies on this pairing to sweep null entries from both.
    /// </summary>
    public List<RoomInt> sr_Couch = new List<RoomInt>(); //staff room
    public List<RoomInt> sr_CouchObj = new List<RoomInt>(); //staff room

    public List<RoomInt> st_Cubicle = new List<RoomInt>(); //staff toilet
    public List<RoomInt> st_CubicleObj = new List<RoomInt>(); //staff toilet

    public List<RoomInt> rr_Toilet = new List<RoomInt>(); //restroom
    public List<RoomInt> rr_ToiletObj = new List<RoomInt>(); //restroom

    public List<RoomInt> gr_Bed = new List<RoomInt>(); //guestroom
    public List<RoomInt> gr_BedObj = new List<RoomInt>(); //guestroom

    public List<RoomInt> sg_BunkBed = new List<RoomInt>(); //sharedguestroom
    public List<RoomInt> sg_BunkBedObj = new List<RoomInt>(); //sharedguestroom

    public List<RoomInt> as_Desk = new List<RoomInt>(); //arcane study
    public List<RoomInt> as_DeskObj = new List<RoomInt>(); //arcane study

    public List<RoomInt> as_RuneStage = new List<RoomInt>(); //rune stage
    public List<RoomInt> as_RuneStageObj = new List<RoomInt>(); //rune stage

    public List<RoomInt> wg_Gear = new List<RoomInt>(); //workout
    public List<RoomInt> wg_GearObj = new List<RoomInt>(); //workout

    public List<RoomInt> kr_PrepTable = new List<RoomInt>(); //kitchen
    public List<RoomInt> kr_PrepTableObj = new List<RoomInt>(); //kitchen

    public List<RoomInt> hs_Booth = new List<RoomInt>(); //staff hygien
    public List<RoomInt> hs_BoothObj = new List<RoomInt>(); //staff hygien

    public List<RoomInt> hs_Bath = new List<RoomInt>(); //spa
    public List<RoomInt> hs_BathObj = new List<RoomInt>(); //spa

    public List<RoomInt> ar_Pad = new List<RoomInt>(); //range
    public List<RoomInt> ar_PadObj = new List<RoomInt>(); //range

    public List<RoomInt> ar_Target = new List<RoomInt>(); //range
    public List<RoomInt> ar_TargetObj = new List<RoomInt>(); //range

    public List<RoomInt> is_ShopCounter = new List<RoomInt>(); //in shop
    public List<RoomInt> is_ShopCounterObj = new List<RoomInt>(); //in shop

    public List<RoomInt> is_ShopTable = new List<RoomInt>(); //in shop
    public List<RoomInt> is_ShopTableObj = new List<RoomInt>(); //in shop

    // minigame and smoking
    public List<RoomInt> gd_GamblingBox = new List<RoomInt>(); //gambling //smoking
    public List<RoomInt> gd_GamblingBoxObj = new List<RoomInt>(); //gambling

    public List<RoomInt> gd_GamblingTable = new List<RoomInt>(); //gambling
    public List<RoomInt> gd_GamblingTableObj = new List<RoomInt>(); //gambling

    public List<RoomInt> gd_GamblingServe = new List<RoomInt>(); //gambling
    public List<RoomInt> gd_GamblingServeObj = new List<RoomInt>(); //gambling

    //research room

    public List<RoomInt> rw_oven = new List<RoomInt>(); //research
    public List<RoomInt> rw_ovenObj = new List<RoomInt>(); //research

    public List<RoomInt> rw_barrel = new List<RoomInt>(); //research
    public List<RoomInt> rw_barrelObj = new List<RoomInt>(); //research

    //teleport
    public List<RoomInt> tc_portal = new List<RoomInt>(); //teleport
    public List<RoomInt> tc_portalObj = new List<RoomInt>(); //teleport

    //storage room
    public List<RoomInt> sr_Shelf = new List<RoomInt>();
    public List<RoomInt> sr_ShelfObj = new List<RoomInt>();

    //suite bed
    public List<RoomInt> vs_Bed = new List<RoomInt>();
    public List<RoomInt> vs_BedObj = new List<RoomInt>();

    #region ITEMS

    //items
    public List<Item> io_bar = new List<Item>(); // bar seats (io_barSeats)
    /// <summary>
    /// Bar items registered through AddItemMulti. ADDI will not put an item into io_bar while it is
    /// listed here, and RemoveItemMulti takes it out again.
    /// </summary>
    public List<Item> io_barAvail = new List<Item>(); // bar seats (io_barSeats)
    public List<Item> io_barObj = new List<Item>(); // cafe tables (io_tables) //also ioObjTables
    /// <summary>
    /// Free seat proxies. AddItemMulti adds only proxies with no relatedAI,
    /// FindNearestAvailableItemProxy removes the one it returns when given this list, and
    /// RemoveItemMulti drops all of an item's proxies whether occupied or not.
    /// </summary>
    public List<ItemProxy> io_barSeats = new List<ItemProxy>(); // cafe seats //also ioSeats

    public List<Item> io_receptionDesk = new List<Item>();
    public List<Item> io_receptionDeskAvail = new List<Item>();
    public List<Item> io_receptionDeskObj = new List<Item>();

    public List<Item> io_table = new List<Item>(); // cafe tables (io_tables) //also ioObjTables
    public List<Item> io_tableAvail = new List<Item>(); // cafe tables (io_tables) //also ioObjTables

    public List<Item> io_tableObj = new List<Item>(); // cafe tables (io_tables) //also ioObjTables

    public List<Item> io_bench = new List<Item>(); //lobby benches
    public List<Item> io_benchObj = new List<Item>(); //lobby benches

    public List<Item> io_pot = new List<Item>(); // alchemy potions
    public List<Item> io_potObj = new List<Item>(); // alchemy potions

    public List<Item> io_music = new List<Item>(); // music
    public List<Item> io_musicObj = new List<Item>(); // music

    public List<Item> io_activity = new List<Item>(); // activities
    public List<Item> io_activityObj = new List<Item>(); // activities
    public List<Item> io_activitySub = new List<Item>(); // bodies of activities

    public List<Item> io_infoDesk = new List<Item>(); //guest info desks
    public List<Item> io_infoDeskAvail = new List<Item>(); //guest info desks
    public List<Item> io_infoDeskObj = new List<Item>(); //guest info desks
    #endregion

    public List<Roombox> roombox = new List<Roombox>();

    /// <summary>
    /// Each roombox is held at most once: a duplicate add is ignored, and so is removing one that
    /// is not present.
    /// </summary>
    public void AddRoomBox(Roombox _incoming)
    {
        if(!roombox.Contains(_incoming))
            roombox.Add(_incoming);
    }

    public void RemoveRoomBox(Roombox _incoming)
    {
        if (roombox.Contains(_incoming))
            roombox.Remove(_incoming);
    }

    /// <summary>
    /// Publishes this instance for lookups through Global.deskDirector; Unity runs Awake before
    /// Start, so lookups made from Start onward in the same scene load find it.
    /// </summary>
    private void Awake() {
        Global.deskDirector = this;
    }

    #region ADD ITEMS
    //ADD  ITEM INDIVIDUAL
    public void ADDI(Item _i, int _num, ref bool _f, List<Item> _objList, List<Item> _list) {
        // Acts only when no earlier call in the pass has matched and _i.itemRef equals _num.
        // Setting _f then stops every later ADDI call in the same AddItem pass. On a match the
        // item always joins _objList, but it joins _list only if it is not broken.
        if (_i != null && _f == false) {
            if (_i.itemRef == _num) {
                _f = true;
                if (!_objList.Contains(_i))
                    _objList.Add(_i);

                bool _isBroken = false;
                if (_i.canBreak == true) {
                    // An item counts as broken only if it can break and its hp is exactly 0 or its
                    // state is Broken; with canBreak false it is never treated as broken.
                    if (_i.hp == 0 || _i.itemState == Item.State.Broken) {
                        _isBroken = true;
                    }              
                }

                // A broken item is pulled out of the plain list so the finders cannot hand it out,
                // and the log entry points at its GameObject.
                if (_isBroken == true) {
                    if (_list.Contains(_i))
                        _list.Remove(_i);

                    Debug.Log("Error: Removed " + _i.iName + " from list as it is broken. This should have not been added in the first place.", _i.gameObject);
                }
                else if (_isBroken == false) {
                    bool _availListApplicable = false;

                    // Only codes 0, 1 and 2 have an Avail list, and the switch below picks
                    // io_tableAvail, io_barAvail or io_receptionDeskAvail for them.
                    if (_num < 3)
                        _availListApplicable = true;

                    if (_availListApplicable == true) {
                        List<Item> _availList = null;
                        switch (_num) {
                            case 0:
                                _availList = io_tableAvail;
                                break;

                            case 1:
                                _availList = io_barAvail;
                                break;

                            case 2:
                                _availList = io_receptionDeskAvail;
                                break;
                        }

                        // An item already in its Avail list is kept out of the plain list.
                        // Example: a bar item with itemRef 1 that is already in io_barAvail joins
                        // io_barObj but not io_bar.
                        if (!_list.Contains(_i) && !_availList.Contains(_i))
                            _list.Add(_i);
                         
       
                    }
                    else if (_availListApplicable == false) {
                        if (!_list.Contains(_i))
                            _list.Add(_i);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Tries each code in turn with one shared found flag, so at most one ADDI call acts: the one
    /// whose code equals _i.itemRef. Codes 8 and 9 share the music lists, and codes 10 to 13 share
    /// the activity lists. An itemRef matching none of these codes, such as 4, 5 or 6, leaves the
    /// item unregistered, and a null item is ignored.
    /// </summary>
    public void AddItem(Item _i) {

        bool found = false;

        ADDI(_i, 0, ref found, io_tableObj, io_table);
        ADDI(_i, 1, ref found, io_barObj, io_bar);
        ADDI(_i, 2, ref found, io_receptionDeskObj, io_receptionDesk);
        ADDI(_i, 3, ref found, io_benchObj, io_bench);

        ADDI(_i, 7, ref found, io_potObj, io_pot);

        ADDI(_i, 8, ref found, io_musicObj, io_music);
        ADDI(_i, 9, ref found, io_musicObj, io_music);

        ADDI(_i, 10, ref found, io_activityObj, io_activity);
        ADDI(_i, 11, ref found, io_activityObj, io_activity);
        ADDI(_i, 12, ref found, io_activityObj, io_activity);
        ADDI(_i, 13, ref found, io_activityObj, io_activity);

        ADDI(_i, 14, ref found, io_infoDeskObj, io_infoDesk);
    }

    /// <summary>
    /// Registers a bar item (itemRef 1) as available, along with each of its seat proxies that has
    /// no relatedAI. Seats already tied to an AI stay out of io_barSeats. Any other itemRef, or a
    /// null item, does nothing.
    /// </summary>
    public void AddItemMulti(Item _i) {
        if (_i != null) {

            bool found = false;
            if(!found && _i.itemRef == 1) {
                found = true;
                if (!io_barAvail.Contains(_i))
                    io_barAvail.Add(_i);

                for (int i = 0; i < _i.multi.Length; i++) {
                    if(_i.multi[i].relatedAI == null)
                        if(!io_barSeats.Contains(_i.multi[i]))
                            io_barSeats.Add(_i.multi[i]);
                }
            }
        }
    }


    /// <summary>
    /// Undoes AddItemMulti for a bar item: the item leaves io_barAvail and each of its proxies
    /// leaves io_barSeats. Any other itemRef does nothing.
    /// </summary>
    public void RemoveItemMulti(Item _i) {

        bool found = false;
        if (!found && _i.itemRef == 1) {
            found = true;
            if (io_barAvail.Contains(_i))
                io_barAvail.Remove(_i);

            for (int i = 0; i < _i.multi.Length; i++) {
                    if (io_barSeats.Contains(_i.multi[i]))
                        io_barSeats.Remove(_i.multi[i]);
            }
        }
    }

    #endregion

    #region FIND NEAREST

    /// <summary>
    /// Finds the bench in io_bench closest to _targetVector, counting only benches strictly nearer
    /// than _radius, and removes it from io_bench. Example: with radius 5 and benches at 3 and 4
    /// units, the one at 3 is returned; with benches only at 5 or more, the result is null.
    /// </summary>
    public Item FindNearestAvailBench(Vector3 _targetVector, float _radius) {
        Item nearestItem = null;

        float _nearestDist = _radius;

        foreach (Item i in io_bench) {
            float _d = Vector3.Distance(_targetVector, i.transform.position);

            if (_d < _nearestDist) {
                nearestItem = i;
                _nearestDist = _d;
            }
        }
        if (nearestItem != null)
            io_bench.Remove(nearestItem);

        return nearestItem;
    }

    /// <summary>
    /// Measures from this director's own position, not a caller's. An item 10000 units or farther
    /// away is never picked, and an empty list gives null.
    /// </summary>
    public Item FindNearestAvailableItem(List<Item> availList) {
        Item nearestItem = null;

        float nearestDist = 10000f;

        foreach (Item i in availList) {
            float d = Vector3.Distance(transform.position, i.transform.position);

            if (d < nearestDist) {
                nearestItem = i;
                nearestDist = d;
            }
        }
        if (nearestItem != null)
            availList.Remove(nearestItem);

        return nearestItem;
    }

    /// <summary>
    /// Same search as FindNearestAvailableItem, but measured from _pos and without removing
    /// anything, so the result stays in objList.
    /// </summary>
    public Item JustFindNearestItem(List<Item> objList, Vector3 _pos) {
        Item nearestItem = null;

        float nearestDist = 10000f;

        foreach (Item i in objList) {
            float d = Vector3.Distance(_pos, i.transform.position);

            if (d < nearestDist) {
                nearestItem = i;
                nearestDist = d;
            }
        }

        return nearestItem;
    }

    /// <summary>
    /// Same search as FindNearestAvailableItem, for seat proxies: the nearest to this director
    /// within 10000 units, removed from availList before it is returned.
    /// </summary>
    public ItemProxy FindNearestAvailableItemProxy(List<ItemProxy> availList) {
        ItemProxy nearestItem = null;

        float nearestDist = 10000f;

        foreach (ItemProxy i in availList) {
            float d = Vector3.Distance(transform.position, i.transform.position);

            if (d < nearestDist) {
                nearestItem = i;
                nearestDist = d;
            }
        }
        if (nearestItem != null)
            availList.Remove(nearestItem);

        return nearestItem;
    }

    /// <summary>
    /// Claims _r when its GameObject carries tag _name and no earlier call in the pass has matched.
    /// _found is set on any tag match, even when the add is then skipped, so later tags are not
    /// tried. Unless _forceAdd is set, a RoomInt whose furniture root is the quick panel's
    /// currentRelocatingRoom is left out and logged. Duplicates are never added to either list.
    /// </summary>
    public void AddRI(string _name, RoomInt _r, List<RoomInt> objList, List<RoomInt> list, ref bool _found, bool _forceAdd) {
        if(_r != null) {
            if (_found == false) {
                if (_r.gameObject.CompareTag(_name)) {
                    _found = true;

                    bool _add = true;

                    if (!_forceAdd) {
                        if (Global.quickPanelController.currentRelocatingRoom != null) {
                        if (Global.quickPanelController.currentRelocatingRoom == _r.furniture.root) {
                                _add = false;
                                Debug.Log("Roomint's room is quickpanelCOntroller.currentRelocatingRoom, will not add to deskdirector", _r.gameObject);
                            }
                        }
                    }

                    if (_forceAdd)
                        _add = true;

                    if (_add) {
                        //no availlist for any of this
                        if (!objList.Contains(_r))
                            objList.Add(_r);

                        if (!list.Contains(_r))
                            list.Add(_r);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Routes a RoomInt to its lists by tag. BenchPress, ExerciseMat and TrainingDummy all feed the
    /// workout gear lists, and SmokingCouch shares the gambling box lists. A RoomInt whose tag is
    /// not listed here is not registered.
    /// </summary>
    public void AddFurnitureRoomInt(RoomInt _r, bool _forceAdd = false) {
        bool found = false;

        AddRI("StaffCouch", _r, sr_CouchObj, sr_Couch, ref found, _forceAdd);
        AddRI("StaffCubicle", _r, st_CubicleObj, st_Cubicle, ref found, _forceAdd);
        AddRI("Toilet", _r, rr_ToiletObj, rr_Toilet, ref found, _forceAdd);

        AddRI("Bed", _r, gr_BedObj, gr_Bed, ref found, _forceAdd);
        AddRI("BunkBed", _r, sg_BunkBedObj, sg_BunkBed, ref found, _forceAdd);

        AddRI("StudyDesk", _r, as_DeskObj, as_Desk, ref found, _forceAdd);
        AddRI("RuneStage", _r, as_RuneStageObj, as_RuneStage, ref found, _forceAdd);

        AddRI("RangePad", _r, ar_PadObj, ar_Pad, ref found, _forceAdd);
        AddRI("RangeTarget", _r, ar_TargetObj, ar_Target, ref found, _forceAdd);

        AddRI("SpaBath", _r, hs_BathObj, hs_Bath, ref found, _forceAdd);
        AddRI("ChangeBooth", _r, hs_BoothObj, hs_Booth, ref found, _forceAdd);

        AddRI("BenchPress", _r, wg_GearObj, wg_Gear, ref found, _forceAdd);
        AddRI("ExerciseMat", _r, wg_GearObj, wg_Gear, ref found, _forceAdd);
        AddRI("TrainingDummy", _r, wg_GearObj, wg_Gear, ref found, _forceAdd);

        AddRI("PrepTable", _r, kr_PrepTableObj, kr_PrepTable, ref found, _forceAdd);

        AddRI("ShopCounter", _r, is_ShopCounterObj, is_ShopCounter, ref found, _forceAdd);
        AddRI("ShopTable", _r, is_ShopTableObj, is_ShopTable, ref found, _forceAdd);

        AddRI("GamblingBox", _r, gd_GamblingBoxObj, gd_GamblingBox, ref found, _forceAdd);
        AddRI("GamblingTable", _r, gd_GamblingTableObj, gd_GamblingTable, ref found, _forceAdd);
        AddRI("GamblingServe", _r, gd_GamblingServeObj, gd_GamblingServe, ref found, _forceAdd);

        AddRI("SmokingCouch", _r, gd_GamblingBoxObj, gd_GamblingBox, ref found, _forceAdd);


        AddRI("ResearchOven", _r, rw_ovenObj, rw_oven, ref found, _forceAdd);
        AddRI("ResearchBarrel", _r, rw_barrelObj, rw_barrel, ref found, _forceAdd);

        AddRI("Portal", _r, tc_portalObj, tc_portal, ref found, _forceAdd);

        AddRI("StorageShelf", _r, sr_ShelfObj, sr_Shelf, ref found, _forceAdd);
        AddRI("SuiteBed", _r, vs_BedObj, vs_Bed, ref found, _forceAdd);

    }
    #endregion

    #region ADD FURNITURE

    /// <summary>
    /// Picks at random among the RoomInts whose distance from _transform is within 10 units of the
    /// nearest distance, rather than always the nearest, and removes the pick from availList. Pass
    /// one of the paired plain lists, because CheckRoomIntList looks up its Obj counterpart.
    /// </summary>
    public RoomInt FindNearestAvailableRoomInt(List<RoomInt> availList, Transform _transform) {
        RoomInt nearestItem = null;
        // The sweep runs first because floatDist is indexed in step with availList, and the index
        // f below reads availList directly.
        CheckRoomIntList(availList);

        float nearestDist = 10000f;
        float[] floatDist = new float[availList.Count];

        int i = 0;
        foreach (RoomInt s in availList) {
            float d = Vector3.Distance(_transform.position, s.transform.position);
            floatDist[i] = d;
            i++;


            if (d < nearestDist) {
                nearestItem = s;
                nearestDist = d;
            }
        }

        if (nearestItem != null) {
            //first get the ones we're familiar with, ie ones that are < 10f
            List<RoomInt> closeItems = new List<RoomInt>();
            for (int f = 0; f < floatDist.Length; f++) {
                // The candidate set always includes the nearest item itself (difference 0), so
                // closeItems is never empty here. Example: for distances 4, 12 and 20 the nearest
                // is 4; 12 differs by 8 and joins, 20 differs by 16 and does not.
                if(Mathf.Abs(nearestDist - floatDist[f]) < 10) {
                    closeItems.Add(availList[f]);
                }
            }
            // Unity's integer Random.Range excludes its upper bound, so rand is always a valid
            // index into closeItems.
            int rand = Random.Range(0, closeItems.Count);

            nearestItem = closeItems[rand];
            availList.Remove(nearestItem);
        }

        return nearestItem;
    }

    /// <summary>
    /// From the availList entries whose furniture root is _room, returns the one whose furniture
    /// transform is closest to this director, and removes it from availList. Returns null when the
    /// room has none.
    /// </summary>
    public RoomInt FindAvailableRoomIntInRoom(Room _room, List<RoomInt> availList) {
        RoomInt newCopy = null;
        List<RoomInt> foundCopies = new List<RoomInt>();

        foreach (RoomInt r in availList) {
            if(r.furniture.root == _room) {
                foundCopies.Add(r);
            }
        }

        if(foundCopies.Count > 0) {
            float shortDis = 99999f;
            foreach (RoomInt r in foundCopies) {
                float dist = Vector3.Distance(transform.position, r.furniture.transform.position);
                if(dist < shortDis) {
                    shortDis = dist;
                    newCopy = r;
                }
            }

            availList.Remove(newCopy);
        }

        return newCopy;
    }

    /// <summary>
    /// Returns the first target in ar_Target that belongs to _room, is turned exactly 180 degrees
    /// from _ri, lies ahead of _ri along its local z and is less than 3 units to either side.
    /// Unlike the other finders, it does not remove the result from ar_Target.
    /// </summary>
    public RoomInt FindRangeTarget(RoomInt _ri, Room _room) {
        RoomInt rangeTarget = null;
        List<RoomInt> foundCopies = new List<RoomInt>();

        foreach (RoomInt r in ar_Target) {
            if (r.furniture.root == _room) {
                foundCopies.Add(r);
            }
        }

        if (foundCopies.Count > 0) {
            for (int i = 0; i < foundCopies.Count; i++) {
                if(Quaternion.Angle(foundCopies[i].transform.rotation, _ri.transform.rotation) == 180) {
                    //same 180 angle
                    Vector3 relativePos = _ri.transform.InverseTransformPoint(foundCopies[i].transform.position);
                    if(relativePos.z > 0 && relativePos.x < 3 && relativePos.x > -3) {
                        //yes it is in the right position. z infront, x ok
                        rangeTarget = foundCopies[i];
                        break;
                    }
                }
            }
        }

        return rangeTarget;
    }

    #endregion

    /// <summary>
    /// Finds the Obj counterpart of the given list by reference, then removes null entries from
    /// both lists. The caller passes one of the paired plain lists tested below.
    /// </summary>
    public void CheckRoomIntList(List<RoomInt> i) {
        List<RoomInt> objList = null;

        if (i == sr_Couch)
            objList = sr_CouchObj;

        if (i == st_Cubicle)
            objList = st_CubicleObj;

        if (i == rw_oven)
            objList = rw_ovenObj;

        if (i == rw_barrel)
            objList = rw_barrelObj;

        if (i == rr_Toilet)
            objList = rr_ToiletObj;

        if (i == gr_Bed)
            objList = gr_BedObj;

        if (i == sg_BunkBed)
            objList = sg_BunkBedObj;

        if (i == as_Desk)
            objList = as_DeskObj;

        if (i == as_RuneStage)
            objList = as_RuneStageObj;

        if (i == wg_Gear)
            objList = wg_GearObj;

        if (i == ar_Pad)
            objList = ar_PadObj;

        if (i == ar_Target)
            objList = ar_TargetObj;

        if (i == kr_PrepTable)
            objList = kr_PrepTableObj;

        if (i == hs_Booth)
            objList = hs_BoothObj;

        if (i == hs_Bath)
            objList = hs_BathObj;

        if (i == is_ShopCounter)
            objList = is_ShopCounterObj;

        if (i == is_ShopTable)
            objList = is_ShopTableObj;

        if (i == gd_GamblingServe)
            objList = gd_GamblingServeObj;

        if (i == gd_GamblingBox)
            objList = gd_GamblingBoxObj;

        if (i == gd_GamblingTable)
            objList = gd_GamblingTableObj;

        if (i == tc_portal)
            objList = tc_portalObj;

        if (i == sr_Shelf)
            objList = sr_ShelfObj;

        if( i == vs_Bed)
            objList = vs_BedObj;

        // Both sweeps walk backward so that RemoveAt does not shift entries still waiting to be
        // checked.
        for (int r = i.Count - 1; r > -1; r--) {
            if(i[r] == null) {
                i.RemoveAt(r);
            }
        }

        for (int r = objList.Count - 1; r > -1; r--) {
            if (objList[r] == null) {
                objList.RemoveAt(r);
            }
        }
    }


}
