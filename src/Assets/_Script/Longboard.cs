/*
 * Makes a physics board react to the mouse. Hovering gives it a forward impulse at most once every
 * 6 seconds, and clicking opens the tavern naming prompt through Global.tavern. Start registers
 * the transform as Global.tutorialController.namingBoard. A click counts only once the load
 * curtain has cleared and the mouse may move. During a tutorial it also needs canNameNow; outside
 * one it needs no open panel, menu, blueprint or item placer, no selected AI, no UI under the
 * pointer, no pending V input, no area edit and no quake.
 */
using UnityEngine;

public class Longboard : MonoBehaviour
{
    public UnityEngine.UI.Text t;

    public Rigidbody board;
    /// <summary>
    /// Starting far in the past lets the very first hover push the board.
    /// </summary>
    float lastImpulse = -1000;


    void Start()
    {
        Global.tutorialController.namingBoard = transform;
    }

    void OnMouseEnter()
    {
        if (Time.timeSinceLevelLoad - lastImpulse >= 6)
        {
            board.AddRelativeForce(new Vector3(0, 0, 3), ForceMode.Impulse);
            lastImpulse = Time.timeSinceLevelLoad;
        }
    }

    void OnMouseDown()
    {
        if (Global.loadAnimator.curtainCleared && Mouse.canMove)
        {
            bool clickable = true;
            if (Global.tutorialController.midTutorial)
            {
                clickable = Global.tutorialController.canNameNow;

                if (clickable)
                {
                    Global.tavern.ShowTavernNameSetPrompt(transform);
                }
            }
            else if (!Global.tutorialController.midTutorial)
            {
                if (Global.panel.somePanelIsOn)
                {
                    clickable = false;
                }
                if (Global.inGameMenu.menuIsOn)
                {
                    clickable = false;
                }
                if (Global.panel.blueprintPanelOn)
                {
                    clickable = false;
                }
                if (Global.panel.itemPlacerPanelOn)
                {
                    clickable = false;
                }
                if (Global.staff.currentAI != null)
                {
                    clickable = false;
                }
                if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                {
                    clickable = false;
                }
                if (Global.quickPanelController.waitingForV)
                {
                    clickable = false;
                }
                if (Global.aiQuickPanel.editArea)
                {
                    clickable = false;
                }
                if (Global.earthQuake.midQuake)
                {
                    clickable = false;
                }

                if (clickable)
                {
                    Global.tavern.ShowTavernNameSetPrompt(transform);
                }
            }
        }
    }

}
