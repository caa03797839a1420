/*
 * Editor helpers that fill the box and decal arrays from a shelf's children and move every box's
 * stand point onto the shelf.
 */
using UnityEngine;
using ThreeEyedGames;

public class StorageShelf : MonoBehaviour
{
	public GameObject[] box;
	public Decal[] decal;

	[ContextMenu("SetBox")]
	public void FindSetBox()
	{
		// The arrays must already hold at least as many slots as the first child has children.
		Transform cb=transform.GetChild(0);

		int i=0;

		foreach(Transform child in cb){
			box[i]=child.gameObject;
			decal[i]=child.GetChild(0).GetComponent<Decal>();
			i++;
		}
	}

	[ContextMenu("SetStandpoint")]
	public void SetPoint(){
		for(int i=0; i<box.Length; i++){
			box[i].GetComponent<RoomInt>().standPoint.position=transform.position;
		}
	}
}
