// Stand-in for Unity's Application: the host sets dataPath and reads quitRequested.
namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath { get; set; } = System.IO.Directory.GetCurrentDirectory();
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        public static bool quitRequested { get; internal set; }
        public static void Quit() => quitRequested = true;
        public static void Quit(int exitCode) => quitRequested = true;
    }
}
