// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode): scenes are builders the start registers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool IsValid() => name != null;
    }

    public static class SceneManager
    {
        internal static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
        static Scene active;
        static string pendingName;
        static LoadSceneMode pendingMode;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        /// <summary>
        /// Before the first load this is the default Scene, whose IsValid() is false, while a
        /// running Unity player always has an active scene.
        /// </summary>
        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (IndexOf(sceneName) < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return; }
            pendingName = sceneName; pendingMode = mode;
        }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= builders.Count) { Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded"); return; }
            LoadScene(builders[sceneBuildIndex].Key, mode);
        }

        static int IndexOf(string name) => builders.FindIndex(b => b.Key == name);

        internal static void RunPendingLoad()
        {
            if (pendingName == null) return;
            string name = pendingName;
            pendingName = null;
            Load(name, pendingMode);
        }

        internal static void Load(string name, LoadSceneMode mode)
        {
            int index = IndexOf(name);
            if (mode == LoadSceneMode.Single)
                foreach (GameObject root in Engine.roots.ToArray())
                    if (!root.dontDestroy && root) Engine.DestroyNow(root);
            Scene scene = new Scene { name = name, buildIndex = index };
            if (mode == LoadSceneMode.Single) { active = scene; Time.levelLoadTime = Time.time; }
            Engine.Build(builders[index].Value);
            if (sceneLoaded != null)
                foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
                    try { handler(scene, mode); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Reset() { builders.Clear(); active = default; pendingName = null; sceneLoaded = null; }
    }
}
