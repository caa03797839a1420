/*
 * Disables this component whenever it runs outside the Unity editor.
 */
using UnityEngine;

public class DevKit : MonoBehaviour
{
    void Awake()
    {
        if(Application.isEditor == false)
            enabled = false;
    }
}
