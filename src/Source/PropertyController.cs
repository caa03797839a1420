/*
 * Runs the purchase flow for properties. PromptPropertyPurchase opens the buy or can't-buy panel
 * for one property and records it as currentProperty, and while it is set no other prompt opens;
 * CancelClicked or a successful BuyPropertyCo clears it. A purchase reveals the property's grid
 * panels in batches, swaps the floor meshes, charges the price and then calls
 * Property.BuyProperty. LoadPropertyCo does the same without charging.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PropertyController : MonoBehaviour {

    Property currentProperty;
    /// <summary>
    /// Properties whose prompt is open or whose purchase is under way; a property already listed
    /// cannot be prompted again.
    /// </summary>
    public List<Property> midPropertyActivationList = new List<Property>();

    public GameObject canBuyPanel;
    public GameObject cantBuyPanel;
    public Text panelText;
    public Text cantPanelText;
    

    void Awake() {
        Global.propertyController = this;
    }

    public void PromptPropertyPurchase(Property _incoming) {
        bool test = true;

        if (Global.panel.somePanelIsOn) {
            test = false;
        }
        if (!Global.loadAnimator.curtainCleared) {
            test = false;
        }
        if (Global.inGameMenu.menuIsOn) {
            test = false;
        }
        if (Global.tutorialController.midTutorial) {
            test = false;
        }
		if (Global.quickPanelController.waitingForV) {
            test = false;
        }
		if (Global.aiQuickPanel.midAreaEdit) {
            test = false;
        }
        if (Global.inGameMenu.menuIsOn) {
            test = false;
        }
        // Only one property can be handled at a time.
        if (currentProperty != null) {
            test = false;
        }

        if (test && !midPropertyActivationList.Contains(_incoming)) {
            midPropertyActivationList.Add(_incoming);
            currentProperty = _incoming;

            // Every mother property must be purchased; with no mother properties the property is
            // always buyable.
            bool canBuy = true;
            for (int i = 0; i < _incoming.motherProperty.Count; i++) {
                if (!_incoming.motherProperty[i].purchased) { canBuy = false; }
            }
            if (canBuy) {
                canBuyPanel.SetActive(true);
                cantBuyPanel.SetActive(false);

                // Both panels show the same size and price text; only which panel is active
                // differs.
                panelText.text = "<size=19><color=#add836ff>Property Size:</color></size> " + currentProperty.size + "\n" +
                    "<size=19><color=#add836ff>Property Price:</color></size> " + currentProperty.price.ToString() + " Gold";
            } else if (!canBuy) {
                canBuyPanel.SetActive(false);
                cantBuyPanel.SetActive(true);

                cantPanelText.text = "<size=19><color=#add836ff>Property Size:</color></size> " + currentProperty.size + "\n" +
                    "<size=19><color=#add836ff>Property Price:</color></size> " + currentProperty.price.ToString() + " Gold";
            }

            Global.panel.ShowPanel(7);
        }
    }

    public void CancelClicked() {
        bool isTrue = true;

        if (currentProperty == null) {
            isTrue = false;
        } else if (currentProperty != null) {
            if (!midPropertyActivationList.Contains(currentProperty)) {
                isTrue = false;
            }
        }

        if (isTrue) {
            midPropertyActivationList.Remove(currentProperty);
            currentProperty = null;
        }
    }

    public void BuyProperty() {
        StartCoroutine("BuyPropertyCo");
    }

    public IEnumerator BuyPropertyCo() {
        yield return null;

        // With too little gold nothing happens, and currentProperty stays set until CancelClicked
        // clears it.
        if (Global.money.gold >= currentProperty.price) {

            Global.panel.ClosePropertyPanel();

            // Grid panels are reactivated before the floors swap and gold is charged; starting the
            // coroutine by name passes its single argument.
            yield return StartCoroutine("SetPropertyGrid", true);
            yield return new WaitForSecondsRealtime(0.15f);
            
            currentProperty.subFloor.enabled = true;
            currentProperty.preFloor.gameObject.SetActive(false);
            Global.money.AddGold(-currentProperty.price, currentProperty.transform.position);
            Global.policy.thisMonth.construction += currentProperty.price;

            yield return new WaitForSecondsRealtime(0.15f);

            currentProperty.BuyProperty();
            if (midPropertyActivationList.Contains(currentProperty)) {
                midPropertyActivationList.Remove(currentProperty);
            }
            currentProperty = null;

        }
    }

    public IEnumerator LoadPropertyCo(Property _p) {
        yield return null;
        currentProperty = _p;
        yield return StartCoroutine("SetPropertyGrid", true);
        // Uses scaled time, unlike the real-time waits of a purchase.
        yield return new WaitForSeconds(0.15f);

        currentProperty.subFloor.enabled = true;
        currentProperty.preFloor.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.15f);
        currentProperty.BuyProperty();
        currentProperty = null;
    }

    public IEnumerator SetPropertyGrid(bool _enable) {
        int count = 0;
        for (int i = 0; i < currentProperty.gp.Count; i++) {
            currentProperty.gp[i].gameObject.SetActive(_enable);
            Global.pFX.DemoSmoke(currentProperty.gp[i].transform.position);
            count++;
            // Yields after every 15 panels, so 40 panels are spread over three frames, with yields
            // after the 15th and 30th.
            if (count > 14) {
                count = 0;
                yield return null;
            }
        }
    }

}
