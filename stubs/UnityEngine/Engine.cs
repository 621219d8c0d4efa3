// Stand-in for Unity's player loop (headless, for this project): the host drives frames through Engine.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static List<Coroutine> s_endOfFrame = new List<Coroutine>();
        static List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();

        /// <summary>Where every stand-in and Debug line goes.</summary>
        public static Action<string> Output = Console.WriteLine;

        /// <summary>Called once a frame after coroutines, with the frame's deltaTime (tweens hook in here).</summary>
        public static event Action<float> Ticked;

        /// <summary>Called by Reset, so other stand-ins can forget their state.</summary>
        public static event Action Resetting;

        /// <summary>While true, new GameObjects are prefab assets: no scene, no lifecycle.</summary>
        public static bool BuildingAssets;

        public static int FrameCount { get; private set; }

        public static void Print(string line) { Output(line); }

        internal static void ReportException(Exception e)
        {
            Print("Exception: " + e);
        }

        public static void Frame()
        {
            // Each frame advances by a fixed step from targetFrameRate, using 30 when it is unset.
            // Unity uses the real elapsed time.
            float l_dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            FrameCount++;
            Time.deltaTime = l_dt;
            Time.s_time += l_dt;
            Input.BeginFrame();

            // This loop sends only Start and Update. Unity's player loop also runs FixedUpdate and
            // LateUpdate.
            MonoBehaviour[] l_behaviours = s_behaviours.ToArray();
            foreach (MonoBehaviour mb in l_behaviours)
            {
                if (!mb.m_started && mb.isActiveAndEnabled && !mb.m_destroyed)
                {
                    mb.m_started = true;
                    Life.Send(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in l_behaviours)
                if (mb.m_started && mb.isActiveAndEnabled && !mb.m_destroyed) Life.Send(mb, "Update");

            SceneManager.ProcessPending();
            foreach (Coroutine c in s_coroutines.ToArray()) c.Resume(false);
            Ticked?.Invoke(l_dt);

            Coroutine[] l_end = s_endOfFrame.ToArray();
            s_endOfFrame.Clear();
            foreach (Coroutine c in l_end) c.Resume(true);

            foreach (KeyValuePair<Object, float> d in s_destroys.ToArray())
            {
                if (d.Value > Time.time + 1e-4f) continue;
                s_destroys.Remove(d);
                Object.DestroyImmediate(d.Key);
            }
            s_behaviours.RemoveAll(b => b.m_destroyed);
            s_coroutines.RemoveAll(c => c.m_done);
        }

        public static void RunSeconds(float s)
        {
            double l_end = Time.s_time + s - 1e-4;
            while (Time.s_time < l_end && !Application.QuitRequested) Frame();
        }

        public static void Reset()
        {
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_endOfFrame.Clear();
            s_destroys.Clear();
            FrameCount = 0;
            BuildingAssets = false;
            Time.s_time = 0;
            Time.deltaTime = 0;
            Input.Reset();
            Resources.s_prefabs.Clear();
            SceneManager.Reset();
            PlayerPrefs.s_values = null;
            Application.Reset();
            UnityEngine.EventSystems.EventSystem.current = null;
            Random.InitState(0);
            Resetting?.Invoke();
        }

        /// <summary>Names of the loaded scenes, in load order (the boot scene first).</summary>
        public static List<string> LoadedScenes { get { return SceneManager.s_loaded; } }

        internal static string NewObjectScene() { return SceneManager.s_loading ?? SceneManager.s_active; }

        internal static void QueueDestroy(Object obj, float at) { s_destroys.Add(new KeyValuePair<Object, float>(obj, at)); }
    }

    public static class Time
    {
        internal static double s_time;
        public static float deltaTime { get; internal set; }
        public static float time { get { return (float)s_time; } }
    }
}
