/*
 * Holds a table's seat, stand, dish and serve points, the units assigned to it and its plates.
 */
using UnityEngine;

public class Table : MonoBehaviour {

	//For AI
	public Transform[] standPoint;
	public Transform[] sitPoint;
	public Transform[] dishPoint;
	public AIController[] posted;
	public Transform[] servePoint;
	public FoodPlate[] plate;
	public AIController postedMaiden;
	public AIController takingOrderMaiden;
	public AIController servingMaiden;
	public int dominant;

	public bool relocating=false;

	/// <summary>
	/// FlushPlates hides every assigned plate; null slots are skipped and the plates are only
	/// deactivated.
	/// </summary>
	public void FlushPlates()
	{
		for(int i=0; i<plate.Length; i++)
		{
			if(plate[i]!=null)
			{
				plate[i].gameObject.SetActive(false);
			}
		}
	}
}
