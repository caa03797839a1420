/*
 * Registers itself as Global.fxPivotController and hands out pooled teleport effects; Pivot
 * records a particle type with an object and a pose.
 */
using System.Collections.Generic;
using UnityEngine;

public class FXPivotController : MonoBehaviour
{
	public GameObject teleportFXObj;
	public List<Pivot> particleFX = new List<Pivot>();
	public List<UnitTeleportFX> tFXList = new List<UnitTeleportFX>();

	private void Awake()
	{
		Global.fxPivotController = this;
	}

	/// <summary>
	/// Reuses the first UnitTeleportFX in tFXList, or instantiates teleportFXObj at the origin when
	/// the list is empty, then sets the out value and starts its departure effect at the given
	/// position.
	/// </summary>
	public void RequestTeleportFX(Vector3 _currentPosition, out UnitTeleportFX _assigned)
	{
		UnitTeleportFX assignedFX = null;

		if(tFXList.Count == 0)
		{
			GameObject addedObj = Instantiate(teleportFXObj, Vector3.zero, Quaternion.identity);
			assignedFX = addedObj.GetComponent<UnitTeleportFX>();
		}
		else if(tFXList.Count > 0)
		{
			assignedFX = tFXList[0];
			tFXList.Remove(assignedFX);
		}
		_assigned = assignedFX;
		assignedFX.PlayDeparturePosition(_currentPosition);
	}
}

[System.Serializable]
public class Pivot
{
	public FXPivot.Particle particleType;
	public GameObject obj;
	public Vector3 pos;
	public Quaternion rot;
}
