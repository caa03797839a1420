// Stand-in for CTAA (cinematic temporal anti-aliasing) CTAA_PC camera component: holds its settings; no image effect runs.
using UnityEngine;

public class CTAA_PC : MonoBehaviour
{
    public bool CTAA_Enabled = true;
}
