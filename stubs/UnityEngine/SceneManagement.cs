// Stand-in for the Unity engine: SceneManager (scenes are built by builders that the host registers through Engine.RegisterScene).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>
    /// Scene holds only a name here, while Unity's Scene also offers members such as buildIndex,
    /// path and isLoaded.
    /// </summary>
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        internal const int DontDestroyOnLoadSceneId = 0;
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static string s_ActiveName = "";
        static string s_Pending;
        static LoadSceneMode s_PendingMode;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void Register(string name, Action build) { s_Builders[name] = build; }

        public static Scene GetActiveScene() { return new Scene(s_ActiveName); }

        /// <summary>Loads at the end of the current frame (or at the start of the next Engine.Step when called between frames).</summary>
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !s_Builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return;
            }
            s_Pending = sceneName;
            s_PendingMode = mode;
        }

        internal static void LoadPending()
        {
            while (s_Pending != null)
            {
                string name = s_Pending;
                LoadSceneMode mode = s_PendingMode;
                s_Pending = null;
                if (mode == LoadSceneMode.Single)
                {
                    Lifecycle.DestroySceneObjects(Lifecycle.ActiveSceneId);
                    Lifecycle.ActiveSceneId++;
                    s_ActiveName = name;
                }
                Lifecycle.RunBuilder(s_Builders[name]);
                Action<Scene, LoadSceneMode> handler = sceneLoaded;
                if (handler != null)
                    foreach (Action<Scene, LoadSceneMode> h in handler.GetInvocationList())
                    {
                        try { h(new Scene(name), mode); }
                        catch (Exception e) { Debug.LogException(e); }
                    }
            }
        }
    }
}
