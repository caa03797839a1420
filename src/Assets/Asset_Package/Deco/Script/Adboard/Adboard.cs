/*
 * Holds the stand and look points an AI visiting the board uses.
 */
using UnityEngine;

public class Adboard : MonoBehaviour
{
	public Transform[] standPoint;
	public Transform[] lookPoint;
}
