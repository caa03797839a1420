/*
 * Acts as the clickable box over a placed room. Hovering moves the renderer's object between two
 * layers, and a click opens the room panel through Global.quickPanelController when no blocking
 * game state is active. RefreshProbe re-renders the reflection probe with the room config's
 * background colour.
 */
using UnityEngine;

public class Roombox : MonoBehaviour
{
    public BoxCollider boxCollider;
    public Room rootRoom;
    public MeshRenderer r;
    public ReflectionProbe rp;

    public Vector3 panelRefOffSet;

    void Awake()
    {
        boxCollider = GetComponent<BoxCollider>();
    }

    public void SetRelocateOn()
    {
    }

    public void SetRelocateOff()
    {
    }

    public void EnableCollider(bool _true)
    {
        boxCollider.enabled = _true;
    }

    public void OnMouseEnter()
    {
        // Pointer over UI leaves the hover layer unchanged.
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        r.gameObject.layer = 26;
    }

    public void OnMouseOver()
    {
    }

    /// <summary>
    /// No UI check here, so leaving always restores layer 29.
    /// </summary>
    public void OnMouseExit()
    {
        r.gameObject.layer = 29;
    }

    /// <summary>
    /// Clicks are ignored during the tutorial, over UI, without a rootRoom, or while area editing.
    /// Any one of the flags below blocks the action; only when none is set is the AI quick panel
    /// closed before the room panel opens for this box.
    /// </summary>
    public void OnMouseDown()
    {
        if (!Global.tutorialController.midTutorial)
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            if (rootRoom != null && !Global.aiQuickPanel.editArea)
            {
				bool actionPossible = true;
				if(Global.panel.somePanelIsOn)
				{
					actionPossible = false;
				}
				if(Global.panel.itemPlacerPanelOn)
				{
					actionPossible = false;
				}
				if(Global.midGameReport.isMidReporting)
				{
					actionPossible = false;
				}
				if(Global.earthQuake.midQuake)
				{
					actionPossible = false;
				}
				if(Global.aiQuickPanel.midAreaEdit)
				{
					actionPossible = false;
				}
				if(Global.panel.blueprintPanelOn)
				{
					actionPossible = false;
				}
				if(Global.tavern.nameSettingNow)
				{
					actionPossible = false;
				}
				if(Global.quickPanelController.waitingForV)
				{
					actionPossible = false;
				}
				if(Global.quickPanelController.miditemMove)
				{
					actionPossible = false;
				}
                if(actionPossible)
                {
                    Global.aiQuickPanel.RequestClose();
                }

                if (actionPossible)
                {
                    Global.quickPanelController.ShowRoomPanel(this);
                }
            }
        }
    }

    public void BakeReflectionProbe()
    {
    }

    [ContextMenu("RefreshProbe")]
    public void RefreshProbe()
    {
        rp.backgroundColor = rootRoom.rootConfig.backgroundColor;
        rp.RenderProbe();
    }
}
