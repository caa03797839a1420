/*
 * Rebuilds placed items from saved ItemData records. ItemPlacerCo reads them from
 * Global.currentSaveData.itemArr, and ItemPlacerPrebuiltCo reads them from a list passed in; both
 * run the same per-item steps. Each record's itemRef picks a prefab from itemObj, which is
 * instantiated at the saved position and rotation, given its saved users, hp and repair count, and
 * then told by message that it was placed. Items are placed one per frame. Afterwards
 * Global.itemPlacer recomputes its box collider and runs CheckItemObsExt. Awake registers the
 * component as Global.lip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadItemPlacer : MonoBehaviour {

	/// <summary>
	/// Prefab table indexed by ItemData.itemRef; an itemRef outside its bounds throws and stops the
	/// coroutine partway through the list.
	/// </summary>
	public GameObject[] itemObj;


	void Awake () {
		Global.lip = this;
	}

	public IEnumerator ItemPlacerCo () {

		yield return null;

		int _length = Global.currentSaveData.itemArr.Length;

		for (int i = 0; i < _length; i++) {

			ItemData _iD = Global.currentSaveData.itemArr [i];

			GameObject _temp = Instantiate (itemObj [_iD.itemRef], Loader.ConvertFToV3 (_iD.itemPos), Loader.ConvertFToQ (_iD.itemRot)) as GameObject;
			Item _item = _temp.GetComponent<Item> ();

			_item.paid = true;
			_item.users = _iD.itemUsed;
			_item.hp = _iD.itemHp;
			_item.hpMax = _iD.itemMaxHp;

			_item.SetItemLayer ();
			_item.itemSpacer.SetActive (false);

			if (_item.canBreak) {
				_item.GetComponent<RepairController> ().numRepairs = _iD.numRepair;
			}

			bool _alreadyAdded = false;
			// Records with itemRef 0 and itemAddData 1 are flagged so they receive
			// ItemPlacedFromLoadWithDetail instead of ItemPlaced.
			if (_iD.itemRef == 0 && _iD.itemAddData == 1) {
				_alreadyAdded = true;
			}

			_item.SetItemed ();

			if (_item.canBreak && (_item.hp == 0)) {
				_item.Damage (1f);
			}

			_item.ShowDamageDecal ();
			if (!_alreadyAdded) {
				_temp.SendMessage ("ItemPlaced");
			} else if (_alreadyAdded) {
				_temp.SendMessage ("ItemPlacedFromLoadWithDetail");
			}
			// Yielding after each item spreads instantiation over frames; 40 saved items take at
			// least 40 frames.
			yield return null;
		}

		yield return null;

		//Completely recalculate the BoxCollider game object
		Global.itemPlacer.SetBoxCollider (true);
		Global.itemPlacer.CheckItemObsExt ();
	}




	#region Prebuilt

	/// <summary>
	/// Runs the same steps as ItemPlacerCo but takes its records from _iData, so it never reads
	/// Global.currentSaveData.
	/// </summary>
	public IEnumerator ItemPlacerPrebuiltCo (List<ItemData> _iData) {

		yield return null;

		int _length = _iData.Count;

		for (int i = 0; i < _length; i++) {

			ItemData _iD = _iData [i];

			GameObject _temp = Instantiate (itemObj [_iD.itemRef], Loader.ConvertFToV3 (_iD.itemPos), Loader.ConvertFToQ (_iD.itemRot)) as GameObject;
			Item _item = _temp.GetComponent<Item> ();

			_item.paid = true;
			_item.users = _iD.itemUsed;
			_item.hp = _iD.itemHp;
			_item.hpMax = _iD.itemMaxHp;

			_item.SetItemLayer ();
			_item.itemSpacer.SetActive (false);

			if (_item.canBreak) {
				_item.GetComponent<RepairController> ().numRepairs = _iD.numRepair;
			}

			bool _alreadyAdded = false;
			if (_iD.itemRef == 0 && _iD.itemAddData == 1) {
				_alreadyAdded = true;
			}

			_item.SetItemed ();

			if (_item.canBreak && (_item.hp == 0)) {
				_item.Damage (1f);
			}

			_item.ShowDamageDecal ();
			if (!_alreadyAdded) {
				_temp.SendMessage ("ItemPlaced");
			} else if (_alreadyAdded) {
				_temp.SendMessage ("ItemPlacedFromLoadWithDetail");
			}
			yield return null;
		}

		yield return null;

		//Completely recalculate the BoxCollider game object
		Global.itemPlacer.SetBoxCollider (true);
		Global.itemPlacer.CheckItemObsExt ();
	}
	#endregion
}
