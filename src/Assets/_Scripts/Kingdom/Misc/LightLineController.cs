/*
 * Aims a line at a target, stretches it to the distance and spaces fresh light copies evenly along
 * it.
 */
using UnityEngine;

public class LightLineController : MonoBehaviour
{
	public Transform lineObj;
	public Transform targetObj;
	public GameObject lightObj;
	public Transform lightRoot;
	public int numOfLights = 5;

	[ContextMenu("SetLine")]
	public void SetLine()
	{
		if (lineObj != null && targetObj != null)
		{
			lineObj.LookAt(targetObj);
			float dist = Vector3.Distance(lineObj.position, targetObj.position);
			// Length is measured in units of 20, so a distance of 40 gives a z scale of 2.
			dist /= 20;
			lineObj.localScale = new Vector3(1f, 1f, dist);

			if (lightRoot.childCount > 0)
			{
				for (int i = lightRoot.childCount - 1; i >= 0; i--)
				{
					DestroyImmediate(lightRoot.GetChild(i).gameObject);
				}
			}

			if (lightObj != null)
			{
				// Splits the 20-unit local length into numOfLights+1 gaps, so 5 lights sit near
				// 3.3, 6.7, 10, 13.3 and 16.7. Each is placed under the scaled line, then moved to
				// lightRoot, keeping its world position.
				float div = 20f / (numOfLights + 1);
				for (int i = 0; i < numOfLights; i++)
				{
					GameObject tempObj = Instantiate(lightObj, Vector3.zero, Quaternion.identity, lineObj);
					tempObj.transform.localPosition = new Vector3(0, 0, (div) + div * i);
					tempObj.transform.SetParent(lightRoot);
					tempObj.transform.localScale = Vector3.one;
				}
			}
		}
	}
}
