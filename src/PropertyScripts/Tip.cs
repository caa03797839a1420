/*
 * Tooltip data for a UI element: its text, and an offset that Tooltip.ShowTooltip adds to the
 * element's position.
 */
using UnityEngine;

public class Tip : MonoBehaviour{
    public Vector3 offSet;

    [Multiline]
    public string tipText = "This_is_tool_tip";
}
