/*
 * Sizes each window's parent 10 by 32 units larger than the window, and the shadow at the same
 * index 21 by 32 larger, run from the context menu.
 */
using UnityEngine;

public class LobbyShadow : MonoBehaviour
{
	[ContextMenu("SetShadow")]
	public void SetShadows()
	{
		for (int i = 0; i < this.shadow.Length; i++)
		{
			this.window[i].parent.GetComponent<RectTransform>().sizeDelta = this.window[i].sizeDelta + new Vector2(10f, 32f);
			this.shadow[i].sizeDelta = this.window[i].sizeDelta + new Vector2(21f, 32f);
		}
	}

	public RectTransform[] shadow;

	public RectTransform[] window;
}
