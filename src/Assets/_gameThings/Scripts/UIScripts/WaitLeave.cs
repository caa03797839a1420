/*
 * Registers this component as the shared Global.waitLeave reference on Awake.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;

public class WaitLeave : MonoBehaviour {

    private void Awake()
    {
        Global.waitLeave = this;
    }
}
