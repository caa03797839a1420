/*
 * Guides the player through the first stage by polling game and UI state through Global.
 * StartTutorial picks a coroutine by the level's tutorial number and clears Global.playTutorial in
 * every case, so it runs at most once. Stage0Tutorial sets the helper text and highlights a target
 * with BoxShow. Between steps it yields each frame until a panel's alpha or a game flag reaches
 * the expected value. BoxShow hides the full-screen cover and BoxHide shows it again, so only the
 * framed control stays reachable. Stages 1 to 3 only log a message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// True only during the naming step of Stage0Tutorial.
    /// </summary>
    public bool canNameNow;

    public Button nameCancelCover;
    public Button nameSetCover;

    public GameObject worldHighlight;

    public Transform namingBoard;

    public GameObject tutorialHUD;

    /// <summary>
    /// True from the start to the end of Stage0Tutorial.
    /// </summary>
    public bool midTutorial;

    public RectTransform btnFurniture;
    public RectTransform btnStaff;
    public RectTransform btnZone;

    public CanvasGroup furniturePanel;
    public CanvasGroup staffPanel;

    public RectTransform btnBar;
    public RectTransform btnKitchen;
    public RectTransform btnPurchaseFurniture;//가격 부분 버튼

    public ItemPanel itemPanel;

    public CanvasGroup itemPlacerPanel;

    public CanvasGroup blueprintPanel;

    public RectTransform btnBartender;
    public RectTransform btnHire;

    public RectTransform btnNext;
    public RectTransform box;
    public GameObject cover;

    public Image arrowUp, arrowSide;
    public CanvasScaler cs;

    void Awake()
    {
        Global.tutorialController = this;
    }

    public void StartTutorial()
    {
        // The if covers only the switch; clearing playTutorial below always runs.
        if(Global.playTutorial)
        switch (Global.currentLevel.tutorial)
        {
            case 0:
                StartCoroutine("Stage0Tutorial");
                break;
                // A tutorial number outside 0–3 starts no coroutine.
                case 1:
                    StartCoroutine("Stage1Tutorial");
                    break;
                    case 2:
                        StartCoroutine("Stage2Tutorial");
                        break;
                        case 3:
                            StartCoroutine("Stage3Tutorial");
                            break;
        }

        Global.playTutorial = false;
    }

    public IEnumerator Stage0Tutorial()
    {
        midTutorial = true;
        ShowCover();
        yield return null;
        Global.helper.InteractiveMsg("To begin with, let's build a bar first. You can build furnitures through the furniture panel.");
        // This wait uses scaled time, unlike the realtime waits later on, so it stretches or stops
        // with Time.timeScale.
        yield return new WaitForSeconds(2.5f);
        BoxShow(btnFurniture, true);
        // Compares for exactly 1, so a panel fade that stops short of 1 leaves the tutorial
        // waiting here.
        while (furniturePanel.alpha != 1)
            yield return null;
        BoxHide();
        Global.helper.boxText.text = "Choose bar from the list.";
        BoxShow(btnBar, true);
        while (itemPanel.numOfItems[1] < 1)
            yield return null;
        Global.helper.boxText.text = "Click purchase.";
        BoxShow(btnPurchaseFurniture, true);
        while (furniturePanel.alpha != 0)
            yield return null;
        BoxHide();
        Global.helper.boxText.text = "Click left mouse button to place the bar and right mouse button to rotate.";
        yield return new WaitForSecondsRealtime(0.25f);
        while (itemPlacerPanel.alpha != 0)
            yield return null;
        Global.helper.boxText.text = "Well done!";
        yield return new WaitForSecondsRealtime(1f);
        Global.helper.boxText.text = "Now let's hire a bartender for it.";
        BoxShow(btnStaff, true);
        // Waits only until the staff panel starts to appear. The later check waits until it leaves
        // alpha 1, which is when closing begins.
        while (staffPanel.alpha == 0)
            yield return null;
        BoxHide();
        Global.helper.boxText.text = "Choose any bartender you'd like to hire.";
        yield return new WaitForSecondsRealtime(0.2f);
        BoxShow(btnBartender, true);
        while (Global.staffPanel.currentCategory != 1)
            yield return null;
        Global.helper.boxText.text = "Click hire.";
        BoxShow(btnHire, true);
        while (staffPanel.alpha == 1)
            yield return null;
        BoxHide();
        yield return new WaitForSecondsRealtime(0.3f);
        Global.helper.boxText.text = "Place the bartender anywhere with left mouse button. He should be able to find his way to the bar.";
        while (Global.staff.currentAI != null)
            yield return null;
        yield return new WaitForSecondsRealtime(0.3f);
        Global.helper.boxText.text = "Excellent.";
        yield return new WaitForSecondsRealtime(3f);
        Global.helper.boxText.text = "For your information, you can pick your staff up with your right mouse button.";
        yield return new WaitForSecondsRealtime(4f);
        Global.helper.boxText.text = "and drop him with your left mouse button.";
        yield return new WaitForSecondsRealtime(3f);
        Global.helper.boxText.text = "Let's try to build a kitchen.";
        yield return new WaitForSecondsRealtime(3f);
        Global.helper.boxText.text = "Click on the zone panel to build a kitchen.";
        BoxShow(btnZone, true);
        // These loops follow the zone panel through four stages: opening (above 0), almost open
        // (0.8), closing (below 0.3) and closed (0). The kitchen button is framed only between
        // almost open and closing.
        while (Global.panel.panels[0].alpha == 0)
            yield return null;
        BoxHide();
        while (Global.panel.panels[0].alpha < 0.8f)
            yield return null;
        BoxShow(btnKitchen, true);
        Global.helper.boxText.text = "Select kitchen.";
        while (Global.panel.panels[0].alpha >= 0.3f)
            yield return null;
        BoxHide();
        while (Global.panel.panels[0].alpha > 0)
            yield return null;
        Global.helper.boxText.text = "Drag your mouse over an area to build kitchen. Click PROCEED when the tiles are not red.";
        // Caches the Room from the first non-null currentRoom and keeps that reference for the
        // rest of the loop.
        Room cr = null;
        while (!Global.zone.protectRoom)
        {
            if (Global.zone.currentRoom != null)
            {
                if (cr == null)
                    cr = Global.zone.currentRoom.GetComponent<Room>();

                // The proceed button is framed, with the side arrow, only while the room reports
                // isBlue.
                if (cr.isBlue)
                    BoxShow(btnNext, false);
                else if (!cr.isBlue)
                    BoxHide();
            }
            yield return null;
        }
        BoxHide();

        Global.helper.boxText.text = "Place door on one of the walls.";
        while (!Global.zone.doorSet)
            yield return null;

        Global.helper.boxText.text = "Place the prep table and stock pile inside the room with left mouse button.";
        while (!Global.blueprint.minimumFurniturePlaced)
            yield return null;

        Global.helper.boxText.text = "Click PROCEED to finish building.";
        BoxShow(btnNext, false);
        while (blueprintPanel.alpha == 1)
            yield return null;
        BoxHide();
        Global.helper.boxText.text = "Well done! That's how you build rooms!";
        yield return new WaitForSecondsRealtime(3f);
        Global.helper.boxText.text = "Now, let's try to name our tavern.";
        yield return new WaitForSecondsRealtime(2f);
        Global.helper.boxText.text = "Click on the long green signboard by the gate.";
        yield return new WaitForSecondsRealtime(0.2f);
        canNameNow = true;
        Global.controller.StartCoroutine(Global.controller.MoveCameraToTransformSlow(namingBoard));
        // Cancel is disabled until a name is set, so the naming step cannot be dismissed.
        nameCancelCover.interactable = false;
        worldHighlight.transform.position = Global.controller.WorldToScreen(namingBoard.position);
        worldHighlight.gameObject.SetActive(true);
        // Moves the highlight to the board's screen position every frame while the camera pans
        // toward it.
        while (!Global.tavern.nameSettingNow)
        {
            worldHighlight.transform.position = Global.controller.WorldToScreen(namingBoard.position);
            yield return null;
        }
        worldHighlight.gameObject.SetActive(false);
        Global.helper.boxText.text = "Give your tavern a name.";
        while (Global.tavern.nameSettingNow)
            yield return null;
        canNameNow = false;
        Global.helper.boxText.text = "Excellent choice.";
        nameCancelCover.interactable = true;
        yield return new WaitForSecondsRealtime(1f);
        Global.helper.boxText.text = "Remember that without a tavern name, your reputation will not accumulate.";
        yield return new WaitForSecondsRealtime(4f);
        Global.helper.boxText.text = "This is where this little tutorial session ends, so figure out the rest of the stuff from here on.";
        yield return new WaitForSecondsRealtime(6f);
        Global.helper.boxText.text = "By the way, I'd build couple tables and hire maidens to serve food...";
        yield return new WaitForSecondsRealtime(5f);
        Global.helper.boxText.text = "Good luck!";
        yield return new WaitForSecondsRealtime(4f);
        // Closes the helper, clears the tutorial flag, removes the cover and hides the tutorial
        // HUD, in that order.
        Global.helper.EndInteractiveMsg();
        midTutorial = false;
        HideCover();
        DisableTutorialUI();
    }

    public void DisableTutorialUI()
    {
        tutorialHUD.SetActive(false);
    }

    public IEnumerator Stage1Tutorial()
    {
        yield return null;

        Debug.Log("Tutorial Started");
    }

    public IEnumerator Stage2Tutorial()
    {
        yield return null;

        Debug.Log("Tutorial Started");
    }

    public IEnumerator Stage3Tutorial()
    {
        yield return null;

        Debug.Log("Tutorial Started");
    }

    void BoxShow(RectTransform _target, bool _up)
    {
        arrowUp.enabled = _up;
        arrowSide.enabled = !_up;

        box.position = FindCenterPoint(_target);
        // Adds 6 units to each size, a 3-unit margin per side; a 100 × 40 button gets a 106 × 46
        // box.
        box.sizeDelta = new Vector2(_target.rect.width + 6, _target.rect.height + 6);

        box.GetComponent<CanvasGroup>().alpha = 1f;
        box.GetComponent<CanvasGroup>().blocksRaycasts = true;
        box.position = FindCenterPoint(_target);
        HideCover();
    }

    void BoxHide()
    {
        box.GetComponent<CanvasGroup>().alpha = 0f;
        box.GetComponent<CanvasGroup>().blocksRaycasts = false;
        ShowCover();
    }

    void ShowCover()
    {
        cover.SetActive(true);
    }

    void HideCover()
    {
        cover.SetActive(false);
    }

    /// <summary>
    /// Turns a pivot-based position into the rect's centre by offsetting half the size per axis,
    /// scaled from canvas units to screen units by the CanvasScaler. For pivot (0, 1), a 100 × 40
    /// rect and scale factor 2, x moves by +100 and y by -40.
    /// </summary>
    Vector3 FindCenterPoint(RectTransform _target)
    {
        var newV = Vector3.zero;
        var targetHeight = _target.rect.height;
        var targetWidth = _target.rect.width;
        var ratioY = 0.5f - _target.pivot.y;
        var ratioX = 0.5f - _target.pivot.x;

        newV.x = _target.position.x + (targetWidth * ratioX) * cs.scaleFactor;
        newV.y = _target.position.y + (targetHeight * ratioY) * cs.scaleFactor;

        return newV;
    }
}
