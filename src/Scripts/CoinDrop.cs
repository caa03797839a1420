/*
 * Only holds two inspector-assigned references: a coin GameObject and an FPSDisplayer.
 */
using UnityEngine;

public class CoinDrop : MonoBehaviour {
    public GameObject coinObj;
    public FPSDisplayer fpsD;
}
