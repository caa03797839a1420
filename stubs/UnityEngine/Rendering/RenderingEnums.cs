// Stand-in for the UnityEngine.Rendering enums the renderers and settings hold.
namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}
