/*
 * Manages one placeable piece of furniture from placement preview through use, wear, breakage,
 * repair or replacement, and relocation. Placement finishes in SetItemed, which marks the grid
 * panels under the footprint as occupied and turns on obstacles; ItemPlaced then registers the
 * item with Global.deskDirector. Each Use counts a user and, for breakable items, applies wear;
 * when hp reaches zero, ShowBreak swaps in the broken model, Damaged removes the item from the
 * director's per-type lists and resets the AI tied to it, and a repair job is queued. Repair and
 * ReplaceWithNew restore hp, and only Repair re-registers through ItemPlaced, while Relocating and
 * the mouse handlers drive relocation and selection.
 */
using System.Collections.Generic;
using Apex.WorldGeometry;
using UnityEngine;
using UnityEngine.EventSystems;

public class Item : MonoBehaviour
{
    /// <summary>
    /// Awake sets Placement, SetItemed, Repair and ReplaceWithNew set Active, Damaged sets Broken,
    /// and OnMouseDown during relocation returns the item to Placement.
    /// </summary>
    public enum State
    {
        None = 0,
        Placement = 1,
        Active = 2,
        Broken = 3
    }

    
    /// <summary>
    /// Type code that picks the branches in ItemPlaced, Damaged, Relocating and ReplaceWithNew: 0
    /// uses the table lists and Table component, 1 the bar lists and Bar component, 2 the
    /// reception-desk lists, 3 the bench lists, 7 the pot lists, 8 and 9 the music lists, 10 to 13
    /// the activity lists.
    /// </summary>
    public int itemRef;
    public string iName;
    public List<ObsExtension> obsToDisable = new List<ObsExtension>();
    public State itemState;

    /// <summary>
    /// Its children mark the footprint; SetItemed raycasts down from each child not tagged
    /// ItemSpacer to find the grid panels covered.
    /// </summary>
    public GameObject itemSpacer;
    public Vector3[] spacerPoints;

    public bool canBeBuiltInRooms;
    public bool mustBeBuiltOnWalls;

    /// <summary>
    /// Overlap counter kept within 0 to 100 by AddCollision and RemoveCollision, so extra removals
    /// leave it at 0 instead of going negative.
    /// </summary>
    [HideInInspector] public int collisionCount;
    public Renderer[] subRenderer;
    public Material subEnabledMat;
    public Material subDisabledMat;
    public Material subSelectedMat;
    /// <summary>
    /// Recoloured with the placer's green or red arrow material by SetPlacerMaterial.
    /// </summary>
    public Renderer[] placerAndArrow;

    public int price;
    [HideInInspector] public bool paid;
    public float protectionSphereScale = 1f;
    /// <summary>
    /// AI tied to this item through Add and Remove; Damaged and Relocating reset each non-null
    /// entry and then empty the list.
    /// </summary>
    public List<AIController> relatedAI;
    /// <summary>
    /// Local-space offset added by GetCenterPoint.
    /// </summary>
    public Vector3 centerPositionAddValue = Vector3.zero;
    public bool showUsedTime = true;
    [HideInInspector] public ItemStatusBox isb;

    public bool placed;
    public bool canUtilizeItemSpacer;
    private BoxCollider boxCollider;
    /// <summary>
    /// Raised by Use and set back to 0 by ReplaceWithNew.
    /// </summary>
    public int users;

    //Repair
    public bool canBreak;
    public GameObject brokenObj;
    /// <summary>
    /// Kept within 0 to hpMax by every damage method.
    /// </summary>
    public float hp;
    /// <summary>
    /// Lowered by each Repair and restored to originalMaxHP only by ReplaceWithNew.
    /// </summary>
    public float hpMax;
    public float originalMaxHP;
    /// <summary>
    /// Floor for hpMax when Repair shrinks it.
    /// </summary>
    public float minMaxHP;
    /// <summary>
    /// Wear taken per Use through the parameterless Damage.
    /// </summary>
    public float damageAmount;
    /// <summary>
    /// Decal created by ShowDamageDecal at 40% health or below and destroyed above that.
    /// </summary>
    [HideInInspector] public GameObject damageShow;
    /// <summary>
    /// Broken model instance from ShowBreak; while it exists no second copy is spawned, and Repair
    /// and ReplaceWithNew destroy it.
    /// </summary>
    private GameObject spawnedBrokenObj;
    public Renderer mainMesh;
    public Vector3 panelRefOffSet;

    //Obs
    public List<DynamicObstacle> obs = new List<DynamicObstacle>();
    /// <summary>
    /// Each entry is evaluated by CheckIfExtObs.
    /// </summary>
    public List<ObsExtension> obsExtList = new List<ObsExtension>();

    /// <summary>
    /// TransformVector applies the item's rotation and scale but not its position, so the offset
    /// turns with the item: an offset of (0,0,1) on an unscaled item rotated 90° about Y lands one
    /// unit along world +X.
    /// </summary>
    public Vector3 GetCenterPoint()
    {
        Vector3 v = transform.position + transform.TransformVector(centerPositionAddValue);
        return v;
    }

    public bool hasMulti;
    public ItemProxy[] multi;

    /// <summary>
    /// The Contains check keeps relatedAI free of duplicates.
    /// </summary>
    public void Add(AIController _ai)
    {
        if (!relatedAI.Contains(_ai))
        {
            relatedAI.Add(_ai);
        }
    }

    public void Remove(AIController _ai)
    {
        if (relatedAI.Contains(_ai))
        {
            relatedAI.Remove(_ai);
        }
    }
	

    /// <summary>
    /// Also reached from Repair, so a repaired item is registered again; an item with itemRef 0
    /// must carry a Table component.
    /// </summary>
    public void ItemPlaced()
    {
        //Parent it
        transform.SetParent(Global.itemPlacer.itemRoot);

        //Add it Managers
        Global.deskDirector.AddItem(this);

        // Clears the flag that Relocating sets on tables.
        if (itemRef == 0)      //Is it Table
        {
            GetComponent<Table>().relocating = false;

        }
    }

    /// <summary>
    /// Load path: instead of calling AddItem on the director, a table is put straight into
    /// io_tableObj and io_tableAvail, each at most once; other types are only reparented.
    /// </summary>
    public void ItemPlacedFromLoadWithDetail()
    {
        //Parent it
        transform.SetParent(Global.itemPlacer.itemRoot);

        if (itemRef == 0)
        {
            if (!Global.deskDirector.io_tableObj.Contains(this))
            {
                Global.deskDirector.io_tableObj.Add(this);
            }

            if (!Global.deskDirector.io_tableAvail.Contains(this))
            {
                Global.deskDirector.io_tableAvail.Add(this);
            }

            GetComponent<Table>().relocating = false;
        }

    }

    public void ItemDestroyed()
    {
    }

    public void CheckRadiusOn()
    {
    }

    public void CheckRadiusOff()
    {
    }
	
	/// <summary>
	/// Wear is applied only to items with canBreak set; users counts every use.
	/// </summary>
	public void Use(){
		users++;
		
		if(canBreak){
			Damage();
		}
	}
	
	/// <summary>
	/// The huge fixed amount clamps hp to 0, forcing the full break path from the inspector.
	/// </summary>
	[ContextMenu("Break Item")]
	public void BreakItemDev(){
		DoFixedDamage(1000000000);
	}

    /// <summary>
    /// The state check makes a second call do nothing until Repair or ReplaceWithNew sets Active
    /// again; the done flag lets only one itemRef branch run.
    /// </summary>
    public void Damaged()
    {
        if (itemState != State.Broken)
        {
            itemState = State.Broken;

            bool done = false;
            if (!done && itemRef == 0)     //Table
            {
                done = true;

                if (Global.deskDirector.io_table.Contains(this))
                {
                    Global.deskDirector.io_table.Remove(this);
                }

				if (Global.deskDirector.io_tableObj.Contains(this)){
					Global.deskDirector.io_tableObj.Remove(this);					
				}
				
				if (Global.deskDirector.io_tableAvail.Contains(this)){
					Global.deskDirector.io_tableAvail.Remove(this);					
				}


                // A broken table also leaves the food order queue and drops its plates, so no
                // order stays pointed at it.
                if (Global.foodOrderQueue.orderQueue.Contains(this))
                {
                    Global.foodOrderQueue.orderQueue.Remove(this);
                }

                GetComponent<Table>().FlushPlates();
            }

            if (!done && itemRef == 1)     //Bar
            {
                done = true;
                // A bar leaves the multi-item registry and loses its pending drink orders before
                // its lists are updated.
                Global.deskDirector.RemoveItemMulti(this);

                GetComponent<Bar>().drinkOrderQueue.Clear();

                if (Global.deskDirector.io_bar.Contains(this))
                {
                    Global.deskDirector.io_bar.Remove(this);
                }

				if (Global.deskDirector.io_barObj.Contains(this)){
					Global.deskDirector.io_barObj.Remove(this);					
				}
				
                GetComponent<Bar>().FlushMugs();

            }

            if (!done && itemRef == 2)
            {
                done = true;

                if (Global.deskDirector.io_receptionDesk.Contains(this))
                {
                    Global.deskDirector.io_receptionDesk.Remove(this);
                }
				
				if (Global.deskDirector.io_receptionDeskObj.Contains(this)){
					Global.deskDirector.io_receptionDeskObj.Remove(this);					
				}
				
				if (Global.deskDirector.io_receptionDeskAvail.Contains(this)){
					Global.deskDirector.io_receptionDeskAvail.Remove(this);					
				}
            }

            if (!done && itemRef == 3)      //Bench
            {
                done = true;

                if (Global.deskDirector.io_bench.Contains(this))
                {
                    Global.deskDirector.io_bench.Remove(this);
                }
				
				if (Global.deskDirector.io_benchObj.Contains(this)){
					Global.deskDirector.io_benchObj.Remove(this);					
				}
            }

            if (!done)
            {
                if (itemRef == 8 || itemRef == 9)   //Music
                {
                    done = true;

                    if (Global.deskDirector.io_music.Contains(this))
                    {
                        Global.deskDirector.io_music.Remove(this);
                    }
                    if (Global.deskDirector.io_musicObj.Contains(this))
                    {
                        Global.deskDirector.io_musicObj.Remove(this);
                    }
                }
            }

            if (!done && (itemRef >= 10 && itemRef <= 13))    //3rd department 
            {
                done = true;

                if (Global.deskDirector.io_activity.Contains(this))
                {
                    Global.deskDirector.io_activity.Remove(this);
                }

                if (Global.deskDirector.io_activityObj.Contains(this))
                {
                    Global.deskDirector.io_activityObj.Remove(this);
                }

                if (Global.deskDirector.io_activitySub.Contains(this))
                {
                    Global.deskDirector.io_activitySub.Remove(this);
                }
            }

            // CallForRepairs calls this with hp still above zero, so the broken-down message
            // appears only for real wear-outs.
            if (hp <= 0)
            {
                QuickMsg qMsg = new QuickMsg();
                qMsg.colorRef = 0;
                qMsg.textContent = iName + " has broken down.";
                Global.quickMsgController.AddMsg(qMsg);
            }


            // Each AI using the item is reset so none keeps working on a broken item; the list is
            // then emptied.
            foreach (AIController ai in relatedAI)
            {
                if (ai != null)
                {
                    Global.aiReset.Reset(ai);
                }
            }
            relatedAI.Clear();

            // Breakable items must carry a RepairController, whose statusPoint anchors the warning
            // box.
            if (canBreak)
            {
                isb = Global.bubble.AddItemStatusBox(GetComponent<RepairController>().statusPoint, 0);
                isb.SetWarning();
            }
        }
    }

    /// <summary>
    /// Unregisters the item while it is being moved, like Damaged but without changing state, also
    /// covering itemRef 4, which has no lists, and 7, and clearing the activePosted flag on a piano
    /// or stage; the collider is switched off, and hp then decides whether the item stays broken or
    /// loses its status box.
    /// </summary>
    public void Relocating()
    {
        bool done = false;

        // Same layer OnMouseDown gives the root and sub renderers during relocation.
        mainMesh.gameObject.layer = 8;
        if (!done && itemRef == 0)      //Table
        {
            done = true;

            if (Global.deskDirector.io_table.Contains(this))
            {
                Global.deskDirector.io_table.Remove(this);
            }

			if (Global.deskDirector.io_tableObj.Contains(this)){
				Global.deskDirector.io_tableObj.Remove(this);					
			}
			
			if (Global.deskDirector.io_tableAvail.Contains(this)){
				Global.deskDirector.io_tableAvail.Remove(this);					
			}
			

            if (Global.foodOrderQueue.orderQueue.Contains(this))
            {
                Global.foodOrderQueue.orderQueue.Remove(this);
            }

            GetComponent<Table>().FlushPlates();
            // ItemPlaced clears this again once the table is set down.
            GetComponent<Table>().relocating = true;
        }

        if (!done && itemRef == 1)      //Bar
        {
            done = true;
            Global.deskDirector.RemoveItemMulti(this);
            GetComponent<Bar>().drinkOrderQueue.Clear();
            GetComponent<Bar>().FlushMugs();

            if (Global.deskDirector.io_bar.Contains(this))
            {
                Global.deskDirector.io_bar.Remove(this);
            }

			if (Global.deskDirector.io_barObj.Contains(this)){
				Global.deskDirector.io_barObj.Remove(this);					
			}
			
        }

        if (!done && itemRef == 2)
        {
            done = true;

            if (Global.deskDirector.io_receptionDesk.Contains(this))
            {
                Global.deskDirector.io_receptionDesk.Remove(this);
            }
			
			if (Global.deskDirector.io_receptionDeskObj.Contains(this)){
				Global.deskDirector.io_receptionDeskObj.Remove(this);					
			}
			
			if (Global.deskDirector.io_receptionDeskAvail.Contains(this)){
				Global.deskDirector.io_receptionDeskAvail.Remove(this);					
			}
        }

        if (!done && itemRef == 3)      //Bench
        {
            done = true;

            if (Global.deskDirector.io_bench.Contains(this))
            {
                Global.deskDirector.io_bench.Remove(this);
            }
			
			if (Global.deskDirector.io_benchObj.Contains(this)){
				Global.deskDirector.io_benchObj.Remove(this);					
			}
        }

        if (!done && itemRef == 4)
        {
            done = true;
        }

        if (!done && itemRef == 7)      //Bench
        {
            done = true;

            if (Global.deskDirector.io_pot.Contains(this))
            {
                Global.deskDirector.io_pot.Remove(this);
            }
			
			if (Global.deskDirector.io_potObj.Contains(this)){
				Global.deskDirector.io_potObj.Remove(this);					
			}
        }


        if (!done && (itemRef == 8 || itemRef == 9))   //Music
        {
            done = true;

            if (itemRef == 8)
            {
                GetComponent<Piano>().activePosted = false;
            }

            if (itemRef == 9)
            {
                GetComponent<PerformStage>().activePosted = false;
            }

            if (Global.deskDirector.io_music.Contains(this))
            {
                Global.deskDirector.io_music.Remove(this);
            }
            if (Global.deskDirector.io_musicObj.Contains(this))
            {
                Global.deskDirector.io_musicObj.Remove(this);
            }
        }

        if (!done && (itemRef >= 10 && itemRef <= 13))    //3rd department 
        {
            done = true;

            if (Global.deskDirector.io_activity.Contains(this))
            {
                Global.deskDirector.io_activity.Remove(this);
            }

            if (Global.deskDirector.io_activityObj.Contains(this))
            {
                Global.deskDirector.io_activityObj.Remove(this);
            }

            if (Global.deskDirector.io_activitySub.Contains(this))
            {
                Global.deskDirector.io_activitySub.Remove(this);
            }
        }

        //Reset the AI that use it

        foreach (AIController ai in relatedAI)
        {
            if (ai != null)
            {
                Global.aiReset.Reset(ai);
            }
        }
        relatedAI.Clear();


        GetComponent<BoxCollider>().enabled = false;
        // A worn-out item stays broken through the move; Damaged only acts if the state is not
        // already Broken.
        if (hp == 0)
        {
            Damaged();
        }
        else if (hp > 0)
        {
            if (isb != null)
            {
                isb.EndBox();
                isb = null;

            }
        }
    }

    /// <summary>
    /// Requires a BoxCollider; it starts disabled and as a trigger while the item is being placed,
    /// and CallForRepairs enables it.
    /// </summary>
    private void Awake()
    {
        boxCollider = GetComponent<BoxCollider>();

        boxCollider.enabled = false;
        boxCollider.isTrigger = true;
        itemState = State.Placement;
    }
	
	/// <summary>
	/// Assigning sharedMaterial swaps the material slot without creating a per-renderer material
	/// copy.
	/// </summary>
	void SetPlacerMaterial(bool _green){
		if(_green){
			for(int i=0; i<placerAndArrow.Length; i++){
				placerAndArrow[i].sharedMaterial = Global.itemPlacer.arrowGreenMat;
            }
        }else if(!_green){
			for(int i=0; i<placerAndArrow.Length; i++){
				placerAndArrow[i].sharedMaterial = Global.itemPlacer.arrowRedMat;
			}
		}
	}

    public void ItemDisabled()
    {
        SetPlacerMaterial(false);
    }

    public void ItemEnabled()
    {
        SetPlacerMaterial(true);
    }

    /// <summary>
    /// Only direct children are visited; FreezeLayer-tagged children keep their layer. mainMesh and
    /// the sub renderers are reset to 0 after the loop, so they end on 0 even if they are among
    /// those children.
    /// </summary>
    public void SetItemLayer()
    {
        gameObject.layer = 25;
        foreach (Transform t in transform)
        {
            if (!t.CompareTag("FreezeLayer"))
            {
                t.gameObject.layer = 25;
            }
        }

        mainMesh.gameObject.layer = 0;
        for (int i = 0; i < subRenderer.Length; i++)
        {
            subRenderer[i].gameObject.layer = 0;
        }
    }

    /// <summary>
    /// Each footprint point casts from one unit above, straight down for up to 4 units on the grid
    /// mask; any hit must carry a GridPanel. The item is added to each panel once and the panel is
    /// marked itemed, which CheckIfExtObs later reads.
    /// </summary>
    public void SetItemed()
    {
        placed = true;
        foreach (Transform t in itemSpacer.transform){
            if (!t.CompareTag("ItemSpacer")){
                RaycastHit rHit;
                if (Physics.Raycast(t.position + Vector3.up, Vector3.down, out rHit, 4, Global.deskDirector.gridMask)){

                    GridPanel gp = rHit.transform.GetComponent<GridPanel>();

                    if (!gp.itemsRelated.Contains(this)){
                        gp.itemsRelated.Add(this);
                        gp.itemed = true;
                    }
                }
            }
        }

        // Obstacles come on only after the grid is marked, and the item turns Active last.
        UpdateObstacles(true);
        itemState = State.Active;
    }

    public void AddCollision()
    {
        collisionCount++;
        collisionCount = Mathf.Clamp(collisionCount, 0, 100);
    }

    public void RemoveCollision()
    {
        collisionCount--;
        collisionCount = Mathf.Clamp(collisionCount, 0, 100);
    }

    /// <summary>
    /// SendMessage reaches every component on this GameObject with that method; Item's own empty
    /// version guarantees a receiver.
    /// </summary>
    public void SetRelocateOn()
    {
        SendMessage("CheckRadiusOn");
    }

    public void SetRelocateOff()
    {
        // The item currently being relocated keeps its radius display on.
        if (Global.relocate.tobeReItem != this)
        {
            SendMessage("CheckRadiusOff");
        }
    }
    /// <summary>
    /// ratio is hp over the original maximum; at 0.4 or below the decal appears with Fade =
    /// ratio/0.4 + 0.5, e.g. hp 20 of 100 gives 0.2/0.4 + 0.5 = 1.0, ranging from 0.5 at zero hp to
    /// 1.5 at the threshold.
    /// </summary>
    public void ShowDamageDecal(){
        float ratio = hp / originalMaxHP;
        if (ratio <= 0.4f){
            if (damageShow == null){
                damageShow = Instantiate(Global.repair.damageFXObj, transform.position, transform.rotation, transform);
                // Random Y rotation varies the decal between items, and LimitTo keeps it on the
                // main mesh.
                damageShow.transform.localEulerAngles = new Vector3(0, Random.Range(0f, 360f), 0);
                damageShow.GetComponent<ThreeEyedGames.Decal>().Fade = 0;
                damageShow.GetComponent<ThreeEyedGames.Decal>().LimitTo = mainMesh.gameObject;
                damageShow.SetActive(true);
            }

            float intensity = ratio / 0.4f;
            intensity = intensity + 0.5f;
            damageShow.GetComponent<ThreeEyedGames.Decal>().Fade = intensity;
        }else if (ratio > 0.4f){
            if (damageShow != null){
                Destroy(damageShow.gameObject);
                damageShow = null;
            }
        }
    }
	
	/// <summary>
	/// Subtracts an absolute amount; the break sequence is swap model, unregister, then queue
	/// repair.
	/// </summary>
	public void DoFixedDamage(float _amount)
	{
		hp = hp - _amount;
		hp = Mathf.Clamp(hp, 0, hpMax);

        ShowDamageDecal();

		if(hp <= 0)
		{
			ShowBreak();
			
			Damaged();
			
			Global.repair.AddRepairJob(GetComponent<RepairController>());
		}
	}
	
    /// <summary>
    /// Takes a fraction of hpMax: with hpMax 80 and _amount 0.25, hp drops by 20.
    /// </summary>
    public void Damage(float _amount)
    {
        hp = hp - (hpMax * _amount);
        hp = Mathf.Clamp(hp, 0, hpMax);

        ShowDamageDecal();

        if (hp <= 0)
        {
            ShowBreak();

            Damaged();

            Global.repair.AddRepairJob(GetComponent<RepairController>());
        }
    }

    /// <summary>
    /// Per-use wear of damageAmount, with the same clamp and break sequence as the other damage
    /// methods.
    /// </summary>
    public void Damage()
    {
        hp = hp - damageAmount;
        hp = Mathf.Clamp(hp, 0, hpMax);
        ShowDamageDecal();

        if (hp <= 0)
        {
            ShowBreak();

            Damaged();

            Global.repair.AddRepairJob(GetComponent<RepairController>());
        }
    }

    /// <summary>
    /// Each repair shrinks the maximum by the current difficulty's recovery factor, clamped between
    /// minMaxHP and originalMaxHP, then fills hp to it: hpMax 100 with factor 0.9 becomes 90, and
    /// repeated repairs stop at minMaxHP. If hpMax has fallen to 40% of the original or less, the
    /// final ShowDamageDecal keeps the decal.
    /// </summary>
    public void Repair(float _skill)
    {
        if (isb != null)
        {
            isb.EndBox();
            isb = null;
        }

        hpMax = hpMax * Global.difficulty.repairRecoveryAmount[Global.currentDifficulty];
        hpMax = Mathf.Clamp(hpMax, minMaxHP, originalMaxHP);
        hp = hpMax;

        if (spawnedBrokenObj != null)
        {

            spawnedBrokenObj.SetActive(false);
            mainMesh.enabled = true;
            Destroy(spawnedBrokenObj.gameObject);
        }

        GetComponent<RepairController>().assigned = null;
        itemState = State.Active;
        ItemPlaced();
        ShowDamageDecal();
    }

    /// <summary>
    /// Charges the full price and refunds price × itemRefundAmount × (hpMax / originalMaxHP), read
    /// before hpMax is reset: price 100, refund rate 0.5 and hpMax 60 of 100 give back 30. Only
    /// handyman AIs are reset, and relatedAI is not cleared.
    /// </summary>
    public void ReplaceWithNew()
    {
        Global.repair.ItemReplacedCheckIfQueuedForRepair(GetComponent<RepairController>());

        users = 0;

        Global.itemPlacer.ClickNext();
        
        

        Global.money.AddGold(-price, transform.position);
        Global.money.AddRefundGold(price * Global.itemRefundAmount * (hpMax / originalMaxHP), transform.position + Vector3.up);
        Global.policy.thisMonth.furnitureConstruction += price;
        Global.policy.thisMonth.refund += (price * Global.itemRefundAmount) * (hpMax / originalMaxHP);
        hpMax = originalMaxHP;
        hp = hpMax;

        if (isb != null)
        {
            isb.EndBox();
            isb = null;
        }

        if (spawnedBrokenObj != null)
        {
            spawnedBrokenObj.SetActive(false);
            mainMesh.enabled = true;
            Destroy(spawnedBrokenObj.gameObject);

        }
        ShowDamageDecal();

        for(int i=0; i<relatedAI.Count; i++){
            AI_handyman h = relatedAI[i].GetComponent<AI_handyman>();
            if (h != null){
                Global.aiReset.Reset(relatedAI[i]);
                Debug.Log("Reset Handyman");
            }
            
        }
        
        if (itemRef == 0)
        {
            GetComponent<Table>().FlushPlates();
        }


        if (itemRef == 1)
        {
            GetComponent<Bar>().FlushMugs();
        }

        if (canBreak)
        {
            GetComponent<RepairController>().assigned = null;
        }
     
        itemState = State.Active;
    }

    /// <summary>
    /// Forces the broken state whatever the hp, queues a repair, then finishes the placement flow:
    /// the placer state, layers, spacer, grid block, panel, tavern value and placer selection are
    /// updated, and the collider is switched on.
    /// </summary>
    public void CallForRepairs()
    {
        Damaged();
        Global.repair.AddRepairJob(GetComponent<RepairController>());

        Global.itemPlacer.CalledForRepairs();
        SetItemLayer();
        itemSpacer.SetActive(false);

        Global.grid.BlockCurrentGrid();
        Global.panel.HideItemPlacerPanel();
        Global.tavern.CalculateTavernValue();

        Global.itemPlacer.placedItem.Clear();
        Global.itemPlacer.currentItem = null;

        SendMessage("CheckRadiusOff");

        GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Spawns the broken model once as a child and hides the main mesh until Repair or
    /// ReplaceWithNew.
    /// </summary>
    void ShowBreak()
    {
        if (brokenObj != null && spawnedBrokenObj == null)
        {
            mainMesh.enabled = false;
            spawnedBrokenObj = Instantiate(brokenObj, transform.position, transform.localRotation, transform);
        }
    }

    /// <summary>
    /// Outside relocation, the highlight layer is used only when no panel, mid-game report or quake
    /// is active and the mouse is over the game scene; pointers over UI are ignored.
    /// </summary>
    public void OnMouseEnter()
    {
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        if (!Global.relocate.isRelocating)
        {
            bool passThru = true;
            if (Global.panel.somePanelIsOn)
            {
                passThru = false;
            }

            if (Global.midGameReport.isMidReporting)
            {
                passThru = false;
            }

            if (Global.earthQuake.midQuake)
            {
                passThru = false;
            }

            if (!Global.controller.mouseIsOverGameScene)
            {
                passThru = false;
            }

            if (passThru)
            {
                mainMesh.gameObject.layer = 26;
            }
            else if (!passThru)
            {
                mainMesh.gameObject.layer = 0;
            }
        }
    }

    /// <summary>
    /// Restores the green placer material and drops the highlight layer.
    /// </summary>
    public void OnMouseExit()
    {
        ItemEnabled();
        mainMesh.gameObject.layer = 0;
    }

    /// <summary>
    /// Ignored during the tutorial and over UI. In relocation mode the item goes back to Placement
    /// and is handed to the relocate controller; otherwise, if none of the listed modes or panels
    /// is active, the AI quick panel is asked to close before the item panel opens.
    /// </summary>
    public void OnMouseDown()
    {
        if (!Global.tutorialController.midTutorial)
        {
            if (EventSystem.current.IsPointerOverGameObject())
                return;

            if (Global.relocate.isRelocating)
            {
                itemState = State.Placement;
                itemSpacer.SetActive(true);
                gameObject.layer = 8;

                for (int i = 0; i < subRenderer.Length; i++)
                {
                    subRenderer[i].gameObject.layer = 8;
                }

                Global.relocate.SelectRelocateItem(this);

                
            }
            else if (!Global.relocate.isRelocating)
            {
                bool passThru = true;
                if (Global.panel.somePanelIsOn)
                {
                    passThru = false;
                }

                if (Global.midGameReport.isMidReporting)
                {
                    passThru = false;
                }

                if (Global.earthQuake.midQuake) {
                    passThru = false;
                }

                if (Global.aiQuickPanel.midAreaEdit) {
                    passThru = false;
                }

                if (Global.panel.blueprintPanelOn)
                {
                    passThru = false;
                }

                if (Global.tavern.nameSettingNow)
                {
                    passThru = false;
                } 

                if (Global.quickPanelController.waitingForV)
                {
                    passThru = false;
                }

                if (passThru)
                {

                    Global.aiQuickPanel.RequestClose();
                }
                if (passThru)
                {
                    Global.quickPanelController.ShowItemPanel(this);
                }
            }
        }

    }

    public void Interupt()
    {
    }

    /// <summary>
    /// ItemDestroyed goes out to all components before Destroy, which takes effect at the end of
    /// the frame.
    /// </summary>
    public void Trash()
    {
        SendMessage("ItemDestroyed");
        Destroy(gameObject);
    }

    /// <summary>
    /// An extension's obstacle is turned off as soon as one check point has no grid panel or lands
    /// on a panel that is roomed or itemed; otherwise it is turned on. For example, points on a
    /// free panel and an itemed panel turn it off at the second point.
    /// </summary>
    public void CheckIfExtObs()   
    {
        for(int i=0; i<obsExtList.Count; i++)
        {
            bool shouldBeDisabled = false;

            for (int x = 0; x < obsExtList[i].gridToCheck.Length; x++)
            {
                GridPanel gp = Global.grid.GetGridAtPosition(obsExtList[i].gridToCheck[x].transform.position);
                if (gp == null)
                {
                    shouldBeDisabled = true;
                    obsExtList[i].obsToDisable.SetActive(false);
                    break;
                }
                else if (gp != null)
                {
                    if (gp.roomed)
                    {
                        shouldBeDisabled = true;
                    }

                    if (gp.itemed)
                    {
                        shouldBeDisabled = true;
                    }

                    if (shouldBeDisabled)
                    {
                        obsExtList[i].obsToDisable.SetActive(false);
                        break;
                    }
                }
            }

            if (!shouldBeDisabled)
            {
                obsExtList[i].obsToDisable.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Collects DynamicObstacle components from direct children only and sets them to update on
    /// request, so they refresh only through ActivateUpdates.
    /// </summary>
    [ContextMenu("SetObstacles")]
    private void SetObstacles()
    {
        obs.Clear();

        foreach (Transform t in transform)
        {
            DynamicObstacle o = t.GetComponent<DynamicObstacle>();
            if (o != null)
            {
                obs.Add(o);
            }
        }

        for (int i = 0; i < obs.Count; i++)
        {
            obs[i].updateMode = DynamicObstacleBase.UpdateMode.OnRequest;
        }
    }

    /// <summary>
    /// Enabling activates each obstacle and requests an immediate update; disabling only
    /// deactivates them.
    /// </summary>
    public void UpdateObstacles(bool _enable)
    {
        if (_enable)
        {
            for (int i = 0; i < obs.Count; i++)
            {
                obs[i].gameObject.SetActive(true);
                obs[i].ActivateUpdates(0f, false);
            }
        }
        else if (!_enable)
        {
            for (int i = 0; i < obs.Count; i++)
            {
                obs[i].gameObject.SetActive(false);
            }
        }
    }
}

/// <summary>
/// Serializable so the inspector can fill obsExtList with check points and the obstacle they
/// control.
/// </summary>
[System.Serializable]
public class ObsExtension
{
    public Transform[] gridToCheck;
    public GameObject obsToDisable;
}
