// Stand-in for SEGI (Sonic Ether global illumination) and its presets: holds the settings; no lighting is computed.
using UnityEngine;

/// <summary>
/// Holds SEGI's global illumination settings as plain fields, and no lighting is computed from
/// them. ApplyPreset copies each field of a SEGIPreset over its namesake, leaving only updateGI
/// untouched.
/// </summary>
public class SEGI : MonoBehaviour
{
    public enum VoxelResolution { low = 128, high = 256 }

    public bool updateGI = true;
    public VoxelResolution voxelResolution = VoxelResolution.high;
    public bool voxelAA;
    public int innerOcclusionLayers = 1;
    public bool infiniteBounces;
    public float temporalBlendWeight = 0.1f;
    public bool useBilateralFiltering;
    public bool halfResolution = true;
    public bool stochasticSampling = true;
    public bool doReflections = true;
    public int cones = 6;
    public int coneTraceSteps = 14;
    public float coneLength = 1f;
    public float coneWidth = 5.5f;
    public float occlusionStrength = 1f;
    public float nearOcclusionStrength = 0.5f;
    public float giGain = 1f;
    public float nearLightGain = 1f;
    public float secondaryBounceGain = 1f;
    public int reflectionSteps = 64;

    public void ApplyPreset(SEGIPreset preset)
    {
        voxelResolution = preset.voxelResolution;
        voxelAA = preset.voxelAA;
        innerOcclusionLayers = preset.innerOcclusionLayers;
        infiniteBounces = preset.infiniteBounces;
        temporalBlendWeight = preset.temporalBlendWeight;
        useBilateralFiltering = preset.useBilateralFiltering;
        halfResolution = preset.halfResolution;
        stochasticSampling = preset.stochasticSampling;
        doReflections = preset.doReflections;
        cones = preset.cones;
        coneTraceSteps = preset.coneTraceSteps;
        coneLength = preset.coneLength;
        coneWidth = preset.coneWidth;
        occlusionStrength = preset.occlusionStrength;
        nearOcclusionStrength = preset.nearOcclusionStrength;
        giGain = preset.giGain;
        nearLightGain = preset.nearLightGain;
        secondaryBounceGain = preset.secondaryBounceGain;
        reflectionSteps = preset.reflectionSteps;
    }
}

public class SEGIPreset : ScriptableObject
{
    public SEGI.VoxelResolution voxelResolution = SEGI.VoxelResolution.high;
    public bool voxelAA;
    public int innerOcclusionLayers = 1;
    public bool infiniteBounces = true;
    public float temporalBlendWeight = 0.15f;
    public bool useBilateralFiltering = true;
    public bool halfResolution = true;
    public bool stochasticSampling = true;
    public bool doReflections = true;
    public int cones = 13;
    public int coneTraceSteps = 8;
    public float coneLength = 1f;
    public float coneWidth = 6f;
    public float occlusionStrength = 1f;
    public float nearOcclusionStrength;
    public float giGain = 1f;
    public float nearLightGain = 1f;
    public float secondaryBounceGain = 1f;
    public int reflectionSteps = 64;
}
