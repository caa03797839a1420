// Stand-in for Unity's Application: the host sets dataPath and reads quitRequested.
namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, WindowsEditor }

    public static class Application
    {
        public static string dataPath { get; set; } = System.IO.Directory.GetCurrentDirectory();
        public static string persistentDataPath { get; set; } = System.IO.Directory.GetCurrentDirectory();
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string version { get; set; } = "1.0";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool quitRequested { get; internal set; }
        public static void Quit() => quitRequested = true;
        public static void Quit(int exitCode) => quitRequested = true;
    }
}
