/*
 * Runs a placement mode in which each left click toggles a heat pipe on the grid cell under the
 * cursor, and a right click ends the mode. Placing a pipe costs 250 gold. After each toggle, the
 * clicked cell and its four neighbours are re-evaluated: the number of piped neighbours picks a
 * prefab from pipe, and which sides are piped sets its rotation. heatPipeGrid tracks the cells
 * that hold a pipe, and infraQuad follows Global.grid.currentGrid while the mode runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Infrastructure : MonoBehaviour{
	public GameObject heatPipeObj;
	public Transform heatPipeRoot;
	public GameObject[] pipe;
	public GameObject connectorPipe;
	public Transform infraQuad;
	[HideInInspector]
	public bool infraBuilding;
	public List<GridPanel> heatPipeGrid = new List<GridPanel>();
	private Vector3 heightOffset = new Vector3 (0, 2.5f, 0);

	public void StartInfrastructure(){
		StartCoroutine(BuildHeatpipe());
	}

	public IEnumerator BuildHeatpipe(){
		infraBuilding = true;
		ShowInfraQuad();
		// Loops once per frame until a right click clears infraBuilding, then hides the quad.
		while(infraBuilding){
			if(Global.grid.currentGrid != null){
				if(!infraQuad.gameObject.activeSelf){
					infraQuad.gameObject.SetActive(true);
				}
				infraQuad.position = Global.grid.currentGrid.transform.position;
			}
			// The XOR ignores a frame where both buttons go down together, so neither a toggle nor
			// an exit happens on that frame.
			if(Input.GetMouseButtonDown(0) ^ Input.GetMouseButtonDown(1)){
				if(Input.GetMouseButtonDown(0) && Global.grid.currentGrid != null){
					if(Global.grid.currentGrid.heatPipe != null){
						heatPipeGrid.Remove(Global.grid.currentGrid);
						Destroy(Global.grid.currentGrid.heatPipe.gameObject);	
						Global.grid.currentGrid.heatPipe = null;
					}else if(Global.grid.currentGrid.heatPipe == null){
						GameObject hp = Instantiate(heatPipeObj, Global.grid.currentGrid.transform.position, Quaternion.identity, heatPipeRoot) as GameObject;
						Global.grid.currentGrid.heatPipe = hp.GetComponent<HeatPipe>();
						hp.GetComponent<HeatPipe>().grid = Global.grid.currentGrid;
						heatPipeGrid.Add(Global.grid.currentGrid);
						Global.money.AddGold(-250, Global.grid.currentGrid.transform.position + heightOffset);
						Global.pFX.ItemPlace(Global.grid.currentGrid.transform.position + heightOffset);
						Global.pFX.ItemPlace(Global.grid.currentGrid.transform.position + heightOffset);
					}
					// Runs after both adding and removing, so neighbours reshape whenever a pipe
					// appears or disappears.
					UpdatePipe(Global.grid.currentGrid);
				}

				if(Input.GetMouseButtonDown(1) ){
					infraBuilding = false;
				}
			}
			yield return null;
		}
		HideInfraQuad();
	}
	
	private void UpdatePipe(GridPanel _gp){
		// Slots 0-3 hold the neighbours in nextTo order and slot 4 holds the clicked cell, which
		// assumes nextTo has at least four entries.
		GridPanel[] gpList = new GridPanel[5];
		for(int i = 0 ; i < 4 ; i ++){
			gpList[i] = _gp.nextTo[i];
		}
		gpList[4] = _gp;	
		for(int i = 0; i < gpList.Length; i++){
			if(gpList[i] != null){
				// The number of piped neighbours, from 0 to nextTo.Length, is used directly as an
				// index into pipe.
				int type = GetNearbyPipe(gpList[i]);
				if(gpList[i] != null && gpList[i].heatPipe != null){
					// Removes a mesh that was built for a different neighbour count; -1 means no
					// mesh has been built yet.
					if(gpList[i].heatPipe.pipeType != type && gpList[i].heatPipe.pipeType != -1){
						Destroy(gpList[i].heatPipe.pipeObj);
						gpList[i].heatPipe.pipeObj = null;
						gpList[i].heatPipe.pipeType = -1;
					}
					if(gpList[i].heatPipe.pipeObj == null){
						int t = type;
						// Two opposite neighbours use the straight prefab pipe[1] instead of the
						// corner one. pipeType still records 2, so the comparison above stays
						// stable. Example: pipes at sides 0 and 2 give type 2 and t = 1.
						if(t == 2 && CheckTwoStraight(gpList[i])){
							t = 1;
						}
						GameObject go = Instantiate(pipe[t], gpList[i].transform.position + heightOffset, Quaternion.identity, gpList[i].heatPipe.transform) as GameObject;
						gpList[i].heatPipe.pipeObj = go;
						gpList[i].heatPipe.pipeType = type;
					}
					// With one neighbour, the piece turns 90 degrees if that neighbour is at side
					// 0 or 2; otherwise it keeps its spawn rotation.
					if(type == 1){
						if(HasNextTo(gpList[i], 0) || HasNextTo(gpList[i],2)){
							gpList[i].heatPipe.pipeObj.transform.localEulerAngles = new Vector3(0,90,0);
						}
					}
					// Adjacent pairs are checked first for corners, then opposite pairs, which are
					// rotated like a straight piece. Types 0 and 4 keep the identity rotation.
					if(type == 2){
						bool done = false;
						if(!done && HasNextTo(gpList[i], 0) && HasNextTo(gpList[i],1)){
							gpList[i].heatPipe.pipeObj.transform.localEulerAngles = new Vector3(0,-90,0);
							done = true;
						}
						if(!done && HasNextTo(gpList[i], 1) && HasNextTo(gpList[i],2)){
							gpList[i].heatPipe.pipeObj.transform.localEulerAngles = new Vector3(0,0,0);
							done = true;
						}
						if(!done && HasNextTo(gpList[i], 2) && HasNextTo(gpList[i],3)){
							gpList[i].heatPipe.pipeObj.transform.localEulerAngles = new Vector3(0,90,0);
							done = true;
						}
						if(!done && HasNextTo(gpList[i], 3) && HasNextTo(gpList[i],0)){
							gpList[i].heatPipe.pipeObj.transform.localEulerAngles = new Vector3(0,180,0);
							done = true;
						}
						if(!done && HasNextTo(gpList[i], 0) && HasNextTo(gpList[i],2)){
							gpList[i].heatPipe.pipeObj.transform.localEulerAngles = new Vector3(0,90,0);
							done = true;
						}
						if(!done && HasNextTo(gpList[i], 1) && HasNextTo(gpList[i],3)){
							gpList[i].heatPipe.pipeObj.transform.localEulerAngles = new Vector3(0,0,0);
							done = true;
						}
					}
					// With three neighbours, the rotation depends on the one missing side, checked
					// in order from 0 to 3.
					if(type == 3){
						bool done = false;
						if(!done && !HasNextTo(gpList[i], 0)){
							gpList[i].heatPipe.pipeObj.transform.localEulerAngles = new Vector3(0,-90,0);
							done = true;
						}
						if(!done && !HasNextTo(gpList[i], 1)){
							gpList[i].heatPipe.pipeObj.transform.localEulerAngles = new Vector3(0,0,0);
							done = true;
						}
						if(!done && !HasNextTo(gpList[i], 2)){
							gpList[i].heatPipe.pipeObj.transform.localEulerAngles = new Vector3(0,90,0);
							done = true;
						}
						if(!done && !HasNextTo(gpList[i], 3)){
							gpList[i].heatPipe.pipeObj.transform.localEulerAngles = new Vector3(0,180,0);
							done = true;
						}
					}
				}	
			}
		}
	}
	/// <summary>
	/// True when both cells of either opposite pair, sides 0 and 2 or sides 1 and 3, hold pipes.
	/// </summary>
	bool CheckTwoStraight(GridPanel _gp){
		bool stra = false;
		if(_gp.nextTo[0] != null  && _gp.nextTo[2] != null  && _gp.nextTo[0].heatPipe != null  && _gp.nextTo[2].heatPipe != null){
			stra = true;
		}
		if(_gp.nextTo[1] != null  && _gp.nextTo[3] != null  && _gp.nextTo[1].heatPipe != null  && _gp.nextTo[3].heatPipe != null){
			stra = true;
		}
		return stra;
	}
	bool HasNextTo(GridPanel _incoming, int _num){
		bool has = false; 
		if(_incoming.nextTo[_num] != null && _incoming.nextTo[_num].heatPipe != null){
			has = true;
		}
		return has;
	}
	/// <summary>
	/// Counts the neighbouring cells that exist and hold a pipe.
	/// </summary>
	int GetNearbyPipe(GridPanel _incoming){
		int count = 0;
		for(int i = 0; i < _incoming.nextTo.Length; i++){
			if(_incoming.nextTo[i] != null && _incoming.nextTo[i].heatPipe != null){
				count ++;
			}
		}
		return count;
	}
		

	/// <summary>
	/// Blocks grid selection and restores the four-bar panel when the mode ends.
	/// </summary>
	public void HideInfraQuad(){
		infraQuad.gameObject.SetActive(false);
		Global.grid.BlockCurrentGrid();
		Global.panel.ActivateFourBar();
	}

	public void ShowInfraQuad(){
		infraQuad.gameObject.SetActive(true);
		Global.grid.EnableCurrentGrid();
	}
}
