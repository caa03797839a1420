/*
 * Tile detector on a furniture piece. It raises or lowers its root Furniture's collision count
 * when another collider carrying a detector is reported, and skips this entirely on door tiles.
 */
using UnityEngine;

public class FurnitureTileDetector : MonoBehaviour {

	public Furniture root;

	public bool isSpacer;

	public bool isDoor;

	void OnTriggerEnters(Collider other) {

		if (!isDoor) {
			if (other.GetComponent<FurnitureTileDetector>() != null) {
				// Only spacer-on-spacer contact is ignored; a spacer touching a non-spacer still
				// counts.
				if (!other.GetComponent<FurnitureTileDetector>().isSpacer || !this.isSpacer) {
					root.AddCollision();
				}
			}
		}

	}

	void OnTriggerExits(Collider other) {

		if (!isDoor) {
			if (other.GetComponent<FurnitureTileDetector>() != null) {
				if (!other.GetComponent<FurnitureTileDetector>().isSpacer || !this.isSpacer) {
					root.RemoveCollision();
				}
			}
		}
	}
}
