/*
 * Holds one public transform, targetPos, assigned in the inspector.
 */
using UnityEngine;

public class RangeTarget : MonoBehaviour
{
	public Transform targetPos;
}
