/*
 * Holds the AIController posted at this item and the transforms used for entering, sitting and
 * standing.
 */
using UnityEngine;

public class GymInteractable : MonoBehaviour{
	public AIController posted;
	public Transform entryPoint;
	public Transform sitPoint;
	public Transform standPoint;
}
