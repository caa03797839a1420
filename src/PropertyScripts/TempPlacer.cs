/*
 * Editor context-menu action that instantiates the assigned prefab at the world origin with no
 * rotation, and does nothing when none is assigned.
 */
using UnityEngine;

public class TempPlacer : MonoBehaviour {
	
	public GameObject gameObjectToSpawn;
	
	[ContextMenu("Spawn")]
	public void Spawn () {
		if (gameObjectToSpawn != null) {
			Instantiate(gameObjectToSpawn, Vector3.zero, Quaternion.identity);
		}
	}
	
}
