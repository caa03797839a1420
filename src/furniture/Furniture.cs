/*
 * Attached to each placeable furniture piece; holds its price, health and materials and ties it
 * into the grid, the desk director and navigation obstacles. SetFurnitureLayer commits the layers
 * and marks the grid tiles under the spacer points as occupied, and RemoveFurnitureGrid clears
 * those marks again. SetFurniture registers the piece's room interaction points. Mouse handlers
 * act only while the blueprint is in furniture-edit mode. The two context-menu methods are editor
 * tools that wire up child objects and colliders on the prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using Apex.WorldGeometry;

public class Furniture : MonoBehaviour {
	public string fName = "furniture_Name";
	[HideInInspector]
	public int furnitureRef;

	public Room root;
	public int price;

	public Renderer mesh;
	public GameObject  furnitureSpacer;

	public bool isCarpet;

	public Material[] enabledMat;

	public Material[] disabledMat;

	public LayerMask layer;

	public LayerMask  dLayer;

	/// <summary>
	/// Overlap count from FurnitureTileDetector children, kept within 0..100.
	/// </summary>
	public int collisionCount;

	public int users;

	public bool canBreak;

	public float hp;

	public float hpMax;

		public List<DynamicObstacle> obs = new List<DynamicObstacle>();

		public bool takesFurnitured = true;
		public bool showUsedTime = true;

		public Material originalMat;

	public void FurnitureDisabled(){
		Global.zone.SetDisabledColor();
	}
	public void FurnitureEnabled(){
		Global.zone.SetEnabledColor();
	}

	public void SetFurnitureLayer(){
		// Layers are set by number: the root goes to 25 and children tagged HeightDetector go to
		// 19. Other children go to 0, except those tagged FreezeLayer, which keep their layer.
		gameObject.layer = 25;
		foreach (Transform t in transform) {
			if (t.gameObject.CompareTag("HeightDetector")) {
				t.gameObject.layer = 19;
			}else if (!t.gameObject.CompareTag("FreezeLayer")) {
				t.gameObject.layer = 0;
			}
		}

		foreach (Transform t in furnitureSpacer.transform) {
			// Casts down from 1 unit above each spacer point, 2 units long, on dLayer, and marks
			// the GridPanel it hits. If takesFurnitured is false, no tile is marked.
			// RemoveFurnitureGrid repeats the same cast, so it undoes the marks only if the piece
			// has not moved.
			if (Physics.Raycast(t.position + Vector3.up, Vector3.down, out RaycastHit hit, 2f,dLayer) && takesFurnitured) {
				hit.transform.GetComponent<GridPanel>().AddFurniturePlaced();
			}	
		}
		if (CompareTag("Toilet")) {
		}
		UpdateObstacles(true);
	}

	public void RemoveFurnitureGrid(){
		foreach (Transform t in furnitureSpacer.transform) {
			if (Physics.Raycast(t.position + Vector3.up, Vector3.down, out RaycastHit hit, 2f,dLayer) && takesFurnitured) {
				hit.transform.GetComponent<GridPanel>().RemoveFurniturePlaced();
			}	
		}
	}

	/// <summary>
	/// Clamping keeps unbalanced add and remove calls from pushing the count below 0 or above 100.
	/// </summary>
	public void AddCollision(){
		collisionCount++;
		collisionCount = Mathf.Clamp(collisionCount, 0,100);
	}

	public void RemoveCollision(){
		collisionCount--;
		collisionCount = Mathf.Clamp(collisionCount, 0,100);
	}

	public void EnableDetectionForEdit(){
		if (GetComponent<BoxCollider>() != null) {
			GetComponent<BoxCollider>().enabled = true;
		}
	}

	public void DisableDetectionForEdit(){
		if (GetComponent<BoxCollider>() != null) {
			GetComponent<BoxCollider>().enabled = false;
		}
	}

	/// <summary>
	/// Registers either the single RoomInt or, when there is none, each entry of a RoomIntMulti. A
	/// piece with neither registers nothing but still enables its obstacles.
	/// </summary>
	public void SetFurniture(){
		RoomInt r = GetComponent<RoomInt>();
		if (r != null) {
			Global.deskDirector.AddFurnitureRoomInt(r, true);

		}else if (r== null){
			RoomIntMulti rm = GetComponent<RoomIntMulti>();
			if (rm != null) {
				for (int i = 0; i < rm.roomInts.Length; i++) {
					Global.deskDirector.AddFurnitureRoomInt(rm.roomInts[i], true);
				}
			}
		}
		UpdateObstacles(true);
	}

	public void OnMouseEnter(){
		if (Global.blueprint.editFurniture) {
			// Layer 26 marks the hovered mesh. On exit the mesh always returns to layer 0, even
			// outside edit mode.
			mesh.gameObject.layer = 26;
			Global.blueprint.SetEditFurniture(this);
		}
	}
	public void OnMouseExit(){
		mesh.gameObject.layer = 0;
		if (Global.blueprint.editFurniture) {
			Global.blueprint.UnSetEditFurniture(this);
		}
	}
	public void OnMouseDown(){
		if (Global.blueprint.editFurniture) {
			Global.blueprint.EditFurniture();
		}
	}

	/// <summary>
	/// Editor setup. It finds the children named mesh, furnitureSpacer and furnitureDetector,
	/// points each tile detector at this piece, adds a 3D AudioSource if missing, and sets default
	/// price, layer masks and 300 hp.
	/// </summary>
	[ContextMenu("SetFurniture")]
	public void SetFurnitureCM() {
		price = 100;
		Transform furnitureTileTransform = null;
		foreach (Transform t in transform) {
			if (t.name == "mesh") {
				mesh = t.GetComponent<MeshRenderer>() as Renderer;
			}
			if (t.name == "furnitureSpacer") {
				furnitureSpacer = t.gameObject;
			}

			if (t.name == "furnitureDetector") {
				furnitureTileTransform = t;
			}
		}

		foreach (Transform t in furnitureTileTransform) {
			t.GetComponent<FurnitureTileDetector>().root = this;
		}
		if (mesh != null) {
			enabledMat = new Material[mesh.sharedMaterials.Length];
			enabledMat = mesh.sharedMaterials;

			disabledMat = new Material[mesh.sharedMaterials.Length];
			disabledMat = mesh.sharedMaterials;

			// A BoxCollider added to the mesh fits itself to the mesh bounds. Copying its size and
			// centre to the disabled root trigger, then destroying it, gives the trigger the
			// mesh's footprint.
			BoxCollider meshDetector = mesh.gameObject.AddComponent<BoxCollider>();
			if (GetComponent<BoxCollider>() == null) {
				gameObject.AddComponent<BoxCollider>();
			}

			BoxCollider furnitureDetector = GetComponent<BoxCollider>();
			furnitureDetector.enabled = false;
			furnitureDetector.isTrigger = true;
			furnitureDetector.size = meshDetector.size;
			furnitureDetector.center = meshDetector.center;


			DestroyImmediate(meshDetector);
		}

		AudioSource aSource = null;
		if (GetComponent<AudioSource>() == null) {
			aSource = gameObject.AddComponent<AudioSource>();
		}
		if (aSource == null) {
			aSource = GetComponent<AudioSource>();
		}
		aSource.spatialBlend = 1f;

		// Masks are set as raw bits: 8192 is bit 13 and 1024 is bit 10.
		layer.value = 8192;
		dLayer.value = 1024;

		hp = 300f;
		hpMax = 300f;
	}

	/// <summary>
	/// Editor tool that runs only when no mesh is assigned. It moves the root's mesh and material
	/// onto a new child named mesh with an identity transform, then adds a disabled trigger
	/// BoxCollider only if none exists and the piece has a RoomInt or RoomIntMulti.
	/// </summary>
	[ContextMenu("UpgradeFurniture")]
	public void UpgradeFurniture() {
		if (mesh == null) {
			GameObject meshHolder = new GameObject();
			meshHolder.transform.SetParent(transform);
			meshHolder.transform.localPosition = Vector3.zero;
			meshHolder.transform.localRotation = Quaternion.identity;
			meshHolder.transform.localScale = Vector3.one;
			meshHolder.AddComponent<MeshFilter>();
			meshHolder.AddComponent<MeshRenderer>();
			meshHolder.GetComponent<MeshFilter>().sharedMesh = GetComponent<MeshFilter>().sharedMesh;
			meshHolder.GetComponent<MeshRenderer>().sharedMaterial = GetComponent<MeshRenderer>().sharedMaterial;
			mesh = meshHolder.GetComponent<MeshRenderer>();

			meshHolder.name = "mesh";
			DestroyImmediate(GetComponent<MeshFilter>());
			DestroyImmediate(GetComponent<MeshRenderer>());
			BoxCollider furnitureDetector = GetComponent<BoxCollider>();

			RoomInt ri = GetComponent<RoomInt>();
			RoomIntMulti rm = GetComponent<RoomIntMulti>();

			if (furnitureDetector == null) {
				if (ri != null || rm != null) {
					gameObject.AddComponent<BoxCollider>();
					GetComponent<BoxCollider>().isTrigger = true;
					GetComponent<BoxCollider>().enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Enabling reactivates each obstacle, starts its updates and moves it to layer 11. Disabling
	/// only deactivates it and leaves the layer as it was.
	/// </summary>
	public void UpdateObstacles(bool _enable){
		if (_enable) {
			for (int i = 0; i < obs.Count; i++) {
				obs[i].gameObject.SetActive(true);
				obs[i].ActivateUpdates(0f, false);
				obs[i].gameObject.layer = 11;
			}
		}else if (!_enable) {
			for (int i = 0; i < obs.Count; i++) {
				obs[i].gameObject.SetActive(false);
			}
		}
	
	}
}
