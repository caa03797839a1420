/*
 * Scene data for a chess table: seat and entry transforms plus the AIControllers posted there.
 */
using UnityEngine;

public class ChessTable : MonoBehaviour
{
    public Transform[] sitPoint;
    public Transform[] entryPoint;
    public AIController[] posted;
}
