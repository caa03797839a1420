/*
 * Holds a reference number and three text labels for one furniture entry in the UI.
 */
using UnityEngine;
using UnityEngine.UI;
public class FurniturePlacementBar : MonoBehaviour {
	public int refNum;
	public Text fText;
	public Text fPrice;
	public Text fNumber;
}
