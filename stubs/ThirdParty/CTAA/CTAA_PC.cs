// Stand-in for CTAA (cinematic temporal anti-aliasing) CTAA_PC camera component: holds its settings; no image effect runs.
using UnityEngine;

public class CTAA_PC : MonoBehaviour
{
    public bool CTAA_Enabled = true;
    public int TemporalStiffness = 3;
    public float AdaptiveSharpness = 0.2f;
    public float TemporalJitterScale = 0.475f;
    public bool AntiShimmerMode;
}
