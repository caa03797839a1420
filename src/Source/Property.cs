/*
 * A buyable floor area in the world. Clicking it asks the property controller for a purchase
 * prompt, and buying it marks it purchased, opens its sub-gates and recalculates the tavern's
 * value. The other methods are editor context-menu tools that wire up the scene: CleanUp sets the
 * tag and the floor references, GetGrid claims the grid panels under the property, and GetMove
 * picks the two nearest of them, so GetGrid must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class Property : MonoBehaviour {

    public int price = 2000;
    public string size = "12 X 12";
    public string propertyRef;
    public List<GridPanel> gp = new List<GridPanel>();
    /// <summary>
    /// Properties that must all be purchased before this one can be bought.
    /// </summary>
    public List<Property> motherProperty = new List<Property>();
    public MainDoor[] subGates;
    public bool purchased = false;

    public MeshCollider mc;
    public GridPanel[] Move;
    public MeshRenderer preFloor;
    public MeshRenderer subFloor;
    public GameObject illuminationObj;
    public Transform gridRoot;

    void OnMouseDown() {
        // Clicks are ignored while a tutorial, menu, panel, blueprint or item placer is active or
        // a relocation is under way.
        if (!Global.tutorialController.midTutorial && !Global.inGameMenu.menuIsOn && !Global.panel.somePanelIsOn
            && !Global.blueprint.GetComponent<CanvasGroup>().interactable && !Global.itemPlacer.GetComponent<CanvasGroup>().interactable && !Global.relocate.isRelocating) {
            Global.propertyController.PromptPropertyPurchase(this);
        }
    }

    public void BuyProperty() {
        purchased = true;
        // The collider set by CleanUp or GetGrid is on this object, so disabling it stops further
        // mouse clicks on the property.
        mc.enabled = false;
        for (int i = 0; i < subGates.Length; i++) {
            subGates[i].OpenDoor();
        }
        Global.tavern.CalculateTavernValue();
        if (illuminationObj != null) illuminationObj.SetActive(true);
    }

    [ContextMenu("CleanUp")]
    public void CleanUp() {
        gameObject.isStatic = false;
        gameObject.layer = 0;
        gameObject.tag = "Property";

        MeshRenderer mr = GetComponent<MeshRenderer>();
        if (mr != null) {
            DestroyImmediate(mr);
            DestroyImmediate(GetComponent<MeshFilter>());
        }
        mc = GetComponent<MeshCollider>();

        int siblingNum = this.transform.GetSiblingIndex();
        // Takes the sibling half a child count earlier as the matching sub-floor; with 10 siblings
        // and this one at index 7 it picks index 2.
        siblingNum = siblingNum - (this.transform.parent.childCount / 2);

        subFloor = this.transform.parent.GetChild(siblingNum).GetComponent<MeshRenderer>();
        subFloor.enabled = false;
        subFloor.GetComponent<MeshCollider>().enabled = false;
        preFloor = this.gameObject.transform.GetChild(0).GetComponent<MeshRenderer>();

        // Raises the property to y 2 and moves its first child 2 units down in local space to
        // compensate.
        Vector3 tempV = this.transform.position;
        tempV.y = 2f;
        this.transform.position = tempV;
        preFloor.transform.localPosition = new Vector3(0f, -2f, 0f);

    }

    [ContextMenu("GetGrid")]
    public void GetGrid() {
        if (gridRoot == null) {
            gridRoot = GameObject.Find("gridRoot").transform;
        }

        gp.Clear();
        this.GetComponent<MeshCollider>().convex = true;
        // The collider is made convex and lifted 1.8 units while panels cast 5 units upward to
        // find it; both changes are undone after the loop.
        this.transform.position += new Vector3(0f, 1.8f, 0f);

        foreach (Transform i in gridRoot) {
            if (i.GetComponent<GridPanel>().property == null) {
                RaycastHit hit;
                if (Physics.Raycast(i.position, Vector3.up, out hit, 5f)) {
                    Property p = hit.transform.GetComponent<Property>();
                    if (p != null && p == this) {
                        i.GetComponent<GridPanel>().property = p;
                        gp.Add(i.GetComponent<GridPanel>());
                        i.gameObject.SetActive(false);
                    }
                }
            }
        }
        this.GetComponent<MeshCollider>().convex = false;
        this.transform.position -= new Vector3(0f, 1.8f, 0f);
        if (mc == null) {
            mc = this.GetComponent<MeshCollider>();
        }
        if (preFloor == null) {
            preFloor = this.transform.GetChild(0).GetComponent<MeshRenderer>();
        }
        if (subFloor == null) {
            string subString = this.transform.name;
            // The sub-floor is the sibling whose name is this name without its last 12 characters.
            subString = subString.Substring(0, subString.Length - 12);

            this.subFloor = this.transform.parent.Find(subString).GetComponent<MeshRenderer>();
        }
        this.transform.tag = "Property";
    }

    [ContextMenu("GetMove")]
    public void GetMove() {
        float dis = 1000f;
        float dis2 = 1000f;
        GridPanel tempGridB = null;
        GridPanel tempGridS = null;
        for (int i = 0; i < gp.Count; i++) {
            float gridDis = Vector3.Distance(this.transform.position, gp[i].transform.position);
            // Keeps the nearest panel in tempGridB and the second nearest in tempGridS; for
            // distances 3, 1, 2 the result is the panels at 1 and 2. An empty list leaves both
            // null, and a single panel leaves the second null.
            if (gridDis <= dis) {
                tempGridS = tempGridB;
                dis2 = dis;
                dis = gridDis;
                tempGridB = gp[i];
            } else if (gridDis <= dis2) {
                dis2 = gridDis;
                tempGridS = gp[i];
            }
        }
        Move = new GridPanel[2];
        Move[0] = tempGridB;
        Move[1] = tempGridS;
    }
}
