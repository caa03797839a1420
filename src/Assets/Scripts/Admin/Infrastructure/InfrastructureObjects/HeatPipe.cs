/*
 * Per-cell pipe state: the owning cell, the spawned mesh, and its neighbour count, which is -1
 * before a mesh exists.
 */
using UnityEngine;

public class HeatPipe : MonoBehaviour{
	public GridPanel grid;
	public GameObject pipeObj;
	public int pipeType = -1;
}
