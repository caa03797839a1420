/*
 * Runs the furniture stage of building a room zone. Once a zone and room are chosen, it lists the
 * zone's furniture and runs PlaceFurnitureCo, a looping coroutine. That loop keeps a ghost piece
 * on the cursor, checks each spot against the room's grid panels, and charges the price when a
 * piece is placed; an edit mode lets placed pieces be moved or removed. State is shared through
 * the Global singletons, chiefly Global.zone.currentRoom and currentZone, which must be set before
 * ShowFurniture or PlaceFurnitureCo run. CancelZone refunds and tears the room down, while
 * CompleteZoneBuild commits it; both stop PlaceFurnitureCo by name and clear the zone globals.
 * Relocation reopens an existing room once its related entries clear.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;

public class Blueprint : MonoBehaviour {
	ZoneConfig currentSelected;
	public CanvasGroup[] btn;
	/// <summary>
	/// Mirrors the last _next value given to SetButtonAvail.
	/// </summary>
	[HideInInspector] public bool _nextBool;
	public CanvasGroup glow;
	/// <summary>
	/// Handle of the running glow pulse, or null when none runs, so SetButtonAvail never starts a
	/// second one.
	/// </summary>
	IEnumerator GlowCo;
	public GameObject furniturePanel;
	public Text[] furnitureText;
	public Text[] furniturePriceText;
	public bool[] furnitureCheck=new bool[4];
	//set placement glow
	public Image[] addFurnitureBtn;
	public Sprite onlyOneSprite;
	public Sprite multipleSprite;
	/// <summary>
	/// Index 0 tints the add button of a furniture type with no piece yet; index 1 tints a type
	/// that has at least one piece.
	/// </summary>
	public Color[] spriteStatusColor;
	public Transform furnitureUISelectedGlow;
	public bool allFurnitureDone;
	public bool editFurniture;
	/// <summary>
	/// A request from a UI button, read and cleared by PlaceFurnitureCo on a later pass;
	/// forceChangedSelection holds the requested furniture index.
	/// </summary>
	bool forceChangeSelected;
	int forceChangedSelection;
	public bool minimumFurniturePlaced;
	/// <summary>
	/// Ghost of a new, still unpaid piece following the cursor in placement mode.
	/// </summary>
	public GameObject spawnedForPlacement;
	/// <summary>
	/// Fresh copy of an already placed piece while it is being moved in edit mode; the original was
	/// removed from the room when it was picked up.
	/// </summary>
	public GameObject spawnedForMove;
	public GameObject editPanel;
	public Furniture selectedEditFurniture;
	/// <summary>
	/// Set true inside PlaceFurnitureCo; the callers that stop it by name clear it, and it guards
	/// against starting the loop twice.
	/// </summary>
	public bool placeFurnitureCoRunning;
	[Header("[Animation] ==========================================================")]
	public float placementSpeed=2f;

	[Header("[Info Bar] ==========================================================")]
	public RectTransform infoBar;
	public Tip cancelBtnTip;
	public Sprite returnSprite;
	public Sprite cancelSprite;
	public Image cancelBtnIcon;
	public GameObject pathCheckFailMsg;
	public AnimationCurve vertDrop;
	public Material selectedMat;

	//Path check status
	public enum RoomCheckStatus{Queued,HavePath,DontHavePath};
	/// <summary>
	/// Result of CheckRoomAccessInBuilding; it reads Queued while the checks are pending.
	/// </summary>
	public RoomCheckStatus rcs;

	public GameObject waitingForVacancyPanel;
	/// <summary>
	/// Handle of the current glide to a grid cell, so a newer glide can stop the older one first.
	/// </summary>
	IEnumerator MoveFurnitureToGridCo;

	void Awake() {
		Global.blueprint = this;
	}

	/// <summary>
	/// Button indices are fixed: 0 cancel, 1 furniture, 2 relocate, 3 add, 4 next. The glow pulses
	/// only while next is available.
	/// </summary>
	public void SetButtonAvail(bool _cancel,bool _furniture,bool _relocate,bool _add,bool _next) {
		SetBtn(0,_cancel);
		SetBtn(1,_furniture);
		SetBtn(2,_relocate);
		SetBtn(3,_add);
		SetBtn(4,_next);
		//glow
		_nextBool=_next;
		if (_next) {
			if (GlowCo==null) {
				GlowCo=GlowCoroutine();
				StartCoroutine(GlowCo);
			}

		}
		else if (!_next) {
			if (GlowCo !=null) {
				StopCoroutine(GlowCo);
				GlowCo=null;
			}
		}

		// Forces the canvas layout to rebuild now, so the button changes show within this frame.
		Canvas.ForceUpdateCanvases();
		
	}

	/// <summary>
	/// Loops until stopped: it fades the glow in at 4 per second of unscaled time (about 0.25 s),
	/// holds for 0.2 s, then fades out the same way. Using unscaled time keeps it running while the
	/// game is paused.
	/// </summary>
	public IEnumerator GlowCoroutine() {
		yield return null;
		while (true) {
			glow.alpha=0;
			yield return null;
			for (float i=0;i<1;) {
				glow.alpha=i;
				yield return null;
				i+= Time.unscaledDeltaTime*4;
			}
			glow.alpha=1f;
			yield return new WaitForSecondsRealtime(0.2f);
			for (float i=1;i>0;) {
				glow.alpha=i;
				yield return null;
				i-= Time.unscaledDeltaTime*4;
			}
			glow.alpha=0;
			yield return null;

		}
	}

	/// <summary>
	/// An enabled button is fully opaque and interactable; a disabled one is dimmed to 0.2 and
	/// blocks clicks. _ref must be within btn.
	/// </summary>
	void SetBtn(int _ref,bool _state) {
		if (_state) {
			btn[_ref].alpha=1f;
			btn[_ref].interactable=true;
		}
		else if (!_state) {
			btn[_ref].alpha=0.2f;
			btn[_ref].interactable=false;
		}
	}
	#region Button Basic

	/// <summary>
	/// A null zone does nothing. Otherwise the chosen config moves to Global.zone.currentZone and
	/// the local field is cleared again.
	/// </summary>
	public void BuildZone(ZoneConfig _incoming) {
		currentSelected=_incoming;
		if (currentSelected != null) {
			Global.cursorAnimator.SetHammerCursor();
			// ZoneCo is started by name so CancelZone and CompleteZoneBuild can stop it by name.
			Global.zone.StartCoroutine("ZoneCo");
			Global.zone.currentZone=currentSelected;
			Global.panel.HideAllPanels();
			Global.panel.ShowBlueprintPanel();
			Global.zone.ShowZoneQuad();
			currentSelected=null;
		}

		
	}

	//Run after BuildZone(), put in zone.CurrentZone. 
	public void ShowFurniture() {
		// Fills one UI row per furniture entry of the current zone. furnitureText,
		// furniturePriceText and addFurnitureBtn must be at least as long as that array. The
		// sprite shows whether several pieces of the type may be built.
		for (int i=0;i<Global.zone.currentZone.furniture.Length;i++) {
			furnitureText[i].transform.parent.gameObject.SetActive(true);
			if (Global.zone.currentZone==null) {
				Debug.Log("No CurrentZone");
			}
			furnitureText[i].text=Global.zone.currentZone.furniture[i].GetComponent<Furniture>().fName;
			furniturePriceText[i].text=Global.zone.currentZone.furniture[i].GetComponent<Furniture>().price.ToString();

			Sprite _as=onlyOneSprite;
			if (Global.zone.currentZone.canBuildMultiple[i]) {
				_as=multipleSprite;
			}
			addFurnitureBtn[i].sprite=_as;

		}

		// Hides the leftover rows; for example, 3 furniture entries and 6 rows hide rows 3 to 5.
		for (int i=Global.zone.currentZone.furniture.Length;i<furnitureText.Length;i++) {
			furnitureText[i].transform.parent.gameObject.SetActive(false);
		}

		// Puts the info bar 28 units below the last visible row, which needs at least one
		// furniture entry.
		infoBar.anchoredPosition=addFurnitureBtn[Global.zone.currentZone.furniture.Length-1].transform.parent.GetComponent<RectTransform>().anchoredPosition + new Vector2(0,-28);

		furniturePanel.SetActive(true);
		// Started by name so StopCoroutine("PlaceFurnitureCo") elsewhere can end it.
		StartCoroutine("PlaceFurnitureCo");

	}

	//run from 4bar cancel buttn();
	public void CancelZone() {
		// In edit mode, cancel only leaves edit mode and drops the moving copy; the running
		// PlaceFurnitureCo then falls back to placement. Any other cancel tears down the whole
		// zone.
		if (editFurniture) {
			editFurniture=false;
			if (spawnedForMove != null) {
				Destroy(spawnedForMove);
			}
		}
		else if (!editFurniture) {

			Global.zone.uiCam.cullingMask=(int)Global.zone.uiMask;	
			Global.cursorAnimator.SetIdleCursor();
			Global.tooltip.HideSmartHelp();
			Global.zone.StopCoroutine("ZoneCo");
			// The placement loop must stop before its ghost and room are destroyed below.
			if (placeFurnitureCoRunning) {
				StopCoroutine("PlaceFurnitureCo");
			}
			placeFurnitureCoRunning=false;

			if (spawnedForPlacement!=null) {
				Destroy(spawnedForPlacement);
			}

			// cr is null when no room exists yet, and each room step below checks for that.
			Room cr=Global.zone.currentRoom !=null ? Global.zone.currentRoom.GetComponent<Room>() : null;
			if (Global.zone.currentRoom !=null) {
				// A relocated room gets back price × roomFurnitureRefundAmount per piece, booked
				// as refund; for example, 100 × 0.5 gives 50. A new room gets the full price back,
				// and that price is taken off this month's construction cost.
				for (int i=0;i<cr.roomFurniture.Count;i++) {
					if (cr.relocating) {
						float amount=cr.roomFurniture[i].price*Global.roomFurnitureRefundAmount;
						Global.money.AddRefundGold(amount,cr.roomFurniture[i].transform.position);
						Global.policy.thisMonth.refund+=amount;
					}
					else if (!cr.relocating) {
						float _amount=cr.roomFurniture[i].price;
						Global.money.AddRefundGold(cr.roomFurniture[i].price,cr.roomFurniture[i].transform.position);
						Global.policy.thisMonth.construction-=_amount;
					}

					//after all done, destroy
					Destroy(cr.roomFurniture[i].gameObject);
				}
			}

			//refund room
			if (Global.zone.currentRoom !=null && Global.zone.currentRoom.childCount>0) {
				// The room refund is its area times perBlockPrice; for example, 3 × 4 blocks at 10
				// each gives 120. It is scaled by roomWallRefundAmount only when the room sits
				// under roomRoot, and is given in full otherwise.
				float _mult=1;
				if (Global.zone.currentRoom.parent==Global.zone.roomRoot) {
					_mult=Global.roomWallRefundAmount;
				}
				float _t=cr.roomVert*Global.zone.currentRoom.GetComponent<Room>().roomHori;
				float _am=_t*cr.rootConfig.perBlockPrice*_mult;
				Global.money.AddRefundGold(_am,Global.zone.currentRoom.GetComponent<Room>().centralPos);
				Global.policy.thisMonth.refund+=_am;
			}
			Global.zone.doorSet=false;		
			//Remove RoomBox
			if (Global.zone.currentRoom !=null && cr.roomBox!=null) {
				Global.deskDirector.RemoveRoomBox(cr.roomBox);
				Destroy(cr.roomBox.gameObject);
			}

			Global.zone.HideZoneQuad();
			Global.panel.HideBlueprintPanel();
			Global.zone.protectRoom=false;
			Global.zone.cubeGridSelector.position=Global.defaultVector;
			Global.zone.canvasTransform.position=Global.offScreenPos;
			// Preview floors are hidden here only while time is paused.
			if (cr !=null && Global.controller.t==Controller.TimeScaleMode.Paused) {
				for (int i=0;i<cr.roomGrid.Count;i++) {
					cr.roomGrid[i].previewFloor.SetActive(false);
				}
			}

			if (cr !=null) {
				cr.SetGridUnoccupied();
			}

			//Clear current room
			if (Global.zone.currentRoom !=null) {
				// _noRoomBox is true when the room does have a roombox; those cells get DemoSmoke
				// and the others get GridSmoke. Every cell has its room data cleared.
				Room _rm=Global.zone.currentRoom.GetComponent<Room>();
				int _grNum=_rm.roomGrid.Count;
				bool _noRoomBox=false;
				if (_rm.roomBox!=null) {
					_noRoomBox=true;
				}
				// Door flags are cleared so the cells can take furniture again, since CanBuild
				// rejects doored cells for non-carpet pieces.
				if (_rm.roomDoorGrid !=null) {
					_rm.roomDoorGrid.doored=false;
				}
				if (_rm.innerRoomDoorGrid !=null) {
					_rm.innerRoomDoorGrid.doored=false;
				}
				for (int gt=0;gt<_grNum;gt++) {
					_rm.roomGrid[gt].ClearRoomRoomParameters();
					if (_noRoomBox) {
						Global.pFX.DemoSmoke(_rm.roomGrid[gt].transform.position);
					}
					else if (!_noRoomBox) {
						Global.pFX.GridSmoke(_rm.roomGrid[gt].transform.position,_rm.isBlue);
					}
				}
				// Destroy only takes effect at frame end, so the room is detached from roomRoot
				// now and drops out of its children at once.
				if (Global.zone.currentRoom.transform.parent==Global.zone.roomRoot) {
					Global.zone.currentRoom.parent=null;
				}
				if (_rm.zoneFloorCombined !=null) {
					Destroy(_rm.zoneFloorCombined.gameObject);
				}
				Destroy(Global.zone.currentRoom.gameObject);
			}

			
			// This loop ends only if ReturnToOwner moves child 0 out of sharedIntWallRoot.
			if (Global.zone.sharedIntWallRoot.childCount>0) {
				while (Global.zone.sharedIntWallRoot.childCount !=0) {
					Global.zone.sharedIntWallRoot.GetChild(0).GetComponent<WallOwner>().RemoveOwner(cr);
					Global.zone.sharedIntWallRoot.GetChild(0).GetComponent<WallOwner>().ReturnToOwner();
				}
			}

			if (Global.zone.sharedWallRoot.childCount>0) {
				
				// Deferred because CheckWallOwner first waits for the destroyed room to read as
				// null.
				StartCoroutine("CheckWallOwner");
			}


			Global.grid.currentGrid=null;






			Global.zone.doorSet=false;
			furniturePanel.SetActive(false);
			minimumFurniturePlaced=false;

			// currentZone must still be set here; it is cleared a few lines later.
			if (Global.zone.currentZone.type==Room.RoomType.Storage) {
				Global.baggageController.UpdateBaggageUI();
			}
			Global.zone.canvasNameText.text=string.Empty;
			Global.zone.canvasText.text=string.Empty;
			Global.zone.currentZone=null;
			Global.zone.zoning=false;
			Global.zone.itemCollisionCount=0;

			Global.tavern.CalculateTavernValue();

			if (Global.zone.currentRoom !=null && Global.zone.currentRoom.GetComponent<Room>().floorDecal !=null) {
				Destroy(Global.zone.currentRoom.GetComponent<Room>().floorDecal);
			}

			Global.controller.RequestPsuedoPauseEnd();

			Global.panel.ActivateFourBar();
		}
		


	}

	/// <summary>
	/// Unity makes a destroyed object compare equal to null after the frame ends, so the first loop
	/// waits for the room destroyed in CancelZone. The walls with one owner are collected before
	/// any CheckOwners call.
	/// </summary>
	public IEnumerator CheckWallOwner() {
		yield return null;
		while (Global.zone.currentRoom !=null) {
			yield return null;
			Debug.Log("Delayed");
		}
		// Collecting first keeps CheckOwners from changing sharedWallRoot's children during the
		// foreach.
		List<Transform> toCleanUpList=new List<Transform>();
		foreach(Transform t in Global.zone.sharedWallRoot) {
			if (t.GetComponent<WallOwner>().HasOneOwner()) {
				toCleanUpList.Add(t);
			}
		}

		while (toCleanUpList.Count!=0) {
			WallOwner _wo=toCleanUpList[(toCleanUpList.Count-1)].GetComponent<WallOwner>();
			toCleanUpList.RemoveAt((toCleanUpList.Count-1));
			_wo.CheckOwners(true);
		}
	}

	//run from Zone.AssignRoomAndBuild();
	public void OnOpenPanel() {
		// Hides the furniture list and drops any pending zone choice.
		furniturePanel.SetActive(false);
		currentSelected=null;
	}
	public void OnClosePanel() {

	}
	#endregion

	//run when incoming room change happen, private
	bool CheckIfMinimumFurniturePlaced(Room _cr,ref bool[] _onePlacedArray) {
		// Clears the flags, marks each furnitureRef that has a piece, and tints each add button.
		// It returns true only when every type has at least one piece. Example: 3 types and pieces
		// with refs 0, 0 and 2 give [true,false,true]; button 1 gets colour 0 and the result is
		// false. An empty room returns false unless there are no types.
		bool allPlaced=true;
		for (int i=0;i<_onePlacedArray.Length;i++) {
			_onePlacedArray[i]=false;
		}
		for (int i=0;i<_cr.roomFurniture.Count;i++) {
			_onePlacedArray[_cr.roomFurniture[i].furnitureRef]=true;
		}
		for (int i=0;i<_onePlacedArray.Length;i++) {
			if (!_onePlacedArray[i]) {
				allPlaced=false;
				addFurnitureBtn[i].color=spriteStatusColor[0];
			}
			else if (_onePlacedArray[i]) {
				addFurnitureBtn[i].color=spriteStatusColor[1];
			}

		}
		return allPlaced;
	}

	/// <summary>
	/// Casts a 2-unit ray down from 1 unit above each spacer child on gridMask. The spot is
	/// rejected on a miss, a hit that is not a GridPanel, a panel outside this room, a furnitured
	/// panel (unless the spacer is tagged FurnitureSpacer), a doored panel for a non-carpet piece,
	/// or any live collision. _gpPos is the first panel hit with y set to 0, and it is the snap
	/// position. With no spacer children, only collisions decide, and _gpPos stays zero.
	/// </summary>
	bool CanBuild(Room _cr,Transform _furnitureSpacer,Furniture _f,out Vector3 _gpPos) {
		//if hit ground and yes has GridPanel
		_gpPos=Vector3.zero;
		bool canBuild=true;
		bool firstHitDone=false;
		//loop check, if all true and has Grid
		foreach (Transform _t in _furnitureSpacer.transform) {
			RaycastHit _rch;
			if (Physics.Raycast(_t.position+Vector3.up,Vector3.down, out _rch,2f,Global.deskDirector.gridMask)) {
				GridPanel _gp=_rch.transform.gameObject.GetComponent<GridPanel>();
				if (_gp!=null) {
					if (!_cr.roomGrid.Contains(_gp)) {
						canBuild=false;
					}
					if (_gp.furnitured && !_t.CompareTag("FurnitureSpacer")) {
						canBuild=false;
					}
					if (_gp.doored && !_f.isCarpet) {
						canBuild=false;
					}
					if (!firstHitDone) {
						_gpPos=_gp.transform.position;
						_gpPos.y=0;
						firstHitDone=true;
					}
				}
				else if (_gp==null) {
					canBuild=false;
				}
			}
			else {
				canBuild=false;
			}
		}
		// The collision count is checked after the rays, so it vetoes even a fully valid grid
		// footprint.
		if (_f.collisionCount>0) {
			canBuild=false;
		}

		return canBuild;
	}

	/// <summary>
	/// Only records the request; PlaceFurnitureCo acts on it on its next pass.
	/// </summary>
	public void SelectFurnitureFromUIButton(int _num) {
		forceChangedSelection=_num;
		forceChangeSelected=true;
	}

	public void SetEditFurniture(Furniture _incoming) {
		if (selectedEditFurniture != _incoming) {
			selectedEditFurniture=_incoming;
		}
		
	}
	/// <summary>
	/// Clears the selection only if this same piece is still selected, so a late unset from an
	/// older piece cannot wipe a newer selection.
	/// </summary>
	public void UnSetEditFurniture(Furniture _incoming) {
		if (selectedEditFurniture ==_incoming) {
			selectedEditFurniture=null;
		}
	}

	/// <summary>
	/// The running loop notices the flag on its next pass; the loop is started only if it is not
	/// running yet.
	/// </summary>
	public void EditFurniture() {
		editFurniture=true;
		if (!placeFurnitureCoRunning) {
			StartCoroutine("PlaceFurnitureCo");
		}
	}

	/// <summary>
	/// ShowFurniture rebuilds the list and starts the loop, so this does nothing while the loop
	/// runs.
	/// </summary>
	public void RunPlaceFurnitureCo() {
		if (!placeFurnitureCoRunning) {
			ShowFurniture();
		}
	}


	/// <summary>
	/// Glides from the start point (with y 0) to 0.1 below the current grid cell at 16 per second,
	/// about 1/16 s. The cell is read every frame, so the target follows the cursor.
	/// </summary>
	public IEnumerator MoveFurnitureToGrid(Transform  _target) {
		Vector3 startingPos=_target.position;
		startingPos.y=0;
		for (float i=0;i<1f;) {
			if (Global.grid.currentGrid !=null) {
				_target.position=Vector3.Lerp(startingPos,Global.grid.currentGrid.transform.position+new Vector3(0,-0.1f,0),i);
				yield return null;
			}
			// When no cell is current, i grows without a yield, so the loop ends in that same
			// frame.
			i+=Time.unscaledDeltaTime*16;
		}
		if (Global.grid.currentGrid !=null) {
			_target.position=Global.grid.currentGrid.transform.position+new Vector3(0,-0.1f,0);
		}
	}
	


	/// <summary>
	/// Runs for the whole furniture stage and passes once per frame. Edit mode lets the player pick
	/// a placed piece up (Fire1) or delete it (Fire2) and put a moved piece down. Placement mode
	/// spawns the next missing type as a ghost, rotates it on Fire2, and places and charges it on
	/// Fire1. Rotations and drop animations yield inside the loop, so no input is read while they
	/// play.
	/// </summary>
	public IEnumerator PlaceFurnitureCo() {
		placeFurnitureCoRunning=true;
		forceChangeSelected=false;
		Global.grid.EnableCurrentGrid();
		Room cr=Global.zone.currentRoom.GetComponent<Room>();
		// One flag per furniture type of the room's config, refilled in place by
		// CheckIfMinimumFurniturePlaced.
		bool[] onePlacedCheck=new bool[cr.rootConfig.furniture.Length];
		minimumFurniturePlaced=CheckIfMinimumFurniturePlaced(cr,ref onePlacedCheck);
		int selectedFurniture=0;
		spawnedForPlacement=null;
		Furniture spawnedF=null;
		Furniture spawnedForMoveF=null;
		GridPanel lastGrid=null;

		while (true) {
			
		
		// Only cancel stays available while editing.
		if (editFurniture) {
			SetButtonAvail(true,false,false,false,false);
				
			editPanel.SetActive(true);
			furniturePanel.SetActive(false);

			// Edit mode works only on placed pieces, so the unpaid ghost is dropped.
			if (spawnedForPlacement !=null) {
				Destroy(spawnedForPlacement);
				spawnedForPlacement=null;
				spawnedF=null;
			}
			foreach (Furniture _f in cr.roomFurniture) {
				_f.EnableDetectionForEdit();
			}
			while (editFurniture) {
				if (spawnedForMove ==null) {
					if (selectedEditFurniture !=null) {
						// The XOR accepts a frame in which exactly one of the two buttons was
						// pressed; both together are ignored.
						if (Input.GetButtonDown("Fire1") ^ Input.GetButtonDown("Fire2")) {
							//Get info
							int _refNum=selectedEditFurniture.furnitureRef;
							Vector3 _destroyedOldPos=selectedEditFurniture.transform.position;
							Quaternion _destroyedOldRot=selectedEditFurniture.transform.rotation;

							//Destroy old
							if (selectedEditFurniture!=null) {
								// Only pieces that belong to this room can be picked up or
								// deleted.
								if (selectedEditFurniture.root==cr) {
									foreach (Transform _fst in selectedEditFurniture.furnitureSpacer.transform) {
										Global.pFX.ItemPlace(_fst.position);
									}
									if (Input.GetButtonDown("Fire2")) {
										//Smoke
										foreach (Transform _fst in selectedEditFurniture.furnitureSpacer.transform) {
											Global.pFX.DemoSmoke(_fst.position);
										}
									}
									selectedEditFurniture.RemoveFurnitureGrid();
									cr.roomFurniture.Remove(selectedEditFurniture);

									Destroy(selectedEditFurniture.gameObject);
									
									minimumFurniturePlaced=CheckIfMinimumFurniturePlaced(cr,ref onePlacedCheck);

								}
								//incoming
								if (Input.GetButtonDown("Fire1")) {
									foreach (Furniture _fm in cr.roomFurniture) {
										_fm.DisableDetectionForEdit();
									}
									//After remove, spawn mesh
									spawnedForMove=Instantiate(Global.zone.currentZone.furniture[_refNum],_destroyedOldPos,_destroyedOldRot);
									spawnedForMoveF=spawnedForMove.GetComponent<Furniture>();
									spawnedForMoveF.furnitureRef=_refNum;
									minimumFurniturePlaced=CheckIfMinimumFurniturePlaced(cr,ref onePlacedCheck);
									Global.uiSound.PlayFurnitureEditMoveSound();
									SetButtonAvail(true,false,false,false,false);

								}
								else if (Input.GetButtonDown("Fire2")) {
									Global.uiSound.PlayFurnitureEditRemoveSound();
									// Deleting the last piece ends edit mode.
									if (cr.roomFurniture.Count==0) {
										editFurniture=false;
									}
								}
								
							}
						}
					}
				}
				else if (spawnedForMove !=null) {
					foreach (Furniture _fm in cr.roomFurniture) {
						_fm.DisableDetectionForEdit();
					}
					if (Input.GetButtonDown("Fire2")) {
						//Animation
						spawnedForMove.transform.Rotate(new Vector3(0,90,0));
						Quaternion targetRot=spawnedForMove.transform.rotation;
						spawnedForMove.transform.Rotate(new Vector3(0,-90,0));
						Quaternion startRot=spawnedForMove.transform.rotation;
						Global.uiSound.PlayFurnitureRotateSound();
						for (float i=0;i<1f;) {
							spawnedForMove.transform.rotation=Quaternion.LerpUnclamped(startRot,targetRot,Global.curve.rotationLerpCurve.Evaluate(i));
							yield return null;
							i+=Time.unscaledDeltaTime*8.2f;
						}
						spawnedForMove.transform.rotation=targetRot;
						
					}
					if (Global.grid.currentGrid !=null && cr.roomGrid.Contains(Global.grid.currentGrid)) {
						Vector3 _v3=spawnedForMove.transform.position;
						_v3.y=Global.grid.currentGrid.transform.position.y+-0.1f;
						if (Global.grid.currentGrid !=lastGrid) {
							if (MoveFurnitureToGridCo !=null) {
								StopCoroutine(MoveFurnitureToGridCo);
							}
							MoveFurnitureToGridCo=MoveFurnitureToGrid(spawnedForMove.transform);
							StartCoroutine(MoveFurnitureToGridCo);
						}
					}
					
					//if return true , then can Build
					Vector3 canBuildPos=Vector3.zero;
					bool canPlaceMoved=CanBuild(cr,spawnedForMoveF.furnitureSpacer.transform,spawnedForMoveF,out canBuildPos);
					if (!canPlaceMoved) {
						spawnedForMoveF.FurnitureDisabled();
					}
					else if (canPlaceMoved) {
						
						spawnedForMoveF.FurnitureEnabled();
						// Snaps to the first panel CanBuild hit. It re-adds the piece to the room,
						// sets its layer and owner, and plays the drop. No price is charged,
						// because the piece was paid for when first placed.
						if (Input.GetButtonDown("Fire1") && Global.grid.canSetGrid) {
							yield return new WaitForEndOfFrame();
							//Snap to this 
							spawnedForMoveF.transform.position=canBuildPos;
							Global.uiSound.PlayFurniturePlacementSound();
							cr.roomFurniture.Add(spawnedForMoveF);
							minimumFurniturePlaced=CheckIfMinimumFurniturePlaced(cr,ref onePlacedCheck);
							//Activate colliders
							spawnedForMoveF.SetFurnitureLayer();
							spawnedForMoveF.root=cr;
							spawnedForMoveF.furnitureSpacer.SetActive(false);
							yield return StartCoroutine(PlayPlacementAnimation(spawnedForMoveF.mesh.transform));
							//Smoke
							foreach (Transform _fs in spawnedForMoveF.furnitureSpacer.transform) {
								Global.pFX.ItemPlace(_fs.position);
							}

							//Clear
							spawnedForMove=null;
							spawnedForMoveF=null;


							// Pieces react to the cursor again, so another piece can be picked.
							foreach (Furniture _fm in cr.roomFurniture) {
								_fm.EnableDetectionForEdit();
							}
						}
					}
				}

				yield return null;

			}
			// When the player leaves edit mode, pieces stop reacting and the loop goes back to
			// placement on its next pass.
			foreach (Furniture _f in cr.roomFurniture) {
				_f.DisableDetectionForEdit();
			}
			editPanel.SetActive(false);
		}
		else if(!editFurniture) {
			furniturePanel.SetActive(true);
			// A forced choice is turned down if that type already has a piece and may not be built
			// more than once. Otherwise the current ghost is destroyed; Destroy lands at frame
			// end, so a later pass finds no ghost and spawns the requested type while the flag is
			// still set.
			if (forceChangeSelected) {
				bool _onPlaceAndCanStay=true;
				if (onePlacedCheck[forceChangedSelection]==true && Global.zone.currentZone.canBuildMultiple[forceChangedSelection]==false) {
					_onPlaceAndCanStay=false;
				}

				if (_onPlaceAndCanStay) {
					if (spawnedForPlacement !=null) {
						Destroy(spawnedForPlacement);
					}
				}
				else if (!_onPlaceAndCanStay) {
					forceChangeSelected=false;
				}
			}

			// All types placed enables every button. No pieces at all disables add and next. Some
			// pieces but not every type enables add but still not next.
			if (minimumFurniturePlaced) {
				SetButtonAvail(true,true,true,true,true);
			}
			else if (!minimumFurniturePlaced) {
				if (cr.roomFurniture.Count==0) {
					SetButtonAvail(true,true,true,false,false);
				}
				if (cr.roomFurniture.Count>0) {
					SetButtonAvail(true,true,true,true,false);
				}
			}
			
			
			if (spawnedForPlacement==null) {
				foreach (Furniture _fp in cr.roomFurniture) {
					_fp.DisableDetectionForEdit();
				}
				// The next ghost is the first type with no piece; for example, [true,false,false]
				// picks 1. A forced choice overrides this.
				int tos=-1;
				for (int i=0;i<onePlacedCheck.Length;i++) {
					if (!onePlacedCheck[i]) {
						tos=i;
						break;
					}
				}
				if (forceChangeSelected) {
					tos=forceChangedSelection;
					forceChangeSelected=false;
				}

				if (tos !=-1) {	
					// The ghost spawns on the cursor's grid cell if there is one, else at the room
					// centre.
					Vector3 _spPos=Global.zone.currentRoom.GetComponent<Room>().centralPos;
					if (Global.grid.currentGrid !=null) {
						_spPos=Global.grid.currentGrid.transform.position;
					}
					spawnedForPlacement=Instantiate(Global.zone.currentZone.furniture[tos],_spPos,Quaternion.identity);
					spawnedF=spawnedForPlacement.GetComponent<Furniture>();
					spawnedF.furnitureRef=tos;
					selectedFurniture=tos;
					furnitureUISelectedGlow.gameObject.SetActive(true);
					furnitureUISelectedGlow.position=furnitureText[tos].transform.parent.position+new Vector3(0,6,0);
					
				}
				// -1 means every type is placed and nothing was requested, so no ghost is spawned
				// and the row highlight hides.
				if (tos==-1) {
					furnitureUISelectedGlow.gameObject.SetActive(false);
				}
			}	
			else if (spawnedForPlacement!=null) {

				if (Input.GetButtonDown("Fire2")) {

					//Animation
					spawnedForPlacement.transform.Rotate(new Vector3(0,90,0));
					Quaternion targetRot=spawnedForPlacement.transform.rotation;
					spawnedForPlacement.transform.Rotate(new Vector3(0,-90,0));
					Quaternion startRot=spawnedForPlacement.transform.rotation;
					Global.uiSound.PlayFurnitureRotateSound();
					for (float i=0;i<1f;) {
						spawnedForPlacement.transform.rotation=Quaternion.LerpUnclamped(startRot,targetRot,Global.curve.rotationLerpCurve.Evaluate(i));
						yield return null;
						i+=Time.unscaledDeltaTime*8.2f;
					}
					spawnedForPlacement.transform.rotation=targetRot;
					
				}
				if (Global.grid.currentGrid !=null && cr.roomGrid.Contains(Global.grid.currentGrid)) {
					Vector3 _v3=spawnedForPlacement.transform.position;
					_v3.y=Global.grid.currentGrid.transform.position.y+-0.1f;
					if (Global.grid.currentGrid !=lastGrid) {
						if (MoveFurnitureToGridCo !=null) {
							StopCoroutine(MoveFurnitureToGridCo);
						}
						MoveFurnitureToGridCo=MoveFurnitureToGrid(spawnedForPlacement.transform);
						StartCoroutine(MoveFurnitureToGridCo);
					}
				}
				
				//if return true , then can Build
				Vector3 canBuildPos=Vector3.zero;
				bool canBuild=CanBuild(cr,spawnedF.furnitureSpacer.transform,spawnedF,out canBuildPos);
				if (!canBuild) {
					spawnedF.FurnitureDisabled();
				}
				else if (canBuild) {
					spawnedF.FurnitureEnabled();
					// Clicks over UI elements are ignored, as are clicks while
					// Global.grid.canSetGrid is false.
					if (Input.GetButtonDown("Fire1") && !EventSystem.current.IsPointerOverGameObject() && Global.grid.canSetGrid) {
						if (MoveFurnitureToGridCo !=null) {
							StopCoroutine(MoveFurnitureToGridCo);
						}
						yield return new WaitForEndOfFrame();
						//Snap to this 
						spawnedF.transform.position=canBuildPos;
						Global.uiSound.PlayFurniturePlacementSound();
						cr.roomFurniture.Add(spawnedF);
						//Activate colliders
						spawnedF.SetFurnitureLayer();
						spawnedF.root=cr;
						spawnedF.furnitureSpacer.SetActive(false);
						Quaternion lastRot=spawnedForPlacement.transform.rotation;
						int lastIntRef=spawnedF.furnitureRef;
						//Material Cost
						Global.money.AddGold(-spawnedF.price,spawnedForPlacement.transform.position);
						Global.policy.thisMonth.construction+=spawnedF.price;
						// Shift is read now because the drop animation spans several frames.
						bool leftShifted=Input.GetButton("LeftShift");
						//Animation
						yield return StartCoroutine(PlayPlacementAnimation(spawnedF.mesh.transform));
						//Smoke
						foreach (Transform _fs in spawnedF.furnitureSpacer.transform) {
							Global.pFX.ItemPlace(_fs.position);
						}
						//Clear
						spawnedForPlacement=null;
						spawnedF=null;


						// With shift held and a type that may repeat, the same type respawns with
						// the last rotation, ready for another placement.
						if (leftShifted) {
							yield return null;
							if (Global.zone.currentZone.canBuildMultiple[lastIntRef]) {
								yield return null;	//Need This for 1 frame pause to Populate
								Vector3 _toSpawn=Global.zone.currentRoom.GetComponent<Room>().centralPos;
								if (Global.grid.currentGrid !=null) {
									_toSpawn=Global.grid.currentGrid.transform.position;
								}
								spawnedForPlacement=Instantiate(Global.zone.currentZone.furniture[selectedFurniture],_toSpawn,lastRot);
								spawnedF=spawnedForPlacement.GetComponent<Furniture>();
								spawnedF.furnitureRef=selectedFurniture;
							}
						}
						// Recomputed last, so the flags and tints match the piece just placed.
						minimumFurniturePlaced=CheckIfMinimumFurniturePlaced(cr,ref onePlacedCheck);

					}
				}
				
			}
			
		}
		yield return null;

		}	//end while 
	}

	/// <summary>
	/// The two setters swap the cancel button's tooltip and icon.
	/// </summary>
	public void SetCancelBtnIcon() {
		cancelBtnTip.tipText="Cancel current zone";
		cancelBtnIcon.sprite=cancelSprite;
	}
	public void SetReturnBtnIcon() {
		cancelBtnTip.tipText="Exit edit mode";
		cancelBtnIcon.sprite=returnSprite;
	}

	/// <summary>
	/// Drives only y from vertDrop over 1/placementSpeed seconds (0.5 s at the default 2), keeping
	/// x and z, then ends at exactly y 0. A null transform returns at once.
	/// </summary>
	public IEnumerator PlayPlacementAnimation(Transform _transform) {
		if (_transform !=null) {
			for (float i=0;i<1f;) {
				Vector3 pos=_transform.position;
				pos.y=vertDrop.Evaluate(i);
				_transform.position=pos;
				yield return null;
				i+=Time.unscaledDeltaTime*placementSpeed;
			}
			Vector3 posFinal=_transform.position;
			posFinal.y=0;
			_transform.position=posFinal;
		}
	}

	/// <summary>
	/// Commits the room: it stops placement and ZoneCo, marks the grid, shows the door or
	/// recommissions the doors of a relocated room, moves the temporary interior walls into the
	/// shared root, computes values and bakes the probe. currentRoom and currentZone must both be
	/// set.
	/// </summary>
	public void CompleteZoneBuild() {
		Room _cr=Global.zone.currentRoom.GetComponent<Room>();
		editFurniture=false;
		Global.cursorAnimator.SetIdleCursor();
		StopCoroutine("PlaceFurnitureCo");
		placeFurnitureCoRunning=false;
		_cr.SetGridUnoccupied();
		// roomSize is the block area, so 4 × 5 gives 20.
		_cr.roomSize=_cr.roomVert * _cr.roomHori;
		Global.zone.doorSet=false;
		Global.zone.HideZoneQuad();
		Global.zone.StopCoroutine("ZoneCo");

		Global.panel.HideBlueprintPanel();

		Global.zone.cubeGridSelector.position=Global.defaultVector;
		Global.zone.canvasTransform.position=Global.offScreenPos;
		if (spawnedForPlacement !=null) {
			Destroy(spawnedForPlacement.gameObject);
		}
		_cr.SetRoomed();
		// A new room shows its door. A relocated room recommissions its own door and the doors of
		// any furniture that has one, then stops being marked as relocating.
		if (!_cr.relocating) {
			_cr.door.ShowDoor();
		}
		else if(_cr.relocating) {
			foreach (Furniture _f in _cr.roomFurniture) {
				RoomInt _ri=_f.GetComponent<RoomInt>();
				if (_ri!=null && _ri.doorAnim !=null) {
					_ri.CommissionDoor();
				}
			}
			_cr.door.CommissionDoor();
			_cr.relocating=false;
		}
		
		_cr.type=Global.zone.currentZone.type;
		//push to root
		if (Global.zone.sharedIntWallRoot.childCount>0) {
			// This ends only because SetParent removes child 0 from sharedIntWallRoot on each
			// pass.
			while (Global.zone.sharedIntWallRoot.childCount !=0) {
				Global.zone.sharedIntWallRoot.GetChild(0).SetParent(Global.zone.sharedWallRoot);
			}
		}
		Global.zone.currentRoom.GetComponent<Room>().CalculateRoomValue();
		_cr.roomBox.BakeReflectionProbe();
		_cr.roomBox.EnableCollider(true);
		Global.zone.currentRoom=null;
		Global.zone.protectRoom=false;
		Global.grid.currentGrid=null;
		minimumFurniturePlaced=false;
		furniturePanel.SetActive(false);
		if (Global.zone.currentZone.type==Room.RoomType.Storage && Global.baggageController.normalPopulateBaggageCanBeCalled) {
			Debug.Log("Populatebaggage called from Blueprint.cs");
			Global.baggageController.PopulateBaggage();
		}
		// currentZone is read for its type above, so it is cleared only here.
		Global.zone.currentZone=null;
		Global.zone.AcceptInternRooms();
		Global.tavern.CalculateTavernValue();
		Global.zone.uiCam.cullingMask=(int)Global.zone.uiMask;
		Global.controller.RequestPsuedoPauseEnd();
		Global.panel.ActivateFourBar();
		Global.quickPanelController.currentRelocatingRoom=null;
	}

	//Run from Glow via 4bar "Next" function
	public IEnumerator CompleteZoneBuildCo() {
		yield return null;
	}

	public void HidePathCheckMsg() {
		if (pathCheckFailMsg.activeSelf) {
			pathCheckFailMsg.SetActive(false);
		}
	}

	/// <summary>
	/// Queues one path check from the path checker to each roombox's door, plus one for the current
	/// room. It then polls every frame until none reads Queued, and sets rcs to HavePath only if
	/// all found a path. The path checker must update the same objects given to
	/// RequestForPathCheck.
	/// </summary>
	public IEnumerator CheckRoomAccessInBuilding() {
		rcs=RoomCheckStatus.Queued;
		List<PathCheckResults> pcList=new List<PathCheckResults>();
		for (int i=0;i<Global.deskDirector.roombox.Count;i++) {
			PathCheckResults pcr=new PathCheckResults();
			pcr.asker=Global.deskDirector.roombox[i];
			pcr.startPos=Global.pathChecker.gameObject.transform.position;
			pcr.endPos=Global.deskDirector.roombox[i].rootRoom.door.transform.position;
			pcr.havePath=false;
			pcr.status=PathCheckResults.Status.Queued;
			Global.pathChecker.RequestForPathCheck(pcr);
			pcList.Add(pcr);
		}
		//This room
		PathCheckResults pcrThisRoom=new PathCheckResults();
		Roombox currentRB=Global.zone.currentRoom.GetComponent<Room>().roomBox;
		pcrThisRoom.asker=currentRB;
		pcrThisRoom.startPos=Global.pathChecker.gameObject.transform.position;
		if (currentRB==null) {
			Debug.Log("0");
		}
		if (currentRB.rootRoom==null) {
			Debug.Log("1");
		}
		if (currentRB.rootRoom.door==null) {
			Debug.Log("2");
		}
		if (currentRB.rootRoom.door.transform==null) {
			Debug.Log("3");
		}
		pcrThisRoom.endPos=currentRB.rootRoom.door.transform.position;
		pcrThisRoom.havePath=false;
		pcrThisRoom.status=PathCheckResults.Status.Queued;
		Global.pathChecker.RequestForPathCheck(pcrThisRoom);
		pcList.Add(pcrThisRoom);
		yield return null;

		bool checkDone=false;
		while (!checkDone) {
			checkDone=true;
			for (int i=0;i<pcList.Count;i++) {
				if (pcList[i].status==PathCheckResults.Status.Queued) {
					checkDone=false;
				}
			}
			yield return null;
		}
		// One failed path anywhere makes the whole check fail.
		bool allGreen=true;
		for (int i=0;i<pcList.Count;i++) {
			if (!pcList[i].havePath) {
				allGreen=false;
			}
		}
		if (allGreen) {
			rcs=RoomCheckStatus.HavePath;
		}
		else if (!allGreen) {
			Debug.Log("Some rooms fail");
			rcs=RoomCheckStatus.DontHavePath;
		}

	}

	/// <summary>
	/// Drops the placement loop and ghost, and leaves only cancel enabled while the zone's ReDoorCo
	/// runs.
	/// </summary>
	public void ReDoor() {
		if (placeFurnitureCoRunning) {
			StopCoroutine("PlaceFurnitureCo");
		}
		if (spawnedForPlacement!=null) {
			Destroy(spawnedForPlacement);
		}
		placeFurnitureCoRunning=false;
		if (Global.zone.currentRoom !=null) {
			furniturePanel.SetActive(false);
			SetButtonAvail(true,false,false,false,false);
			Global.zone.StartCoroutine("ReDoorCo");
		
		}
	}

	/// <summary>
	/// Acts only for a room being relocated; ShowFurniture restarts the placement loop, which
	/// resets the buttons on its first pass.
	/// </summary>
	public void AdditionalFurniture() {

		StopCoroutine("PlaceFurnitureCo");
		if (Global.zone.currentRoom !=null && Global.zone.currentRoom.GetComponent<Room>().relocating) {
			furniturePanel.SetActive(false);
			SetButtonAvail(true,false,false,false,true);
			ShowFurniture();
		}

	}

	/// <summary>
	/// Refunds every placed piece, at full price for a new room or at roomFurnitureRefundAmount for
	/// a relocated one. It clears the room's list and reopens the furniture list from scratch. A
	/// piece being moved is refunded at full price.
	/// </summary>
	public void Refurnish() {
		SetButtonAvail(true,false,true,false,false);
		StopCoroutine("PlaceFurnitureCo");
		Room cr=Global.zone.currentRoom.GetComponent<Room>();
		//Refund Here
		cr.FlushInsideRoomCheck();
		for (int i=0;i<cr.roomFurniture.Count;i++) {
			if (!cr.relocating) {
				Global.money.AddRefundGold(cr.roomFurniture[i].price,cr.roomFurniture[i].transform.position);
				Global.policy.thisMonth.construction-=cr.roomFurniture[i].price;
			}
			else if (cr.relocating) {
				float amount=cr.roomFurniture[i].price*Global.roomFurnitureRefundAmount;
				Global.money.AddRefundGold(amount,cr.roomFurniture[i].transform.position);
				Global.policy.thisMonth.refund+=amount;
			}
			Destroy(Global.zone.currentRoom.GetComponent<Room>().roomFurniture[i].gameObject);
		}
		foreach (Furniture _furn in Global.zone.currentRoom.GetComponent<Room>().roomFurniture) {
			Destroy(_furn.gameObject);
		}
		if (spawnedForPlacement !=null) {
			Destroy(spawnedForPlacement);
		}
		if (spawnedForMove !=null) {
			Global.money.AddRefundGold(spawnedForMove.GetComponent<Furniture>().price,spawnedForMove.transform.position);
			Global.policy.thisMonth.construction-=spawnedForMove.GetComponent<Furniture>().price;
			Destroy(spawnedForMove);
		}
		// The list is emptied so the new placement loop sees no pieces, and every type's flag
		// starts false.
		cr.roomFurniture.Clear();
		allFurnitureDone=false;
		ShowFurniture();
		if (cr.type==Room.RoomType.Storage) {
			Global.baggageController.UpdateBaggageUI();
		}
	}


	/// <summary>
	/// Both relocation entry points disable all buttons, show the waiting panel, flag the room, and
	/// start RelocateRoomCo by name.
	/// </summary>
	public void RelocateRoom(Room _incoming) {
		SetButtonAvail(false,false,false,false,false);
		waitingForVacancyPanel.SetActive(true);
		_incoming.relocating=true;
		StartCoroutine("RelocateRoomCo",_incoming);
	}

	public void RelocateRoomFromQuickPanel(Room _incoming) {
		SetButtonAvail(false,false,false,false,false);
		waitingForVacancyPanel.SetActive(true);
		_incoming.relocating=true;
		StartCoroutine("RelocateRoomCo",_incoming);
	}

	/// <summary>
	/// Waits through a few frames, then makes the room current and marks its door as set. It waits
	/// until no non-null entry is left in relatedAIC, then restarts furniture placement.
	/// </summary>
	public IEnumerator RelocateRoomCo(Room _incoming) {
		yield return null;

		_incoming.NotifyInteruption();
		yield return null;

		yield return new WaitForSecondsRealtime(0.2f);
		yield return null;

		Global.zone.currentRoom=_incoming.transform;
		Global.zone.currentZone=_incoming.rootConfig;
		Global.panel.ShowBlueprintPanel();

		allFurnitureDone=true;
		Global.zone.doorSet=true;
		
		yield return new WaitForSecondsRealtime(0.5f);
		yield return new WaitForEndOfFrame();

		// A paused game runs at normal speed during the wait, so the entries can clear, and is
		// paused again afterwards.
		bool isPaused=false;
		if (Global.controller.t==Controller.TimeScaleMode.Paused) {
			isPaused=true;
			Global.controller.SetNormalSpeed();
		}
		// Starting at 1000 makes the loop body run at least once; an empty list ends it after one
		// frame.
		int remaining=1000;
		while (remaining >0) {
			yield return new WaitForEndOfFrame();
			remaining=0;
			for (int i=0;i<_incoming.relatedAIC.Count;i++) {
				if (_incoming.relatedAIC[i] !=null) {
					remaining++;
				}
			}
		}
		if (isPaused) {
			Global.controller.SetPauseSpeed();
		}

		waitingForVacancyPanel.SetActive(false);

		RunPlaceFurnitureCo();
	}
}
