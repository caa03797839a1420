/*
 * Component that labels an object with a baggage type.
 */
using UnityEngine;
using UnityEngine.Events;

public class BaggageHolder : MonoBehaviour
{
    public BaggageController.bType type;
}
