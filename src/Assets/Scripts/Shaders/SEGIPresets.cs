/*
 * Holds an inspector list of SEGI presets.
 */
using UnityEngine;

public class SEGIPresets : MonoBehaviour
{
    public SEGIPreset[] presets;
}
