/*
 * Exposes an assignable AIController reference on the GameObject carrying this component.
 */
using UnityEngine;

public class AIDetect : MonoBehaviour
{
    public AIController aic;
}
