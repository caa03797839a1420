/*
 * Registers itself as Global.ai and pools teleport effects. ShowTeleportDepartureFX reuses the
 * first idle effect in teleportFX, or creates a new one when the list is empty; TeleportFX adds
 * each effect back two seconds after it plays.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI : MonoBehaviour
{
	public LayerMask heightLayerMask;
	public LayerMask itemDetectMask;
	public GameObject teleportFXObj;
	public AIResponseData aiResponseData;

	public List<GameObject> teleportFX = new List<GameObject>();

	private void Awake()
	{
		Global.ai = this;
	}

	public void ShowTeleportDepartureFX(Vector3 _pos)
	{
		if(teleportFX.Count == 0)
		{
			GameObject addedFX = Instantiate(teleportFXObj, _pos, Quaternion.identity);
			addedFX.GetComponent<TeleportFX>().PlayFX(_pos);
		}
		else if(teleportFX.Count != 0)
		{
			GameObject inactiveFX = teleportFX[0];
			teleportFX.RemoveAt(0);
			inactiveFX.GetComponent<TeleportFX>().PlayFX(_pos);
		}
	}
}
