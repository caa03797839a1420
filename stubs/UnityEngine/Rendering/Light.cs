// Stand-in for Unity's Light, ReflectionProbe and Projector: they hold what is set; nothing is lit or rendered.

namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public class ReflectionProbe : Behaviour
    {
        int renders;

        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);

        public int RenderProbe() => RenderProbe(null);
        public int RenderProbe(RenderTexture targetTexture) => ++renders;
    }

    public class Projector : Behaviour
    {
        public float orthographicSize { get; set; } = 10f;
    }
}
