/*
 * Registers itself globally; AddLevelMagazine issues volumes 1 through startingMag[i]-1 of each
 * magazine i and stores startingMag[i]-1 as its last volume.
 */
using UnityEngine;

public class LevelMagazine : MonoBehaviour
{
	public int[] startingMag;

	private void Awake()
	{
		Global.levelMagazine = this;
	}

	public void AddLevelMagazine()
	{
		for (int i = 0; i < startingMag.Length; i++)
		{
			for (int j = 1; j < startingMag[i]; j++)
			{
				Global.magazineController.IssueMagazine(i, j, true);
			}
			Global.magazineController.lastVol[i] = startingMag[i] - 1;
		}
	}
}
