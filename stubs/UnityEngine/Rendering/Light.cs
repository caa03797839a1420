// Stand-in for Unity's Light, ReflectionProbe and Projector: they hold what is set; nothing is lit or rendered.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public float shadowStrength { get; set; } = 1f;
        public int cullingMask { get; set; } = -1;
    }

    public class ReflectionProbe : Behaviour
    {
        int renders;

        public ReflectionProbeMode mode { get; set; } = ReflectionProbeMode.Baked;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public float intensity { get; set; } = 1f;
        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
        public Vector3 center { get; set; }
        public Bounds bounds => new Bounds(transform.position + center, size);

        public int RenderProbe() => RenderProbe(null);
        public int RenderProbe(RenderTexture targetTexture) => ++renders;
        public bool IsFinishedRendering(int renderId) => renderId > 0 && renderId <= renders;
    }

    public class Projector : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 10f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.1f;
        public float farClipPlane { get; set; } = 100f;
        public Material material { get; set; }
    }
}
