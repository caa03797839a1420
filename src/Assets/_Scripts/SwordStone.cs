/*
 * Marks the point where a unit stands at the sword stone.
 */
using UnityEngine;

public class SwordStone : MonoBehaviour
{
	public Transform standPoint;
}
