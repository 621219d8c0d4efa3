// Stand-in for Unity's SceneManager (headless, for this project): a scene is a builder the host registered under a name;
// loading runs it (the objects it creates belong to that scene), unloading destroys the scene's root objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; private set; }

        internal Scene(string name) { this.name = name; }

        public bool isLoaded { get { return name != null && SceneManager.s_loaded.Contains(name); } }
    }

    public static class SceneManager
    {
        public const string BOOT = "Boot";

        static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<AsyncOperation, Action>> s_pending = new List<KeyValuePair<AsyncOperation, Action>>();
        internal static readonly List<string> s_loaded = new List<string> { BOOT };
        internal static string s_active = BOOT;
        internal static string s_loading;

        /// <summary>Host-facing: the builder that composes the named scene.</summary>
        public static void Register(string name, Action builder) { s_builders[name] = builder; }

        public static Scene GetSceneByName(string name) { return new Scene(s_loaded.Contains(name) ? name : null); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            s_active = scene.name;
            return true;
        }

        /// <summary>Runs the builder at the next frame's coroutine step, then isDone.</summary>
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation l_op = new AsyncOperation();
            s_pending.Add(new KeyValuePair<AsyncOperation, Action>(l_op, () => Load(name, mode)));
            return l_op;
        }

        public static AsyncOperation UnloadSceneAsync(string name)
        {
            AsyncOperation l_op = new AsyncOperation();
            s_pending.Add(new KeyValuePair<AsyncOperation, Action>(l_op, () => Unload(name)));
            return l_op;
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (string l_scene in s_loaded.ToArray()) Unload(l_scene);
            Action l_builder;
            // Unity checks the name in LoadSceneAsync itself and returns null; here it is checked
            // only when the load runs, after Single mode has already unloaded every scene.
            if (!s_builders.TryGetValue(name, out l_builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered");
                return;
            }
            s_loaded.Add(name);
            if (mode == LoadSceneMode.Single) s_active = name;
            s_loading = name;
            try { l_builder(); }
            catch (Exception e) { Engine.ReportException(e); }
            finally { s_loading = null; }
        }

        static void Unload(string name)
        {
            if (!s_loaded.Remove(name)) return;
            foreach (GameObject go in Engine.s_objects.ToArray())
                if (go.transform.m_parent == null && go.m_scene == name && !go.m_isAsset) Object.DestroyImmediate(go);
            if (s_active == name) s_active = s_loaded.Count > 0 ? s_loaded[0] : BOOT;
        }

        internal static void ProcessPending()
        {
            KeyValuePair<AsyncOperation, Action>[] l_now = s_pending.ToArray();
            s_pending.Clear();
            foreach (KeyValuePair<AsyncOperation, Action> p in l_now)
            {
                p.Value();
                p.Key.isDone = true;
            }
        }

        internal static void Reset()
        {
            s_builders.Clear();
            s_pending.Clear();
            s_loaded.Clear();
            s_loaded.Add(BOOT);
            s_active = BOOT;
            s_loading = null;
        }
    }
}
