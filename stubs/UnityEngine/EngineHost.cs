// Engine host API (no engine counterpart): what the start and the tests use to run the engine stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        /// <summary>Folder holding persistentDataPath and streamingAssetsPath.</summary>
        public static string DataFolder { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Data");
        /// <summary>Game time of one frame, in seconds.</summary>
        public static float FrameTime { get; set; } = 1f / 60f;
        public static bool QuitRequested { get; internal set; }
        /// <summary>Exceptions thrown by game code that the engine caught and logged.</summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static void RegisterScene(string name, Action build) => SceneManager.builders.Add(new KeyValuePair<string, Action>(name, build));

        /// <summary>Makes an asset by name: a GameObject leaves the scene and becomes a prefab (no life cycle).</summary>
        public static void RegisterPrefab(string name, Object asset)
        {
            if (asset is GameObject g)
            {
                Transform t = g.transform;
                if (t.m_parent != null) { t.m_parent.children.Remove(t); t.m_parent = null; }
                Engine.roots.Remove(g);
                g.isAsset = true;
                Engine.Sync(g);
            }
            prefabs[name] = asset;
            ResourceLoader.Registered(name, asset);
        }

        public static Object FindAsset(string name) => prefabs.TryGetValue(name, out Object o) ? o : null;

        /// <summary>Runs code that creates objects with the life cycle held, then wakes them as a loaded scene would.</summary>
        public static void Build(Action build) => Engine.Build(build);

        public static void LoadFirstScene(string name) => SceneManager.Load(name, LoadSceneMode.Single);
        public static void Frame() => Engine.Frame(FrameTime);
        public static void RunFrames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Frame(); }
        public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / FrameTime - 1e-4));

        /// <summary>Drops every object and the engine's static state.</summary>
        public static void Reset()
        {
            Engine.Reset();
            SceneManager.Reset();
            prefabs.Clear();
            Resources.Reset();
            QuitRequested = false;
            Errors.Clear();
        }
    }
}
