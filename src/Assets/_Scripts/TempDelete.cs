/*
 * Editor menu action that immediately destroys this object's parent GameObject.
 */
using UnityEngine;

public class TempDelete : MonoBehaviour
{
	[ContextMenu ("Delete")]
	public void DeleteD()
	{
		DestroyImmediate(this.transform.parent.gameObject);
	}
}
