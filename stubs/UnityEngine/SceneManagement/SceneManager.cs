// Stand-in for Unity's SceneManager: loading unloads the objects not kept, then runs the host's builder for the scene.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string activeName = "";

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { name = activeName, buildIndex = Host.buildScenes.IndexOf(activeName) };

        public static void LoadScene(string sceneName) => Queue(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Queue(Host.buildScenes[sceneBuildIndex]);
        /// <summary>
        /// This stub ignores the mode argument in this overload and the async one below, so every
        /// load replaces the current scene. In Unity, Additive loads keep the current scene loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Queue(sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Queue(Host.buildScenes[sceneBuildIndex]);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(sceneName);

        static AsyncOperation Queue(string sceneName)
        {
            var op = new AsyncOperation();
            op.onActivate = () => Load(sceneName);
            Host.pendingSceneLoad += () => Activate(op);
            return op;
        }

        static void Activate(AsyncOperation op)
        {
            if (op.isDone) return;
            if (!op.allowSceneActivation) { Host.pendingSceneLoad += () => Activate(op); return; }
            op.Complete();
        }

        static void Load(string sceneName)
        {
            Host.UnloadScene();
            activeName = sceneName;
            Time.LevelLoaded();
            if (Host.sceneBuilders.TryGetValue(sceneName, out var build)) build();
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }
    }
}
