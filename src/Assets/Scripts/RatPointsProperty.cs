/*
 * Editor context-menu tools that move each child rat point onto the NavMesh; Rat reads
 * rootProperty to check whether the group's property is purchased. SetPoints casts a line outward
 * from one unit below the group toward a random spot 100 units away and places the child one unit
 * below the NavMesh edge nearest the hit. SetPointsLevelTen instead snaps each child to the
 * NavMesh within 10 units.
 */
using UnityEngine;
using UnityEngine.AI;

public class RatPointsProperty : MonoBehaviour
{
	public Property rootProperty;
	
	[ContextMenu("SetRatPoints")]
	public void SetPoints()
	{
		int b = 0;
		int count = 0;
		foreach(Transform t in transform)
		{
			bool point = false;
			int iter = 0;
			while(!point)
			{
				Vector2 randomPos = Random.insideUnitCircle;
				Vector3 randomSpot = new Vector3(randomPos.x,0.0f,randomPos.y);
				randomSpot.Normalize();
				randomSpot *= 100.0f;
				randomSpot += transform.position;
				Vector3 tPos = transform.position + Vector3.down;
				Vector3 outerP = randomSpot + Vector3.down;
				Vector3 navPos = transform.position;
				Debug.DrawLine(tPos,outerP,Color.red, 5.0f);
				RaycastHit hit;
				if(Physics.Linecast(tPos,outerP, out hit))
				{
					NavMeshHit nmhit;
					if(NavMesh.FindClosestEdge( hit.point, out nmhit, NavMesh.AllAreas))
					{
						Debug.DrawLine(tPos,nmhit.position, Color.green, 5.0f);
						navPos = nmhit.position + Vector3.down;
						count++;
						point = true;
						t.position = navPos;
					}
				}
				iter++;
				// After 13 failed casts the loop ends and the child keeps its old position; the
				// log then reports placed children out of the total.
				if(iter > 12)
					point = true;
			}
			if(!point)
				b++;
		}
		Debug.Log(count.ToString() + " / " + transform.childCount.ToString());
	}
	
	[ContextMenu("SetRatPointsFor Level 10")]
	public void SetPointsLevelTen()
	{
		foreach(Transform t in transform)
		{
			NavMeshHit hit;
			if(NavMesh.SamplePosition(t.position, out hit, 10.0f, NavMesh.AllAreas))
			{
				t.position = hit.position;
			}
			else if(!NavMesh.SamplePosition(t.position, out hit, 10.0f, NavMesh.AllAreas))
			{
				Debug.Log("Error: Couldn't find navmesh point for rat point", t.gameObject);
			}
		}
	}
}
