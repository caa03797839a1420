/*
 * Holds two Text references for other code to fill; there is no behaviour here.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeeBoxController : MonoBehaviour
{
    public Text descText;
    public Text showText;
}
