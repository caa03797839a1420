/*
 * Marks a bench and the point where characters sit on it.
 */
using UnityEngine;

public class Bench : MonoBehaviour
{
    public Transform sittingPoint;

}
