/*
 * Stretches UI blocker panels to cover the whole screen.
 */
using UnityEngine;

public class BlockerSizer : MonoBehaviour
{
    public RectTransform[] blocker;

    /// <summary>
    /// Adds 100 to the screen size so each blocker overshoots the edges.
    /// </summary>
    private void Awake()
    {
        for (int i = 0; i < blocker.Length; i++)
        {
            blocker[i].sizeDelta = new Vector2(Screen.width + 100f, Screen.height + 100f);
        }
    }

    /// <summary>
    /// Editor context-menu action that refills the array from every object tagged "blocker".
    /// </summary>
    [ContextMenu("DetectBlocker")]
    public void Detect()
    {
        GameObject[] ref1 = GameObject.FindGameObjectsWithTag("blocker");
        blocker = new RectTransform[ref1.Length];
        for (int i = 0; i < blocker.Length; i++)
        {
            blocker[i] = ref1[i].GetComponent<RectTransform>();
        }
    }
}
