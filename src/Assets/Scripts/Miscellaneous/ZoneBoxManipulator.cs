/*
 * Stores a public two-dimensional size and has no behaviour of its own.
 */
using UnityEngine;

public class ZoneBoxManipulator : MonoBehaviour
{
	public Vector2 size;
}
