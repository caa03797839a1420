/*
 * Forwards hover events to the global Tooltip. Showing a tooltip also freezes smart help and plays
 * the hover sound; hiding it unfreezes smart help.
 */
using UnityEngine;

public class TooltipProxy : MonoBehaviour {

    public TooltipProxy()
    {
    }

    public void ShowTooltip(Tip _tip)
    {
        Global.tooltip.ShowTooltip(_tip);
        Global.tooltip.FreezeSmartHelp();
        Global.uiSound.PlayBarHoverSound(); 
    }

    public void HideTooltip()
    {
        Global.tooltip.HideTooltip();
        Global.tooltip.UnFreezeSmartHelp();
    }

}
