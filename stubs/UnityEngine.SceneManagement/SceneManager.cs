// Stand-in for the engine's scene manager: LoadScene tears the current scene down (but for the
// objects kept by DontDestroyOnLoad) at the end of the frame and asks the host to build the named
// scene again.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded => true;
        public int buildIndex => 0;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static string active = "Main";
        /// <summary>The host's scene builder, called with the scene's name.</summary>
        public static Action<string> sceneBuilder;
        /// <summary>The scene a LoadScene call asked for, built at the end of the frame.</summary>
        static string requested;

        public static Scene GetActiveScene() => new Scene { name = active };
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            requested = sceneName;
            EngineLoop.afterFrame += Load;
        }
        public static void LoadScene(int index) => LoadScene(active);

        static void Load()
        {
            EngineLoop.afterFrame -= Load;
            if (requested == null) return;
            active = requested;
            requested = null;
            EngineLoop.UnloadScene();
            sceneBuilder?.Invoke(active);
        }
    }
}
