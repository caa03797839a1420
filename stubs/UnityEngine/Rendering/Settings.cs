// Stand-in for Unity's Screen, Cursor, QualitySettings, SystemInfo and RenderSettings: they hold what is set; the host resets them.
namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }
    public enum ShadowQuality { Disable, HardOnly, All }
    public enum ShadowResolution { Low, Medium, High, VeryHigh }
    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static float dpi { get; set; } = 96f;
        public static Resolution[] resolutions { get; set; } = { new Resolution { width = 1920, height = 1080, refreshRate = 60 } };

        /// <summary>
        /// In this stub the new size shows in Screen.width and Screen.height at once. Unity applies
        /// a resolution switch at the end of the current frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register() => Host.resetHook += ResetSettings;

        static void ResetSettings()
        {
            SetResolution(1920, 1080, true);
            dpi = 96f;
            resolutions = new[] { new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
            Cursor.Reset();
            QualitySettings.Reset();
            RenderSettings.Reset();
            AudioListener.Reset();
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static Texture2D currentTexture { get; private set; }
        public static Vector2 currentHotspot { get; private set; }
        public static CursorMode currentMode { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            currentTexture = texture;
            currentHotspot = hotspot;
            currentMode = cursorMode;
        }

        internal static void Reset()
        {
            visible = true;
            lockState = CursorLockMode.None;
            SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }

    public static class QualitySettings
    {
        static readonly string[] defaultNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int level = 5;

        public static string[] names => (string[])defaultNames.Clone();
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;
        public static float shadowDistance { get; set; } = 150f;
        public static int antiAliasing { get; set; } = 0;
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static int vSyncCount { get; set; } = 1;
        public static float lodBias { get; set; } = 2f;
        public static int masterTextureLimit { get; set; }

        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        /// <summary>
        /// In this stub only the stored index changes, and shadows, anti-aliasing and the other
        /// fields keep their values. In Unity, switching level applies the settings of that level.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            if (index < 0 || index >= names.Length) return;
            level = index;
        }

        internal static void Reset()
        {
            level = 5;
            shadows = ShadowQuality.All;
            shadowResolution = ShadowResolution.High;
            shadowDistance = 150f;
            antiAliasing = 0;
            anisotropicFiltering = AnisotropicFiltering.Enable;
            vSyncCount = 1;
            lodBias = 2f;
            masterTextureLimit = 0;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This stub returns a fixed string, whereas Unity reports the graphics API and driver
        /// actually in use.
        /// </summary>
        public static string graphicsDeviceVersion => "Stand-in 1.0";
    }

    public static class RenderSettings
    {
        public static float ambientIntensity { get; set; } = 1f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Rendering.AmbientMode ambientMode { get; set; } = Rendering.AmbientMode.Skybox;
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static Material skybox { get; set; }

        internal static void Reset()
        {
            ambientIntensity = 1f;
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
            ambientMode = Rendering.AmbientMode.Skybox;
            fog = false;
            fogColor = Color.gray;
            fogDensity = 0.01f;
            skybox = null;
        }
    }
}
